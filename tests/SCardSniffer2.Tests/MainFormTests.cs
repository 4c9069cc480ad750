/*
 * Drives the main form through xUnit tests, reaching its controls, fields and handlers by name
 * through the Helpers functions Get, Set and Call, and using Pump to wait for conditions the form
 * only meets later. Tests that install driver instances first record the instance numbers already
 * in use, then remove every number outside that set in a finally block, so an assertion that fails
 * midway still leaves no new instance. Events are built with a fixed 1.5 ms delta, and Rows turns
 * the event list into text so a capture can be compared as strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows.Forms;
using VeldaNix.PCSC.Bridge.Driver;
using Xunit;
using static SCardSniffer2.Tests.Helpers;

namespace SCardSniffer2.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// Every event gets the same 1.5 ms delta, which the save-and-open test checks comes back
        /// unchanged after a round trip through a file.
        /// </summary>
        static ReaderEvent Event(ReaderEvent.ReaderEventType type, string data)
        {
            return new ReaderEvent() { Type = type, Data = data, Delta = TimeSpan.FromMilliseconds(1.5) };
        }

        /// <summary>
        /// Drops each row's first two subitems and joins the rest with a bar, so an insert row
        /// reads INSERT, a bar, then the ATR, while the attach row in the capture test comes out as
        /// plain ATTACH with no bar.
        /// </summary>
        static string[] Rows(MainForm form)
        {
            return Get<ListView>(form, "lvEvents").Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(2).Select(s => s.Text))).ToArray();
        }

        [Fact]
        public void ShowCleansStaleInstancesInstallsOneAndCloseRemovesIt()
        {
            var before = InstanceNumbers();
            // free is the lowest number below 100 not in use, and the plants sit 10 to 12 above it
            // so the form's own install can still land on free: with 0 and 1 taken, free is 2, the
            // plants are 12, 13 and 14, and the form must take 2.
            int free = Enumerable.Range(0, 100).First(n => !before.Contains(n));
            int dynamicOne = free + 10, parameterless = free + 11, kept = free + 12;
            // Of the three plants, the ones made with 1 and with null must be gone once the form
            // has shown, and the one made with 0 must stay.
            PlantInstance(dynamicOne, 1);
            PlantInstance(parameterless, null);
            PlantInstance(kept, 0);
            try
            {
                MainForm form = NewMainForm();
                form.Show();
                // Show returns before the startup work ends, so the test pumps until an instance
                // number is set and the wait panel is hidden.
                Assert.True(Pump(() => (Get<int>(form, "driverInstanceNumber") >= 0) && !Get<Panel>(form, "pWait").Visible));

                Assert.Equal(free, Get<int>(form, "driverInstanceNumber"));
                var now = InstanceNumbers();
                Assert.DoesNotContain(dynamicOne, now);
                Assert.DoesNotContain(parameterless, now);
                Assert.Contains(kept, now);
                Assert.False(Get<ToolStripMenuItem>(form, "installDriverToolStripMenuItem").Enabled);
                Assert.True(Get<ToolStripMenuItem>(form, "uninstallDriverToolStripMenuItem").Enabled);
                Assert.True(Get<ToolStripMenuItem>(form, "miSelectReader").Enabled);

                // A second close while the teardown runs starts no second teardown, which would
                // find the instance gone and show an error
                bool dialogShown = false;
                form.Close();
                form.Close();
                // The |= keeps a dialog seen on any pump round, even if that dialog has closed
                // again by the time the form is disposed.
                Assert.True(Pump(() => (dialogShown |= Application.OpenForms.Cast<Form>().Any(f => f.Modal)) || form.IsDisposed));
                Assert.False(dialogShown);
                // Closing removed the form's own instance but left the kept plant in place.
                Assert.DoesNotContain(free, InstanceNumbers());
                Assert.Contains(kept, InstanceNumbers());

                // A close while the startup install is held back waits for it, then removes the instance
                Assert.True(DriverInstaller.EnterExclusive());
                form = NewMainForm();
                form.Show();
                Assert.True(Pump(() => Get<Label>(form, "lbWaitDetail").Text.StartsWith("Installing")));
                form.Close();
                // For one second after the close the form must stay undisposed, so Pump is
                // expected to give up and return false.
                Assert.False(Pump(() => form.IsDisposed, 1000));
                DriverInstaller.LeaveExclusive();
                // Only after LeaveExclusive may the form finish closing, and its instance number
                // must then be gone.
                Assert.True(Pump(() => form.IsDisposed));
                Assert.DoesNotContain(free, InstanceNumbers());
            }
            finally
            {
                // Removes every instance not in the starting set, including the kept plant and
                // anything an assertion that failed early left behind.
                RemoveInstancesBut(before);
            }
        }

        [Fact]
        public void ShowInstallsNothingWhenInstallDriverOnEnterIsOff()
        {
            var before = InstanceNumbers();
            WithSetting("InstallDriverOnEnter", "false", () =>
            {
                using (MainForm form = NewMainForm())
                {
                    // The shown handler is called directly, without showing the form; -1 in
                    // driverInstanceNumber means no instance, and the set of instances must equal
                    // the starting one.
                    Call(form, "FormShownProc");
                    Assert.Equal(-1, Get<int>(form, "driverInstanceNumber"));
                    Assert.Equal(before, InstanceNumbers());
                    Assert.True(Get<ToolStripMenuItem>(form, "installDriverToolStripMenuItem").Enabled);
                    Assert.False(Get<Button>(form, "btnStart").Enabled);
                }
            });
        }

        [Fact]
        public void InstallAndUninstallFromTheActionsMenu()
        {
            var before = InstanceNumbers();
            using (MainForm form = NewMainForm())
            {
                try
                {
                    // The form records the number of the instance it installed, and the test opens
                    // that instance read-only through DriverAccess to check the parameters it was
                    // installed with.
                    Call(form, "miInstall_Click", null, EventArgs.Empty);
                    int number = Get<int>(form, "driverInstanceNumber");
                    DriverAccess driver = DriverAccess.GetDriver(number, DriverAccess.AccessModeE.READ);
                    Assert.Equal("VeldaNix", driver.Parameters.VendorName);
                    Assert.Equal(new[] { "Sniffer" }, driver.Parameters.ProductNames);
                    Assert.False(driver.Parameters.Dynamic);
                    Assert.False(Get<ToolStripMenuItem>(form, "installDriverToolStripMenuItem").Enabled);

                    Call(form, "miUninstall_Click", null, EventArgs.Empty);
                    // After uninstall GetDriver returns null for the old number, the form resets
                    // its number to -1, and the install and uninstall items swap their enabled
                    // state.
                    Assert.Null(DriverAccess.GetDriver(number, DriverAccess.AccessModeE.READ));
                    Assert.Equal(-1, Get<int>(form, "driverInstanceNumber"));
                    Assert.True(Get<ToolStripMenuItem>(form, "installDriverToolStripMenuItem").Enabled);
                    Assert.False(Get<ToolStripMenuItem>(form, "uninstallDriverToolStripMenuItem").Enabled);
                }
                finally
                {
                    RemoveInstancesBut(before);
                }
            }
        }

        [Fact]
        public void SelectReaderKeepsTheChoiceInReaderName()
        {
            // ReaderName starts empty, so any value found in it afterwards can only come from this
            // selection.
            WithSetting("ReaderName", "", () =>
            {
                using (MainForm form = NewMainForm())
                {
                    string[] offered = null;
                    // The callback is registered before SelectReader opens its dialog; it records
                    // the offered readers, picks the second one and accepts, so the modal dialog
                    // closes with no user input.
                    OnNextDialog(dialog =>
                    {
                        ListBox list = dialog.Controls.OfType<ListBox>().Single();
                        offered = list.Items.Cast<string>().ToArray();
                        list.SelectedItem = "Virtual PCD 00 01";
                        ((Button)dialog.AcceptButton).PerformClick();
                    });
                    Call(form, "SelectReader");

                    // Both virtual readers are offered in this order, and the choice is stored in
                    // the ReaderName setting as well as shown on the form.
                    Assert.Equal(new[] { "Virtual PCD 00 00", "Virtual PCD 00 01" }, offered);
                    Assert.Equal("Virtual PCD 00 01", AppConfig.ReadString("ReaderName", null));
                    Assert.Equal("Virtual PCD 00 01", Get<TextBox>(form, "eReaderName").Text);
                }
            });
        }

        [Fact]
        public void CaptureListsTheReaderEventsLiveUntilStopped()
        {
            using (MainForm form = NewMainForm())
            {
                // Instead of installing a driver, the test sets instance 0 and the sniffer reader
                // name by hand, then starts the capture.
                Set(form, "driverInstanceNumber", 0);
                Set(form, "snifferReaderName", CardReader);
                Call(form, "btnStart_Click", null, EventArgs.Empty);
                try
                {
                    // Events arrive after the start handler returns, so the test pumps until two
                    // rows are listed; exactly an attach and an insert carrying the card's ATR are
                    // expected, with the status and ATR fields filled while the capture runs.
                    Assert.True(Pump(() => Rows(form).Length >= 2));
                    Assert.Equal(new[] { "ATTACH", "INSERT|" + CardAtr }, Rows(form));
                    Assert.Equal("Card present", Get<TextBox>(form, "eReaderStatus").Text);
                    Assert.Equal(CardAtr, Get<TextBox>(form, "eReaderCardATR").Text);
                    Assert.False(Get<Button>(form, "btnStart").Enabled);
                    Assert.True(Get<ToolStripMenuItem>(form, "miSave").Enabled);
                }
                finally
                {
                    // Stopping in finally ends the capture even when an assertion fails; the
                    // checks after it expect the buttons swapped back and the status cleared.
                    Call(form, "btnStop_Click", null, EventArgs.Empty);
                }
                Assert.True(Get<Button>(form, "btnStart").Enabled);
                Assert.False(Get<Button>(form, "btnStop").Enabled);
                Assert.Equal("", Get<TextBox>(form, "eReaderStatus").Text);
            }
        }

        [Fact]
        public void PauseScrollingButtonAndMenuStayInStep()
        {
            using (MainForm form = NewMainForm())
            {
                CheckBox button = Get<CheckBox>(form, "btnPauseScrolling");
                ToolStripMenuItem menu = Get<ToolStripMenuItem>(form, "miPauseScrolling");
                // Checking the button alone updates the menu item straight away.
                button.Checked = true;
                Assert.True(menu.Checked);
                // The menu side is exercised by setting Checked and then calling its click
                // handler, as a click would, and the button must follow.
                menu.Checked = false;
                Call(form, "miPauseScrolling_Click", menu, EventArgs.Empty);
                Assert.False(button.Checked);
            }
        }

        [Fact]
        public void ClearEmptiesTheCaptureAndTheDetails()
        {
            using (MainForm form = NewMainForm())
            {
                // OnReaderEvent adds one row, and the test checks that Clear is enabled once that
                // row is selected.
                Call(form, "OnReaderEvent", Event(ReaderEvent.ReaderEventType.CardInsert, CardAtr));
                Get<ListView>(form, "lvEvents").Items[0].Selected = true;
                Assert.True(Get<Button>(form, "btnClear").Enabled);

                Call(form, "btnClear_Click", null, EventArgs.Empty);
                Assert.Empty(Rows(form));
                // Clear also drops every detail tab page, and with nothing captured both Clear and
                // Save end up disabled.
                Assert.Empty(Get<TabControl>(form, "tabControl").TabPages);
                Assert.False(Get<Button>(form, "btnClear").Enabled);
                Assert.False(Get<ToolStripMenuItem>(form, "miSave").Enabled);
            }
        }

        /// <summary>
        /// After the four header bytes the cases follow the ISO/IEC 7816-4 command layout: Lc and
        /// data with a one-byte Le, Lc and data without Le, a lone one-byte Le, an extended Lc of
        /// 00 plus two bytes (000003, so three data bytes) with a two-byte Le, and an extended Le
        /// of 00 plus two bytes with no data. For 00A4040002A0B100 this gives header 00 A4 04 00,
        /// Lc 02, data A0B1 and Le 00.
        /// </summary>
        [Theory]
        [InlineData("00A4040002A0B100", "02", "A0B1", "00")]
        [InlineData("00A4040002A0B1", "02", "A0B1", "")]
        [InlineData("00B0000010", "", "", "10")]
        [InlineData("00D60000000003A1A2A30100", "000003", "A1A2A3", "0100")]
        [InlineData("00B00000000100", "", "", "000100")]
        public void TransmitPageShowsTheCommandAndItsPairedReply(string command, string lc, string data, string le)
        {
            using (MainForm form = NewMainForm())
            {
                ReaderEvent reply = Event(ReaderEvent.ReaderEventType.XfrFromCard, "A1B29000");
                ReaderEvent sent = Event(ReaderEvent.ReaderEventType.XfrToCard, command);
                // The command and reply point at each other, the way pairing leaves them after a
                // file is loaded.
                sent.RelatedReaderEvent = reply;
                reply.RelatedReaderEvent = sent;

                // Only the reply is shown, yet the transmit page must fill the command fields from
                // its related event as well as the reply fields.
                Call(form, "ShowReaderEvent", reply);

                Assert.Same(Get<TabPage>(form, "tabPageTransmit"), Get<TabControl>(form, "tabControl").SelectedTab);
                Assert.Equal(new[] { command.Substring(0, 2), command.Substring(2, 2), command.Substring(4, 2), command.Substring(6, 2), lc, data, le },
                    new[] { "eCApduCLA", "eCApduINS", "eCApduP1", "eCApduP2", "eCApduLc", "eCApduData", "eCApduLe" }.Select(n => Get<TextBox>(form, n).Text));
                // The reply's last two bytes, 9000, are the status word, and the bytes before
                // them, A1B2, are the response data.
                Assert.Equal("A1B2", Get<TextBox>(form, "eRApduData").Text);
                Assert.Equal("9000", Get<TextBox>(form, "eRApduSW").Text);
            }
        }

        [Fact]
        public void DetailPagesShowRawDataTheAtrAndControlPairs()
        {
            using (MainForm form = NewMainForm())
            {
                // Lc FF announces 255 data bytes but only one follows, so the command is not
                // split: the whole text goes into the data field and the header fields stay empty.
                Call(form, "ShowReaderEvent", Event(ReaderEvent.ReaderEventType.XfrToCard, "00A40400FF01"));
                Assert.Equal("00A40400FF01", Get<TextBox>(form, "eCApduData").Text);
                Assert.Equal("", Get<TextBox>(form, "eCApduCLA").Text);

                // An insert switches to the ATR page and shows the event's data as the ATR.
                Call(form, "ShowReaderEvent", Event(ReaderEvent.ReaderEventType.CardInsert, CardAtr));
                Assert.Same(Get<TabPage>(form, "tabPageATR"), Get<TabControl>(form, "tabControl").SelectedTab);
                Assert.Equal(CardAtr, Get<TextBox>(form, "eCardATR").Text);

                // An escape command paired with its escape reply shows both sides on the control
                // page.
                ReaderEvent command = Event(ReaderEvent.ReaderEventType.EscToReader, "0102");
                command.RelatedReaderEvent = Event(ReaderEvent.ReaderEventType.EscFromReader, "0304");
                Call(form, "ShowReaderEvent", command);
                Assert.Same(Get<TabPage>(form, "tabPageControl"), Get<TabControl>(form, "tabControl").SelectedTab);
                Assert.Equal("0102", Get<TextBox>(form, "eCCtrl").Text);
                Assert.Equal("0304", Get<TextBox>(form, "eRCtrl").Text);
                // After three different events only one page is left, so each event replaces the
                // previous detail page.
                Assert.Single(Get<TabControl>(form, "tabControl").TabPages);
            }
        }

        [Fact]
        public void SaveThenOpenGivesTheCaptureBackWithItsPairs()
        {
            // A unique temp file name keeps separate runs from clashing, and the finally block
            // deletes the file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".scardcap");
            try
            {
                using (MainForm form = NewMainForm())
                {
                    Call(form, "OnReaderEvent", Event(ReaderEvent.ReaderEventType.XfrToCard, "00B0000002"));
                    Call(form, "OnReaderEvent", Event(ReaderEvent.ReaderEventType.XfrFromCard, "01029000"));
                    // AcceptFileDialog is set up before each menu handler so that the file dialog
                    // the handler opens returns this path.
                    AcceptFileDialog(file);
                    Call(form, "miSave_Click", null, EventArgs.Empty);
                    // Once the capture is saved, Save is disabled again.
                    Assert.False(Get<ToolStripMenuItem>(form, "miSave").Enabled);
                }

                using (MainForm form = NewMainForm())
                {
                    AcceptFileDialog(file);
                    // The file is opened in a fresh form, so the rows, their labels and the pairs
                    // can only come from the file.
                    Call(form, "miOpen_Click", null, EventArgs.Empty);

                    Assert.Equal(new[] { "C-APDU|00B0000002", "R-APDU|01029000" }, Rows(form));
                    // Each row's Tag holds its ReaderEvent, and the reply must be linked to its
                    // command again and keep its 1.5 ms delta.
                    ReaderEvent reply = (ReaderEvent)Get<ListView>(form, "lvEvents").Items[1].Tag;
                    Assert.Equal("00B0000002", reply.RelatedReaderEvent.Data);
                    Assert.Equal(TimeSpan.FromMilliseconds(1.5), reply.Delta);
                    Assert.False(Get<ToolStripMenuItem>(form, "miSave").Enabled);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AboutShowsTheAboutBox()
        {
            using (MainForm form = NewMainForm())
            {
                Form shown = null;
                // The callback closes the dialog it catches, so the modal about box returns and
                // the test can check its type.
                OnNextDialog(dialog => { shown = dialog; dialog.Close(); });
                Call(form, "AboutToolStripMenuItemClick", null, EventArgs.Empty);
                Assert.IsType<AboutForm>(shown);
            }
        }
    }
}
