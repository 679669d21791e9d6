using System.Windows;

namespace Tallenex.InfiniSync.Core.Views
{
    /// <summary>
    /// Interaction logic for AddClassifierTable.xaml
    /// </summary>
    public partial class AddClassifierTable : Window
    {
        public AddClassifierTable()
        {
            InitializeComponent();
        }
    }
}
