/*
 * Code-behind for a WPF window that does nothing beyond loading its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for ClassMappingView.xaml
    /// </summary>
    public partial class ClassMappingView : Window
    {
        public ClassMappingView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // has run.
            InitializeComponent();
        }
    }
}
