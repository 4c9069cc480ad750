using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.PCSC;
using System;
using System.Windows.Forms;

namespace SCardSniffer2
{
    sealed class Program
    {
        /// <summary>
        /// STA is required by Windows Forms for the UI thread, clipboard and common dialogs.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            /* Engages the SystemConsole which is able to receive log messages
             * even if the Debug Console is not visible (either from a higher
             * privilege process, or from a remote host via Telnet) 
             */
            SystemConsole.ReadArgs(args);

            /* By default, the logger doesn't display anything */
            Logger.ReadArgs(args);

            /* We're interested in everything that happens at the PC/SC level */
            SCARD.UseLogger = true;

            /* Prevent from running from a network share (SmartCard-Sniffer must
             * be installed on the local drive) */
            if (AppUtils.IsRunningFromNetwork())
            {
                // The installation check runs before the single-instance check, so a copy started
                // from a share never takes over a running instance.
                MessageBox.Show(T._("SCardSniffer2 can't run from a remote shared folder.\nPlease use the setup to install SCardSniffer2 onto a locale drive of your computer."), T._("Unable to run from a network drive"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            /* Only one instance may run at a time: if another one is already
             * running, bring it to front and quit */
            if (!AppUtils.IsSingleInstance(null))
            {
                // Returns at once once the earlier instance has been brought forward; this process
                // never shows its own window.
                AppUtils.RestorePreviousInstance();
                return;
            }

            /* Run elevated a gives you a chance to enable SmartCard monitoring
             * under Windows series 8, 10 and 11 */
            if (!Uac.RunElevated(args, true, true))
                return;

            // Visual styles and text rendering must be set before the first form is created, hence
            // before Application.Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
