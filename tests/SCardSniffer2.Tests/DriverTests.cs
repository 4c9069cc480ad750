/*
 * Checks DriverInstaller and DriverAccess against the live registry. The install test leaves a gap
 * below a planted instance, so the lowest free number must be taken. It then checks the new
 * instance's name, flags and product names, and shows that a second uninstall fails and sets
 * LastError. Every instance that did not exist before is removed afterwards. The second test holds
 * exclusive access on another thread and shows it is refused until released.
 */
using System.Linq;
using System.Threading;
using VeldaNix.PCSC.Bridge.Driver;
using Xunit;
using static SCardSniffer2.Tests.Helpers;

namespace SCardSniffer2.Tests
{
    public class DriverTests
    {
        [Fact]
        public void InstallTakesTheLowestFreeNumberAndUninstallRemovesIt()
        {
            var before = InstanceNumbers();
            int lowest = Enumerable.Range(0, 100).First(n => !before.Contains(n));
            // Example: with instances {0, 1}, lowest is 2 and 3 is planted. Install must answer 2,
            // whereas a number taken after the highest would be 4.
            PlantInstance(lowest + 1, 0);
            try
            {
                int number;
                Assert.True(DriverInstaller.Install(true, "Vendor", new[] { "A", "B" }, out number));
                Assert.Equal(lowest, number);

                DriverAccess found = DriverAccess.EnumDrivers(DriverAccess.AccessModeE.READ).Single(d => d.InstanceNumber == number);
                Assert.Equal("ROOT#VELDANIXPCSCBRIDGE#" + number.ToString("D4"), found.InstanceName);
                Assert.True(found.Parameters.Dynamic);
                Assert.Equal(new[] { "A", "B" }, DriverAccess.GetDriver(number, DriverAccess.AccessModeE.WRITE).Parameters.ProductNames);

                Assert.True(DriverInstaller.Uninstall(found));
                Assert.Null(DriverAccess.GetDriver(number, DriverAccess.AccessModeE.READ));
                Assert.False(DriverInstaller.Uninstall(found));
                Assert.NotNull(DriverInstaller.LastError);
            }
            finally
            {
                RemoveInstancesBut(before);
            }
        }

        [Fact]
        public void ExclusiveAccessIsRefusedWhileAnotherHolds()
        {
            ManualResetEvent held = new ManualResetEvent(false), release = new ManualResetEvent(false);
            Thread holder = new Thread(() =>
            {
                DriverInstaller.EnterExclusive();
                held.Set();
                release.WaitOne();
                DriverInstaller.LeaveExclusive();
            });
            holder.Start();
            held.WaitOne();

            // Refused while the holder thread has entered and not yet left.
            Assert.False(DriverInstaller.EnterExclusive());
            release.Set();
            holder.Join();
            // After LeaveExclusive on the other thread, entry succeeds again and must be left so
            // later tests can enter.
            Assert.True(DriverInstaller.EnterExclusive());
            DriverInstaller.LeaveExclusive();
        }
    }
}
