// Stand-in for the maker's VeldaNix.LibCs.Windows and VeldaNix.LibCs.Windows.Forms libraries,
// which can't be had: only the members that SCardSniffer2 calls, written from its calls.
using System;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace VeldaNix.LibCs.Windows
{
    public static class AppUtils
    {
        static readonly string[] networkFileSystems = { "nfs", "nfs4", "cifs", "smb3", "smbfs", "ncpfs", "afs", "fuse.sshfs" };
        static string instanceName;
        static FileStream instanceLock;

        static Assembly Program()
        {
            return Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        }

        public static string ApplicationTitle(bool withVersion)
        {
            AssemblyName name = Program().GetName();
            return withVersion ? string.Format("{0} {1}", name.Name, name.Version.ToString(3)) : name.Name;
        }

        /// <summary>True when the program's folder is a UNC path or lies on a network mount.</summary>
        public static bool IsRunningFromNetwork()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            if (folder.StartsWith(@"\\") || !File.Exists("/proc/mounts"))
                return folder.StartsWith(@"\\");

            string mountPoint = "", type = "";
            foreach (string[] fields in File.ReadAllLines("/proc/mounts").Select(line => line.Split(' ')).Where(f => f.Length > 2))
            {
                string root = fields[1].TrimEnd('/') + "/";
                if (folder.StartsWith(root) && (root.Length > mountPoint.Length))
                {
                    mountPoint = root;
                    type = fields[2];
                }
            }
            return networkFileSystems.Contains(type);
        }

        /// <summary>
        /// One instance per name: the first holds a lock on a file (a named Mutex is not shared between
        /// processes under Mono) and listens on a pipe for later starts that ask it to come to front.
        /// </summary>
        public static bool IsSingleInstance(string name)
        {
            instanceName = name ?? Program().GetName().Name;
            FileStream file = new FileStream(Path.Combine(Path.GetTempPath(), instanceName + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                file.Lock(0, 1);
            }
            catch (IOException)
            {
                file.Dispose();
                return false;
            }
            instanceLock = file;
            new Thread(ListenForLaterInstances) { IsBackground = true }.Start();
            return true;
        }

        static void ListenForLaterInstances()
        {
            while (true)
            {
                using (NamedPipeServerStream pipe = new NamedPipeServerStream(instanceName + ".restore"))
                {
                    pipe.WaitForConnection();
                    Logger.Info("Another instance asks this one to come to front");
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault();
                    if (form != null)
                        form.BeginInvoke(new MethodInvoker(delegate
                        {
                            if (form.WindowState == FormWindowState.Minimized)
                                form.WindowState = FormWindowState.Normal;
                            form.Activate();
                            form.BringToFront();
                        }));
                }
            }
        }

        public static void RestorePreviousInstance()
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", instanceName + ".restore"))
            {
                try
                {
                    pipe.Connect(2000);
                }
                catch (Exception e)
                {
                    Logger.Warning("The running instance did not answer: {0}", e.Message);
                }
            }
        }
    }

    public static class SystemConsole
    {
        /// <summary>--console sends the log lines to the standard output.</summary>
        public static void ReadArgs(string[] args)
        {
            if (args.Contains("--console"))
                Logger.Sink = Console.Out;
        }
    }

    public static class Uac
    {
        /// <summary>There is no elevation to ask for here: the process goes on as it is.</summary>
        public static bool RunElevated(string[] args, bool restartElevated, bool quitWhenRestarted)
        {
            return true;
        }
    }
}

namespace VeldaNix.LibCs.Windows.Forms
{
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = "About";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(320, 120);

            Label label = new Label { Text = AppUtils.ApplicationTitle(true), Location = new Point(16, 24), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(230, 80) };
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
