/*
 * Starts the main window only when this process can take the named mutex; otherwise it shows an
 * error and exits.
 */
using System;
using System.Windows.Forms;

namespace MidiControl
{
    static class Program
    {
        /// <summary>
        /// The mutex is named, so it is shared across processes. A second instance finds it already
        /// owned.
        /// </summary>
        static System.Threading.Mutex mutex = new System.Threading.Mutex(true, "Integra7Control");

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // A zero timeout returns at once. It is true only if this process can own the mutex.
            if(mutex.WaitOne(TimeSpan.Zero, true))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1Integra7());
                // Released only after the main window closes, which lets a later instance start.
                mutex.ReleaseMutex();
                mutex.Dispose();
            }
            else
            {
                MessageBox.Show("Integra7Control is already running!\nOnly one running instance is allowed.",
                                "Integra7Control Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }
    }
}
