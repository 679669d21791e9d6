using System.Windows;


namespace Tallenex.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView()
        {
            // Loads LoginView.xaml; PasswordBox and RememberMe fields stay null until this runs.
            InitializeComponent();
        }
    }
}
