/*
 * Keeps only one copy of the program running: startup claims a named system mutex, and a launch
 * that finds it already exists shows a notice and shuts down.
 */
using System.Threading;
using System.Windows;

namespace Network
{
    public partial class App : Application
    {
        /// <summary>
        /// Held in a static field so the mutex stays referenced for as long as the process runs.
        /// </summary>
        private static Mutex? _mutex = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            const string appName = "Supprime_Cache_Musique_Unique_Instance";
            _mutex = new Mutex(true, appName, out bool createdNew);

            if (!createdNew)
            {
                MessageBox.Show("Le programme est déjà ouvert.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                Application.Current.Shutdown();
                return;
            }

            base.OnStartup(e);
        }
    }
}
