/*
 * Code-behind for a small window that asks the user for a type name.
 */
using System.Windows;

namespace Tallenex.InfiniSync.Core.Systems
{
    /// <summary>
    /// Interaction logic for SystemTypeView.xaml
    /// </summary>
    public partial class SystemTypeView : Window
    {
        public SystemTypeView()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that TypeName exists. Selecting its text before
            // focusing lets typing replace whatever text it already holds.
            TypeName.SelectAll();
            TypeName.Focus();
        }
    }
}
