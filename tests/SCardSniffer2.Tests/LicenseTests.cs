/*
 * Checks that the licence check returns InvalidLibrary for any licence given as text or inside a
 * BridgeConfig, and that the machine id it reads matches the system file and appears in a licence
 * request.
 */
using System.IO;
using VeldaNix.PCSC.Bridge;
using VeldaNix.PCSC.Bridge.Config;
using Xunit;

namespace SCardSniffer2.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void TheLicenceCheckRefusesALibraryOffItsWhiteList()
        {
            string message;
            Assert.Equal(License.VerifyE.InvalidLibrary, License.Verify("any licence", out message));
            Assert.Equal(License.VerifyE.InvalidLibrary, License.Verify(new BridgeConfig() { LicenceString = "any licence" }, out message));
            Assert.Contains("white-list", message);

            // The expected id is the file's text trimmed and upper-cased.
            string machineId = File.ReadAllText("/etc/machine-id").Trim().ToUpperInvariant();
            Assert.Equal(machineId, License.ReadMachineId());
            Assert.Contains(machineId, License.CreateMachineLicenseRequestAsString());
        }
    }
}
