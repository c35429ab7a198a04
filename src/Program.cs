/*
 * Starts the application only when no other instance holds a named mutex and a per-user registry
 * key exists, then runs the main form on an STA thread. A launch that cannot take the mutex within
 * 200 milliseconds shows a warning box instead, and a missing key shows an installation warning.
 * Exceptions during the check or while the form runs appear in an error box.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FileCam_Console
{
    static class Program
    {
        private static void ComplainAboutLackOfDalmevelDesktop()
        {
            MessageBox.Show("DalmevelDesktop Media Player requires DalmevelDesktop to be installed. Please contact your system administrator for assistance.", "DalmevelDesktop Media Player", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private static void ComplainAboutMultipleInstances()
        {
            MessageBox.Show("DalmevelDesktop Media Player is alraedy running.", "DalmevelDesktop Media Player", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Ensure only a single instance of the application is running at any given time.
            System.Threading.Mutex appMutex = new System.Threading.Mutex(false, "VDMPConsole");

            try
            {
                // If a previous instance exited without releasing the mutex, WaitOne throws an
                // abandoned-mutex exception, which the empty outer catch swallows, so nothing
                // starts.
                if (appMutex.WaitOne(200, false))
                {
                    try
                    {
                        RegistryKey DalmevelVersion = Registry.CurrentUser.OpenSubKey("Software\\Dalmevel\\Dalmevel Desktop\\2.0");
                        // Only the key's existence is tested; it is closed at once and none of its
                        // values are read.
                        if (DalmevelVersion != null)
                        {
                            DalmevelVersion.Close();
                            Application.EnableVisualStyles();
                            Application.SetCompatibleTextRenderingDefault(false);
                            Application.Run(new Console());
                        }
                        else
                        {
                            ComplainAboutLackOfDalmevelDesktop();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    ComplainAboutMultipleInstances();
                }
                // Runs after the form closes or after either warning; the empty catch below
                // absorbs any exception from this release.
                appMutex.ReleaseMutex();
            }
            catch (Exception)
            {
            }
        }
    }
}
