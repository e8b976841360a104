/*
 * Keeps only one copy running by holding a named system mutex from startup until exit. A second
 * launch shows an error box and shuts down.
 */
using System.Windows;
using System.Threading;

namespace BELMENIA
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private static Mutex mutex = null;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            mutex = new Mutex(false, "prinofen");
            // A zero timeout tests ownership without blocking, and false means another process
            // already holds the mutex.
            if (!mutex.WaitOne(0, false))
            {
                System.Windows.MessageBox.Show("prinofenは既に起動しています。\r\n多重起動はできません。", "prinofen：多重起動エラー");
                mutex.Close();
                // Clearing the field keeps Application_Exit from releasing a mutex this instance
                // never acquired.
                mutex = null;
                Shutdown();
            }
        }

        private void Application_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Close();
            }
        }



    }
}
