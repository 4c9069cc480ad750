/*
 * Holds fixed English texts that report connection and device reader outcomes: failure texts in
 * the Err fields and idle or wake-up notices in the Msg fields.
 */
namespace VeldaNix.PCSC.Bridge
{
    public static class Messages
    {
        /// <summary>
        /// Being static readonly rather than const, these texts are read at run time, so other
        /// assemblies see a changed text without being recompiled.
        /// </summary>
        public static readonly string ErrConnectionFailed = "Connection failed";
        
        public static readonly string ErrBleGattVerificationFailed = "Verify GATT profile failed";
        public static readonly string ErrReadDeviceDataFailed = "Read Software version failed";
        public static readonly string ErrGetDeviceDescriptorFailed = "Get Descriptor failed";
        public static readonly string ErrActivateCCIDFailed = "Failed to activate CCID operation";
        public static readonly string ErrEnterSecureModeFailed = "Failed to enter secure communication mode";
        public static readonly string ErrDeviceReaderAbsent = "Device Reader is absent";
        public static readonly string ErrDeviceReaderError = "Device Reader error";
        
        public static readonly string MsgDeviceReaderIdle = "Device Reader idle";
        public static readonly string MsgDeviceReaderWakeUp = "Device Reader wake up";
    }
}
