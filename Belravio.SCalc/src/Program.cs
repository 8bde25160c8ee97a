/*
 * Starts the main form on an STA thread and maps exit paths to process exit codes.
 */
using System;
using System.Windows.Forms;

namespace Belravio.SCalc
{
    static class Program
    {
        enum ExitStatus
        {
            Normal = 0,
            /// <summary>
            /// Returned only by ExitImmediately; a normal run returns 0 once the form's message
            /// loop ends.
            /// </summary>
            Aborted = 9,
        }

        [STAThread]
        static int Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new MainForm());

            return 0;
        }

        /// <summary>
        /// アプリケーションを直ちに終了します。
        /// </summary>
        static internal void ExitImmediately()
        {
            Environment.Exit((int) ExitStatus.Aborted);
        }
    }
}
