/*
 * Data holder pairing an element's name with two identifier strings.
 */
namespace Tallenex.InfiniSync.Core.Models
{
    public class ElementModel
    {
        public string NavisworksInstanceId { get; set; }
        public string RevitUniqueId { get; set; }
        public string Name { get; set; }
    }
}
