using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

using VeldaNix.LibCs;
using VeldaNix.PCSC.Bridge.Config;


namespace VeldaNix.PCSC.Bridge.Driver
{
    /// <summary>
    /// One installed instance of the virtual reader driver. The instances live in the registry,
    /// one subkey per instance number under the driver's service key, where the driver reads its
    /// parameters.
    /// </summary>
    public class DriverAccess
    {
        private static readonly Logger logger = new Logger(typeof(DriverAccess).FullName);

        internal const string ParametersKey = @"SYSTEM\CurrentControlSet\Services\VeldaNixPcscBridge\Parameters";

        public enum AccessModeE
        {
            READ,
            WRITE
        }

        public int InstanceNumber { get; private set; }

        /// <summary>
        /// Device instance id of the reader the instance exposes, with '#' in place of '\'
        /// </summary>
        public string InstanceName { get; private set; }

        /// <summary>
        /// null when the instance's parameters are missing
        /// </summary>
        public BridgeConfig Parameters { get; private set; }

        internal static string InstanceNameOf(int instanceNumber)
        {
            return string.Format("ROOT#VELDANIXPCSCBRIDGE#{0:D4}", instanceNumber);
        }

        private DriverAccess(int instanceNumber, RegistryKey key)
        {
            InstanceNumber = instanceNumber;
            InstanceName = key.GetValue("InstanceName") as string;

            string vendorName = key.GetValue("VendorName") as string;
            if (vendorName != null)
            {
                Parameters = new BridgeConfig()
                {
                    Dynamic = Convert.ToInt32(key.GetValue("Dynamic", 0)) != 0,
                    VendorName = vendorName,
                    ProductNames = key.GetValue("ProductNames") as string[],
                    LicenceString = key.GetValue("LicenceString") as string
                };
            }
        }

        /// <summary>
        /// The installed instances: empty when there is none, null when they cannot be read
        /// </summary>
        public static List<DriverAccess> EnumDrivers(AccessModeE accessMode)
        {
            var drivers = new List<DriverAccess>();
            try
            {
                using (RegistryKey root = Registry.LocalMachine.OpenSubKey(ParametersKey, accessMode == AccessModeE.WRITE))
                {
                    if (root == null)
                        return drivers;

                    foreach (string name in root.GetSubKeyNames())
                    {
                        int instanceNumber;
                        if (int.TryParse(name, out instanceNumber))
                        {
                            using (RegistryKey key = root.OpenSubKey(name, accessMode == AccessModeE.WRITE))
                                drivers.Add(new DriverAccess(instanceNumber, key));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.error("Failed to read the driver instances: {0}", e.Message);
                return null;
            }
            return drivers.OrderBy(d => d.InstanceNumber).ToList();
        }

        /// <summary>
        /// One instance, or null when it is not installed or cannot be read
        /// </summary>
        public static DriverAccess GetDriver(int instanceNumber, AccessModeE accessMode)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ParametersKey + @"\" + instanceNumber, accessMode == AccessModeE.WRITE))
                    return (key == null) ? null : new DriverAccess(instanceNumber, key);
            }
            catch (Exception e)
            {
                logger.error("Failed to read driver instance {0}: {1}", instanceNumber, e.Message);
                return null;
            }
        }
    }
}
