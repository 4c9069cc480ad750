/*
 * Shared test helpers. Reflection reaches non-public instance members, and a loop pumps the UI
 * thread while waiting. A UI timer finds and drives modal dialogs such as file dialogs. Registry
 * helpers plant and clean up bridge driver instances, and another runs code with an application
 * setting changed for its duration.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VeldaNix.LibCs;
using VeldaNix.PCSC.Bridge.Driver;
using Xunit;

// The tests share the registry, PC/SC lite and the display: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SCardSniffer2.Tests
{
    static class Helpers
    {
        public const string CardReader = "Virtual PCD 00 00";
        public const string CardAtr = "3B021450";
        /// <summary>
        /// Instance members only, public or not; a static member is not found and the call below
        /// then fails on null.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static object Call(object target, string method, params object[] args)
        {
            // Looks up by name alone, so an overloaded method name throws AmbiguousMatchException.
            return target.GetType().GetMethod(method, Members).Invoke(target, args);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Members).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Members).SetValue(target, value);
        }

        /// <summary>Handles the UI thread's messages until the condition holds or the time is up.</summary>
        public static bool Pump(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && (clock.ElapsedMilliseconds < milliseconds))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Checked once more after the loop so a condition met right at the deadline still
            // counts.
            return condition();
        }

        /// <summary>Hands the next modal window to the action once it is open.</summary>
        public static void OnNextDialog(Action<Form> action)
        {
            // A Forms timer ticks on the UI thread only while messages are pumped, so the caller
            // must be in a message loop such as ShowDialog or Pump. It polls every 200 ms and is
            // disposed at the first modal form found, so the action runs once.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 200 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    timer.Dispose();
                    action(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>Types the path into the next file dialog and accepts it.</summary>
        public static void AcceptFileDialog(string path)
        {
            OnNextDialog(dialog =>
            {
                // The exact-type check skips controls derived from ComboBox; the first button
                // other than Cancel or Help is then clicked to accept.
                dialog.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = path;
                dialog.Controls.OfType<Button>().First(b => (b.Text != "Cancel") && (b.Text != "Help")).PerformClick();
            });
        }

        public static MainForm NewMainForm()
        {
            MainForm form = new MainForm();
            // Reading Handle creates the window handle without showing the form, so Invoke and
            // BeginInvoke on it can work.
            IntPtr handle = form.Handle;
            return form;
        }

        public static HashSet<int> InstanceNumbers()
        {
            return new HashSet<int>(DriverAccess.EnumDrivers(DriverAccess.AccessModeE.READ).Select(d => d.InstanceNumber));
        }

        /// <summary>Removes the instances that are not in the set given.</summary>
        public static void RemoveInstancesBut(HashSet<int> kept)
        {
            foreach (DriverAccess driver in DriverAccess.EnumDrivers(DriverAccess.AccessModeE.READ).Where(d => !kept.Contains(d.InstanceNumber)))
                DriverInstaller.Uninstall(driver);
        }

        public static void PlantInstance(int number, int? dynamic)
        {
            // CreateSubKey opens or creates the key. Number 7 becomes instance name
            // ROOT#VELDANIXPCSCBRIDGE#0007, and with a null dynamic only InstanceName is written.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\VeldaNixPcscBridge\Parameters\" + number))
            {
                key.SetValue("InstanceName", "ROOT#VELDANIXPCSCBRIDGE#" + number.ToString("D4"));
                if (dynamic.HasValue)
                {
                    key.SetValue("Dynamic", dynamic.Value, RegistryValueKind.DWord);
                    key.SetValue("VendorName", "VeldaNix");
                }
            }
        }

        /// <summary>Runs the action with a setting changed, then puts the setting back as it was.</summary>
        public static void WithSetting(string name, string value, Action action)
        {
            string before = AppConfig.ReadString(name, null);
            AppConfig.WriteString(name, value);
            try
            {
                action();
            }
            finally
            {
                // A null before means the setting did not exist, so the value is deleted from the
                // application's key under the current user instead of being written back.
                if (before != null)
                    AppConfig.WriteString(name, before);
                else
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\VeldaNix\" + (Assembly.GetEntryAssembly() ?? typeof(AppConfig).Assembly).GetName().Name, true))
                        key.DeleteValue(name);
            }
        }
    }
}
