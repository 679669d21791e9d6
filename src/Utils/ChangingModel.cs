using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Tallenex.InfiniSync.Core.Utils
{
    /// <summary>
    /// Base of every model: announces property changes to bindings. OnPropertyChanged is public so
    /// that a model can be told to announce a value that another object changed.
    /// </summary>
    public class ChangingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no name given, the calling member's name is announced.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
