using System.Windows;

namespace Jalmetec.App
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Loads the resources declared in App.xaml.
        /// </summary>
        public App() : base()
        {
            InitializeComponent();
        }
    }
}
