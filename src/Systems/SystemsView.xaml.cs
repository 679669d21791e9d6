/*
 * WPF code-behind for a user control: the constructor creates a MultiSelectTreeView in a local
 * variable and then calls InitializeComponent, which loads the control's XAML markup.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Tallenex.InfiniSync.Core.Settings;
using Tallenex.InfiniSync.Core.Systems;

using MenuItem = System.Windows.Controls.MenuItem;

namespace Tallenex.InfiniSync.Core.Systems
{
    /// <summary>
    /// Interaction logic for SystemsView.xaml
    /// </summary>
    public partial class SystemsView : UserControl   
    {

        public SystemsView()
        {
            
            MultiSelectTreeView sd = new MultiSelectTreeView();
            InitializeComponent();
        }

       
    }
}
