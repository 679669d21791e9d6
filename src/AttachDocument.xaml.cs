using System.Windows;

namespace Tallenex.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for AttachDocument.xaml
    /// </summary>
    public partial class AttachDocument : Window
    {
        public AttachDocument()
        {
            // Loads the XAML markup; it must run before any element is used.
            InitializeComponent();
        }
    }
}
