/*
 * Starts the WPF application by hand and, outside a debugger, registers a last-chance handler that
 * saves the unhandled exception text to a crash report, copies it to the clipboard and shows a
 * message. The handler is registered before Run, so exceptions raised while the main window loads
 * are also reported.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;

namespace MelbeRa
{
    public class App : Application
    {
        /// <summary>
        /// Internal so other classes can share this folder; nothing here creates it.
        /// </summary>
        internal static readonly string P2AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Garberia");
        private static readonly string crashReportPath = Path.Combine(P2AppDataPath, "crashreport.txt");

        [STAThread]
        static void Main()
        {
            App app = new App();
            // Skipped under a debugger so the debugger stops on the exception itself.
            if (!Debugger.IsAttached) { AppDomain.CurrentDomain.UnhandledException += App_UnhandledException; }
            app.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
            app.Run();
        }

        private static void App_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Any failure here, such as a missing Garberia folder or a busy clipboard, is
            // swallowed so the crash handler never throws a second exception.
            try
            {
                // All three steps share one try block, so if this write fails, the clipboard copy
                // and message are skipped too.
                File.WriteAllText(crashReportPath, e.ExceptionObject.ToString());
                Clipboard.SetText(e.ExceptionObject.ToString());
                MessageBox.Show("A fatal error occurred, and the application must now terminate.\n" +
                                "The error message has been copied to your clipboard, and saved to \n" + crashReportPath + "\n" +
                                "Please contact the developer and attach this information.");
            }
            catch
            {
            }
        }
    }
}
