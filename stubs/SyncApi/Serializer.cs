// Stand-in for the serializers of Tallenex.InfiniBim.SyncApi; the JSON work is Newtonsoft.Json's.
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Tallenex.InfiniBim.SyncApi
{
    public interface ISerializer
    {
        string Serialize<T>(T value);

        /// <summary>
        /// Throws SerializationException when the text is not JSON of T.
        /// </summary>
        T Deserialize<T>(string text);
    }

    public class NewtonsoftJsonSerializer : ISerializer
    {
        public string Serialize<T>(T value) => JsonConvert.SerializeObject(value, Formatting.Indented);

        public T Deserialize<T>(string text)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException e)
            {
                throw new SerializationException(e.Message, e);
            }
        }
    }
}
