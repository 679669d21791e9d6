using Tallenex.Pelvodor.Mui;

namespace Tallenex.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for ParameterMapView.xaml
    /// </summary>
    public partial class ParameterMapView
    {
        public ParameterMapView()
        {
            // Any failure while loading the XAML is ignored and the window is still created.
            try
            {
                InitializeComponent();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
