/*
 * Builds the window from its XAML, then moves keyboard focus to the ProductName element.
 */
using System.Windows.Controls;
using Tallenex.Pelvodor.Mui;

namespace Tallenex.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for MetaSystemView.xaml
    /// </summary>
    public partial class MetaSystemView
    {
        public MetaSystemView()
        {
            InitializeComponent();
            ProductName.Focus();
        }
     
    }
}
