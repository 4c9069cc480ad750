/*
 * Adds and removes the per-instance registry subkeys under DriverAccess.ParametersKey that the
 * driver and DriverAccess read. A machine-wide named mutex, taken with EnterExclusive and given
 * back with LeaveExclusive, lets one process at a time change the instances; Install and Uninstall
 * do not take it themselves, so callers wrap them. Failures are logged, and their message is kept
 * in LastError instead of being thrown.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Threading;

using VeldaNix.LibCs;


namespace VeldaNix.PCSC.Bridge.Driver
{
    /// <summary>
    /// Installs and removes instances of the virtual reader driver (see DriverAccess)
    /// </summary>
    public static class DriverInstaller
    {
        private static readonly Logger logger = new Logger(typeof(DriverInstaller).FullName);

        /// <summary>
        /// EnterExclusive waits up to 3 seconds for another process to release the mutex.
        /// </summary>
        private const int ExclusiveTimeoutMs = 3000;

        /// <summary>
        /// One process at a time changes the instances
        /// </summary>
        private static readonly Mutex exclusive = new Mutex(false, @"Global\VeldaNixPcscBridgeInstaller");

        /// <summary>
        /// What the last failure was
        /// </summary>
        public static string LastError { get; private set; }

        public static bool EnterExclusive()
        {
            try
            {
                // WaitOne returns false when the timeout passes without the mutex being acquired.
                if (exclusive.WaitOne(ExclusiveTimeoutMs))
                    return true;
            }
            catch (AbandonedMutexException)
            {
                // The previous holder ended without leaving: the mutex is ours now
                return true;
            }
            // LastError is written only on failure, so after a success it still holds the earlier
            // message.
            LastError = "Another process is changing the driver instances";
            logger.error(LastError);
            return false;
        }

        public static void LeaveExclusive()
        {
            // ReleaseMutex throws if the calling thread does not own the mutex, so this must run
            // on the thread whose EnterExclusive returned true.
            exclusive.ReleaseMutex();
        }

        /// <summary>
        /// Installs an instance under the lowest free number; instanceNumber is -1 on failure
        /// </summary>
        public static bool Install(bool dynamic, string vendorName, string[] productNames, out int instanceNumber)
        {
            instanceNumber = -1;
            try
            {
                using (RegistryKey root = Registry.LocalMachine.CreateSubKey(DriverAccess.ParametersKey))
                {
                    string[] used = root.GetSubKeyNames();
                    // The lowest number with no subkey is chosen. For example, with subkeys 0, 1
                    // and 3 present, free ends at 2.
                    int free = 0;
                    while (used.Contains(free.ToString()))
                        free++;

                    using (RegistryKey key = root.CreateSubKey(free.ToString()))
                    {
                        // For instance 2 this is ROOT#VELDANIXPCSCBRIDGE#0002; BridgeDriverSide
                        // builds the interface path from it.
                        key.SetValue("InstanceName", DriverAccess.InstanceNameOf(free));
                        key.SetValue("Dynamic", dynamic ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("VendorName", vendorName);
                        // The value is stored as a multi-string, which DriverAccess reads back as
                        // string[]. No LicenceString is written, so that parameter reads back as
                        // null.
                        key.SetValue("ProductNames", productNames, RegistryValueKind.MultiString);
                    }
                    // This is assigned only after the key is written, so on an exception the value
                    // stays -1.
                    instanceNumber = free;
                }
            }
            catch (Exception e)
            {
                LastError = e.Message;
                logger.error("Install failed: {0}", e.Message);
                return false;
            }
            logger.info("Instance {0} installed", instanceNumber);
            return true;
        }

        public static bool Uninstall(DriverAccess driver)
        {
            try
            {
                // DeleteSubKeyTree removes the instance key with everything under it. It throws
                // when the subkey does not exist, so removing an instance twice returns false.
                using (RegistryKey root = Registry.LocalMachine.OpenSubKey(DriverAccess.ParametersKey, true))
                    root.DeleteSubKeyTree(driver.InstanceNumber.ToString());
            }
            catch (Exception e)
            {
                LastError = e.Message;
                logger.error("Uninstall of instance {0} failed: {1}", driver.InstanceNumber, e.Message);
                return false;
            }
            logger.info("Instance {0} removed", driver.InstanceNumber);
            return true;
        }
    }
}
