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
            // A failure while loading the XAML is passed on, so no half-built window is shown.
            try
            {
                InitializeComponent();
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
