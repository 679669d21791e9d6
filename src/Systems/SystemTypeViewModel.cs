/*
 * Holds the editable name and the two commands behind the type-name dialog, raising a notice only
 * when the name actually changes.
 */
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core.Systems
{
    public class SystemTypeViewModel : ChangingModel
    {
        /// <summary>
        /// Starts as an empty string, so Name is not null unless someone assigns null.
        /// </summary>
        private string _name = string.Empty;
        
        public string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Both commands are assigned by whoever creates the model and stay null until then.
        /// </summary>
        public GenericCommand Action { get; set; }
        public GenericCommand Cancel { get; set; }
    }
}
