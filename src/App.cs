using System;
using System.Windows;

namespace Welsarex.Lync.CI.Manager
{
    /// <summary>
    /// The start: loads the core and the first windows, and shuts down when CoreManager asks
    /// for it (tray Exit or the backend's application exit).
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            app.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CoreManager.OnShutdown += CoreManager_OnShutdown;
            CoreManager.PreLoadApp();
            CoreManager.Load();
            CallManager.LoadFirstWindow();
        }

        private void CoreManager_OnShutdown()
        {
            Dispatcher.Invoke(() =>
            {
                CoreManager.Dispose();
                SystemTray.Dispose();
                Shutdown();
            });
        }
    }
}
