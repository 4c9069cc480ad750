// Stand-in for the maker's licence library (VeldaNix.Licenses), which can't be had: it accepts no
// licence. Only the members that the PC/SC Bridge library's License class calls.
using System.IO;
using VeldaNix.LibCs;

namespace VeldaNix.Licenses
{
    public class LicenseData
    {
        public enum UsageLimitTypeE { None, MachineId }

        public UsageLimitTypeE UsageLimitType { get; private set; }
        public byte[] UsageLimitData { get; private set; }
        public bool IsEvaluation { get; private set; }

        /// <summary>No licence can be read here: always null.</summary>
        public static LicenseData TryDeserializeLicense(string text)
        {
            return null;
        }

        public bool TryVerifySoftwareId(ushort softwareId) { return false; }
        public bool TryVerifySignature(byte keyId, byte[] key) { return false; }
        public bool TryVerifyDateRange() { return false; }
        public bool TryVerifyTimeLimit() { return false; }
        public bool TryVerifyMachineId() { return false; }
        public bool NeedDeviceId() { return false; }
        public bool NeedConstant() { return false; }
    }

    /// <summary>Builds a licence request from the fields set on it.</summary>
    public class LicenseDataCreator
    {
        ushort softwareId;
        LicenseData.UsageLimitTypeE usageLimitType;
        byte[] usageLimitData = new byte[0];

        public void SetSoftwareId(ushort value) { softwareId = value; }
        public void SetUsageLimitType(LicenseData.UsageLimitTypeE value) { usageLimitType = value; }
        public void SetUsageLimitData(byte[] value) { usageLimitData = value; }

        public string SerializeRequest()
        {
            return string.Format("SoftwareId={0};UsageLimitType={1};UsageLimitData={2}", softwareId, usageLimitType, BinConvert.ToHex(usageLimitData));
        }
    }

    public static class LicenseMachine
    {
        /// <summary>This machine's id: the bytes of /etc/machine-id.</summary>
        public static byte[] ReadId()
        {
            return BinConvert.FromHex(File.ReadAllText("/etc/machine-id").Trim());
        }
    }
}
