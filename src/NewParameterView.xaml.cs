/*
 * Code-behind for a WPF window; its constructor just loads the XAML-defined layout.
 */
using System.Windows;

namespace Tallenex.InfiniSync.Core
{
  public partial class NewParameterView : Window
  {
    public NewParameterView()
    {
      InitializeComponent();
    }
  }
}
