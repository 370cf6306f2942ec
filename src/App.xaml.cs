using System;
using System.Linq;
using System.Windows;
using System.IO;

namespace TesterWPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Chooses the file to open at startup. An existing file passed on the command line comes
        /// first, then a ClickOnce activation file; only that one window is made. With neither, the
        /// window opens on the list of tests.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow w = null;
            if (e.Args.Any())
            {
                // A command-line argument that names a missing file is ignored rather than passed
                // to MainWindow.
                FileInfo openFile = new FileInfo(e.Args[0]);
                if (openFile.Exists)
                    w = new MainWindow(e.Args[0]);
            }
            if (w == null && AppDomain.CurrentDomain.SetupInformation.ActivationArguments != null && AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData != null)
            {
                string openFile = AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData[0];
                w = new MainWindow(openFile);
            }
            if (w == null)
                w = new MainWindow(null);
            w.Show();
        }
    }
}
