namespace VeldaNix.PCSC.Bridge.Config
{
    /// <summary>
    /// Parameters of one virtual reader instance, as the driver reads them
    /// </summary>
    public class BridgeConfig
    {
        /// <summary>
        /// A dynamic instance lives only as long as the program that installed it
        /// </summary>
        public bool Dynamic { get; set; }

        public string VendorName { get; set; }

        public string[] ProductNames { get; set; }

        public string LicenceString { get; set; }
    }
}
