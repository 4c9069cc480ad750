/*
 * Main window of a smart-card traffic sniffer built on a virtual PC/SC reader. When the form is
 * shown, a worker thread removes leftover bridge driver instances, finds the virtual reader's
 * driver instance and installs one if configuration allows it. Start links a driver-side and a
 * reader-side bridge over one named pipe. Reader events come back on another thread, are
 * marshalled to the UI thread, update the status fields and are appended to the event list.
 * Selecting a row fills the detail tabs. UpdateForm derives every control's enabled state from
 * snifferRunning, the cached driver instance number, the chosen reader and the saved/loaded flags,
 * and closing is rerouted through a worker-thread teardown.
 */
#region Usings ------
using System;

using System.Collections.Generic;

using System.Diagnostics;
using System.Drawing;
using System.IO;


using System.Threading;
using System.Windows.Forms;

using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.LibCs.Windows.Forms;

using VeldaNix.PCSC;
using VeldaNix.PCSC.Bridge;
using VeldaNix.PCSC.Forms;
#endregion ------

namespace SCardSniffer2
{
	public partial class MainForm : Form
	{
		#region Constants ------

		/// <summary>
		/// Both bridge ends created in Start get this same name, so they meet on one pipe.
		/// </summary>
		const string PipeName = @"VeldaNixSnifferPipe";

		/// <summary>
		/// Vendor and product joined by one space form the reader-name prefix FindDriverInstance
		/// searches for and the name SelectReader passes as DiscardReaderName; both are also handed
		/// to the driver installer.
		/// </summary>
		const string ReaderVendorName = "VeldaNix";
		const string ReaderProductName = "Sniffer";
		#endregion ------

		#region Fonts ------
		/// <summary>
		/// Text font for the event-type column and monospaced font for the raw data column, both
		/// used by AddReaderEvent.
		/// </summary>
		const string FontText = "Segoe UI";
		const int FontTextSize = 9;
		const string FontRaw = "Consolas";
		const int FontRawSize = 10;
		#endregion ------

		#region Sniffing process ------
		/// <summary>
		/// Stop clears this flag, and Stop also runs on the closing worker thread; UpdateForm reads
		/// it on the UI thread, and volatile keeps those reads current across threads.
		/// </summary>
		volatile bool snifferRunning = false;
		/// <summary>
		/// Name of the physical reader to spy on. It is loaded from the "ReaderName" setting when
		/// the form is shown and is empty when nothing has been chosen, which keeps Start disabled.
		/// </summary>
		string snifferReaderName = null;
		/// <summary>
		/// The two bridge ends exist only between Start and Stop, and are null otherwise.
		/// </summary>
		BridgeDriverSide snifferDriverSide = null;
		BridgeReaderSide snifferReaderSide = null;

		/// <summary>
		/// -1 means no driver instance is known. FindDriverInstance and InstallDriver set it, and a
		/// successful uninstall resets it to -1.
		/// </summary>
		private int driverInstanceNumber = -1;
		#endregion ------

		#region Form handling ------
		/// <summary>
		/// Latest background thread. The closing handler joins it before tearing down, so startup
		/// checks and teardown run one after the other.
		/// </summary>
		Thread workThread;
		/// <summary>
		/// Only CloseForm sets this. Until then, MainForm_FormClosing cancels every close request.
		/// </summary>
		bool acceptClose = false;
		/// <summary>
		/// Set by the first close request, so a close while the teardown runs starts no second one.
		/// </summary>
		bool closeRequested = false;
		/// <summary>
		/// These two flags gate File &gt; Save, which is offered only for live-captured rows that
		/// are not yet saved. Every new live event clears both flags.
		/// </summary>
		bool contentSaved = false;
		bool contentLoaded = false;

		/// <summary>
		/// The four detail tabs are all removed up front so the tab control starts empty;
		/// ShowReaderEvent later inserts only the tab that matches the selected event.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			Text = AppUtils.ApplicationTitle(true);

			// Kept hidden until BeginWait shows it.
			pWait.Visible = false;
			tabControl.TabPages.Remove(tabPageDetail);
			tabControl.TabPages.Remove(tabPageATR);
			tabControl.TabPages.Remove(tabPageTransmit);
			tabControl.TabPages.Remove(tabPageControl);
		}

		/// <summary>
		/// Driver work runs off the UI thread. BeginWait, EndWait and UpdateForm marshal themselves
		/// through Invoke, so FormShownProc can call them from its worker thread.
		/// </summary>
		void MainFormShown(object sender, EventArgs e)
		{
			snifferReaderName = AppConfig.ReadString("ReaderName", "");

			workThread = new Thread(FormShownProc);
			workThread.Start();
		}

		void MainFormFormClosed(object sender, FormClosedEventArgs e)
		{
		}
		#endregion ------

		#region Menu >> File ------
		void AboutToolStripMenuItemClick(object sender, EventArgs e)
		{
			AboutForm a = new AboutForm();
			a.ShowDialog();
		}

		void QuitToolStripMenuItemClick(object sender, EventArgs e)
		{
			Close();
		}
		#endregion ------

		#region Menu >> Actions >> Driver ------

		/// <summary>
		/// Reflects only the cached instance number, not a fresh query of the system.
		/// </summary>
		private bool DriverInstalled()
		{
			return (driverInstanceNumber >= 0);
		}

		/// <summary>
		/// Two-stage lookup. First it lists PC/SC readers with their device instance ids and keeps
		/// the id of the reader whose name starts with the vendor/product prefix. Then it compares
		/// that id with the InstanceName of every bridge driver instance and takes the matching
		/// InstanceNumber. If either stage finds nothing, the number stays -1.
		/// </summary>
		private void FindDriverInstance()
		{
			driverInstanceNumber = -1;

			string expectedName = string.Format("{0} {1}", ReaderVendorName, ReaderProductName);

			Logger.Trace("Looking for {0}", expectedName);

			// Check in the list of PC/SC readers

			string deviceInstanceId = null;

			var readers = SCARD.ListReadersWithInstanceId();
			if ((readers != null) && (readers.Count > 0))
			{
				Logger.Trace("{0} PC/SC reader(s) found", readers.Count);

				foreach (var reader in readers)
				{
					Logger.Trace("\t{0}", reader.Key);

					// The name of the reader starts with expectedName
					if (reader.Key.StartsWith(expectedName))
					{
						// When several readers match, the last one in the list wins.
						deviceInstanceId = reader.Value;
						Logger.Trace("\t\t{0} <==", reader.Value);
					}
					else
					{
						Logger.Trace("\t\t{0}", reader.Value);
					}
				}
			}

			// The reader is one of our virtual readers
			if (deviceInstanceId != null)
			{
				// Reader instance ids use backslashes and the driver instance names use '#'. For
				// example, A\B\0 becomes A#B#0 so the two forms can be compared with ==.
				deviceInstanceId = deviceInstanceId.Replace(@"\", "#");

				var drivers = VeldaNix.PCSC.Bridge.Driver.DriverAccess.EnumDrivers(VeldaNix.PCSC.Bridge.Driver.DriverAccess.AccessModeE.READ);

				if ((drivers != null) && (drivers.Count > 0))
				{
					Logger.Trace("{0} PC/SC Bridge instance(s) found", drivers.Count);

					foreach (var driver in drivers)
					{
						// The driver is registered is the InstanceName is the same as the device
						if (driver.InstanceName == deviceInstanceId)
						{
							// When several instances match, the last one enumerated wins.
							driverInstanceNumber = driver.InstanceNumber;
							Logger.Trace("\t\t{0} <== ({1})", driver.InstanceName, driverInstanceNumber);
						}
						else
						{
							Logger.Trace("\t\t{0}", driver.InstanceName);
						}
					}
				}
			}
		}
		#endregion ------

		#region Close the form and quit the app
		private delegate void CloseFormDelegate();

		/// <summary>
		/// Called from the closing worker thread. Invoke runs it synchronously on the UI thread,
		/// and acceptClose is set before Close, so MainForm_FormClosing lets this close through
		/// instead of starting another teardown.
		/// </summary>
		private void CloseForm()
		{
			if (InvokeRequired)
			{
				Invoke(new CloseFormDelegate(CloseForm));
				return;
			}

			acceptClose = true;
			Close();
		}
		#endregion ------

		#region Update usability of UI buttons and menu
		private delegate void UpdateFormDelegate();

		/// <summary>
		/// Callable from any thread. Example: with a driver instance present, a reader chosen and
		/// no capture running, Start is enabled and Stop is disabled. While running, install,
		/// uninstall, reader selection and File &gt; Open are disabled, and Stop and pause are
		/// enabled.
		/// </summary>
		private void UpdateForm()
		{
			if (InvokeRequired)
			{
				Invoke(new UpdateFormDelegate(UpdateForm));
				return;
			}

			// Reader name
			if (!String.IsNullOrEmpty(snifferReaderName))
				eReaderName.Text = snifferReaderName;
			else
				eReaderName.Text = "";

			// Reader state and SW
			if (!snifferRunning)
			{
				// Status and ATR are cleared only when stopped; while running they keep what
				// OnReaderEvent last wrote.
				eReaderStatus.Text = "";
				eReaderCardATR.Text = "";
			}

			// Actions >> Driver >> Install & Uninstall
			installDriverToolStripMenuItem.Enabled = (!DriverInstalled() && !snifferRunning);
			uninstallDriverToolStripMenuItem.Enabled = (DriverInstalled() && !snifferRunning);

			//  Actions >> Select & Start & Stop
			miSelectReader.Enabled = (DriverInstalled() && !snifferRunning);
			lkReaderName.Enabled = (DriverInstalled() && !snifferRunning);
			// Start needs both a driver instance and a chosen reader as well as an idle sniffer.
			miStart.Enabled = (DriverInstalled() && !String.IsNullOrEmpty(snifferReaderName) && !snifferRunning);
			btnStart.Enabled = (DriverInstalled() && !String.IsNullOrEmpty(snifferReaderName) && !snifferRunning);
			miStop.Enabled = snifferRunning;
			btnStop.Enabled = snifferRunning;

			//  Actions >> Pause scrolling
			miPauseScrolling.Enabled = snifferRunning;
			btnPauseScrolling.Enabled = snifferRunning;

			//  Actions >> Clear
			miClear.Enabled = (lvEvents.Items.Count > 0);
			btnClear.Enabled = (lvEvents.Items.Count > 0);

			// File >> Open
			miOpen.Enabled = !snifferRunning;

			// File >> Save
			miSave.Enabled = ((lvEvents.Items.Count > 0) && !contentLoaded && !contentSaved);
		}
		#endregion ------

		#region Quit & Cleanup operations

		/// <summary>
		/// Uninstalls each enumerated bridge instance whose Parameters are null or marked Dynamic,
		/// and leaves all others in place. A null enumeration is only logged as a warning, and
		/// nothing is removed.
		/// </summary>
		private void CleanupDrivers()
		{
			Logger.Info("CleanupDrivers...");

			var drivers = VeldaNix.PCSC.Bridge.Driver.DriverAccess.EnumDrivers(VeldaNix.PCSC.Bridge.Driver.DriverAccess.AccessModeE.READ);

			if (drivers == null)
			{
				Logger.Warning("Failed to enumerate drivers.");
			}
			else if (drivers.Count == 0)
			{
				Logger.Info("No driver currently installed.");
			}
			else
			{
				Logger.Info("{0} driver(s) currently installed.", drivers.Count);

				foreach (var driver in drivers)
				{
					bool cleanup = false;

					if (driver.Parameters == null)
					{
						Logger.Info("Parameters are empty for driver instance {0}", driver.InstanceNumber);
						cleanup = true;
					}
					else if (driver.Parameters.Dynamic == true)
					{
						Logger.Info("Driver instance {0} is dynamic", driver.InstanceNumber);
						cleanup = true;
					}

					if (cleanup)
					{
						Logger.Info("Cleaning driver instance {0}", driver.InstanceNumber);
						VeldaNix.PCSC.Bridge.Driver.DriverInstaller.Uninstall(driver);
					}
				}
			}

			Logger.Info("CleanupDrivers done");
		}

		/// <summary>
		/// The Install call is bracketed by EnterExclusive/LeaveExclusive. Once EnterExclusive
		/// succeeds, LeaveExclusive runs on both the failure path and the success path. Install
		/// reports the new instance number through its out parameter, and a single product name is
		/// registered under the vendor name.
		/// </summary>
		private void InstallDriver()
		{
			Logger.Info("Install driver...");

			if (!VeldaNix.PCSC.Bridge.Driver.DriverInstaller.EnterExclusive())
			{
				Logger.Error("Failed to prepare the installation of the PC/SC driver");
				MessageBox.Show(this, T._("Failed to prepare the installation of the PC/SC driver."), T._("SCardSniffer2 has encountered an error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (!VeldaNix.PCSC.Bridge.Driver.DriverInstaller.Install(false, ReaderVendorName, new string[] { ReaderProductName }, out driverInstanceNumber))
			{
				VeldaNix.PCSC.Bridge.Driver.DriverInstaller.LeaveExclusive();
				Logger.Error("Failed to install the PC/SC driver, error {0}", VeldaNix.PCSC.Bridge.Driver.DriverInstaller.LastError);
				MessageBox.Show(this, T._("Failed to install the PC/SC driver."), T._("SCardSniffer2 has encountered an error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			VeldaNix.PCSC.Bridge.Driver.DriverInstaller.LeaveExclusive();

			Logger.Info("Driver installed as instance {0}", driverInstanceNumber);
		}

		/// <summary>
		/// Runs synchronously on the UI thread. BeginWait's Refresh paints the wait panel before
		/// the blocking install starts, and UpdateForm afterwards re-enables the controls that
		/// match the new driver state.
		/// </summary>
		void miInstall_Click(object sender, EventArgs e)
		{
			BeginWait(String.Format(T._("Installing the '{0}' virtual PC/SC reader"), ReaderProductName));
			InstallDriver();
			EndWait();
			UpdateForm();
		}

		/// <summary>
		/// Resolves the cached instance number to a driver object first and stops early if none is
		/// found. The same exclusive bracket as InstallDriver is used.
		/// </summary>
		private void UninstallDriver()
		{
			Logger.Info("Uninstall driver...");

			var driver = VeldaNix.PCSC.Bridge.Driver.DriverAccess.GetDriver(driverInstanceNumber, VeldaNix.PCSC.Bridge.Driver.DriverAccess.AccessModeE.READ);
			if (driver == null)
			{
				Logger.Error("Failed to get driver info for instance {0}", driverInstanceNumber);
				MessageBox.Show(this, T._("Unable to find the right PC/SC driver."), T._("SCardSniffer2 has encountered an error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (!VeldaNix.PCSC.Bridge.Driver.DriverInstaller.EnterExclusive())
			{
				Logger.Error("Failed to prepare the removal of the PC/SC driver");
				MessageBox.Show(this, T._("Failed to prepare the removal of the PC/SC driver."), T._("SCardSniffer2 has encountered an error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (!VeldaNix.PCSC.Bridge.Driver.DriverInstaller.Uninstall(driver))
			{
				VeldaNix.PCSC.Bridge.Driver.DriverInstaller.LeaveExclusive();
				Logger.Error("Failed to remove the PC/SC driver");
				MessageBox.Show(this, T._("Failed to remove the PC/SC driver."), T._("SCardSniffer2 has encountered an error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				// After a failed removal, the cached number is recomputed from what is actually
				// present.
				FindDriverInstance();
				return;
			}
			VeldaNix.PCSC.Bridge.Driver.DriverInstaller.LeaveExclusive();

			Logger.Info("Driver instance {0} removed", driverInstanceNumber);
			// Marks the driver as gone so DriverInstalled turns false and Install is offered
			// again.
			driverInstanceNumber = -1;
		}

		void miUninstall_Click(object sender, EventArgs e)
		{
			BeginWait(String.Format(T._("Uninstalling the '{0}' virtual PC/SC reader"), ReaderProductName));
			UninstallDriver();
			EndWait();
			UpdateForm();
		}
		#endregion ------

		#region Actions
		/// <summary>
		/// Modal reader picker. The virtual reader's own name is passed as DiscardReaderName, and
		/// the choice is stored under "ReaderName" only when the dialog returns OK. UpdateForm runs
		/// in both cases.
		/// </summary>
		private void SelectReader()
		{
			ReaderSelectForm form = new ReaderSelectForm(new ReaderSelectForm.Settings()
			{
				DontOfferToRemember = true,
				LastReaderName = snifferReaderName,
				DiscardReaderName = String.Format("{0} {1}", ReaderVendorName, ReaderProductName)
			});

			if (form.ShowDialog() == DialogResult.OK)
			{
				Logger.Info("ReaderSelectForm -> OK");

				snifferReaderName = form.SelectedReader;
				AppConfig.WriteString("ReaderName", snifferReaderName);
				Logger.Info("Selected reader: {0}", snifferReaderName);
			}
			else
			{
				Logger.Info("ReaderSelectForm -> not OK");
			}

			UpdateForm();
		}

		private void selectreaderToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Logger.Info("Select reader menu click...");
			SelectReader();
		}

		private void lkReaderName_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Logger.Info("Select reader link click...");
			SelectReader();
		}

		/// <summary>
		/// A list that holds a loaded file is cleared first so live events never mix with a loaded
		/// capture, while earlier live rows are kept. The driver side is created first with the
		/// instance number, then the reader side with the spied reader's name and OnReaderEvent as
		/// callback.
		/// </summary>
		private void Start()
		{
			if (contentLoaded)
			{
				lvEvents.Items.Clear();
				contentLoaded = false;
			}

			snifferRunning = true;

			snifferDriverSide = new BridgeDriverSide(PipeName, driverInstanceNumber);
			snifferDriverSide.Start();

			snifferReaderSide = new BridgeReaderSide(PipeName, snifferReaderName, OnReaderEvent);
			snifferReaderSide.Start();

			UpdateForm();
		}

		void miStart_Click(object sender, EventArgs e)
		{
			Start();
		}

		void btnStart_Click(object sender, EventArgs e)
		{
			Start();
		}

		/// <summary>
		/// The flag is cleared first, then the reader side is torn down before the driver side, the
		/// reverse of Start. Each end is nulled, so a second Stop skips both blocks and only
		/// refreshes the form.
		/// </summary>
		private void Stop()
		{
			snifferRunning = false;

			if (snifferReaderSide != null)
			{
				snifferReaderSide.Stop();
				snifferReaderSide.Dispose();
				snifferReaderSide = null;
			}

			if (snifferDriverSide != null)
			{
				snifferDriverSide.Stop();
				snifferDriverSide.Dispose();
				snifferDriverSide = null;
			}

			UpdateForm();
		}

		private delegate void BeginWaitDelegate(string message);

		/// <summary>
		/// Disables the menu, button and reader panels and shows the wait panel. A second call only
		/// replaces the message, which FormShownProc and FormClosingProc rely on between steps.
		/// Refresh repaints now because the caller may block the UI thread next.
		/// </summary>
		private void BeginWait(string message)
		{
			if (InvokeRequired)
			{
				Invoke(new BeginWaitDelegate(BeginWait), new object[] { message });
				return;
			}

			menuMain.Enabled = false;
			pButtons.Enabled = false;
			pReader.Enabled = false;

			lbWaitDetail.Text = message;
			pWait.Visible = true;

			Refresh();
		}

		private delegate void EndWaitDelegate();

		/// <summary>
		/// Re-enables whole panels only, so callers follow it with UpdateForm to restore per-item
		/// enabled states.
		/// </summary>
		private void EndWait()
		{
			if (InvokeRequired)
			{
				Invoke(new EndWaitDelegate(EndWait));
				return;
			}

			pWait.Visible = false;

			menuMain.Enabled = true;
			pButtons.Enabled = true;
			pReader.Enabled = true;

			Refresh();
		}

		void miStop_Click(object sender, EventArgs e)
		{
			Stop();
		}

		void btnStop_Click(object sender, EventArgs e)
		{
			Stop();
		}
		#endregion ------

		#region OnReaderStatusChange handler
		private void DisplayReaderState(uint ReaderState, CardBuffer CardAtr)
		{
			eReaderStatus.Text = SCARD.ReaderStatusToString(ReaderState);

			if (CardAtr != null)
				eReaderCardATR.Text = CardAtr.AsString(" ");
			else
				eReaderCardATR.Text = "";
		}

		private delegate void ReaderStatusChangedInvoker(UInt32 ReaderState, CardBuffer CardAtr);

		/// <summary>
		/// When called off the UI thread, BeginInvoke followed at once by EndInvoke waits for the
		/// UI thread to run it, like a synchronous Invoke. A ThreadInterruptedException raised
		/// during that wait is logged and dropped.
		/// </summary>
		private void ReaderStatusChanged(UInt32 ReaderState, CardBuffer CardAtr)
		{
			if (this.InvokeRequired)
			{
				try
				{
					IAsyncResult result = BeginInvoke(new ReaderStatusChangedInvoker(ReaderStatusChanged), new object[] { ReaderState, CardAtr });
					EndInvoke(result);
				}
				catch (ThreadInterruptedException e)
				{
					Logger.Warning("Ignore ThreadInterruptedException: " + e.Message);
				}

				return;
			}

			Logger.Debug("ReaderStatusChanged {0:X08}", ReaderState);

			DisplayReaderState(ReaderState, CardAtr);
		}
		#endregion ------

		#region OnReaderEvent handler
		/// <summary>
		/// Builds one row. The item text stays empty under the icon column, the delta is in
		/// milliseconds with three decimals (12.3456 ms gives "12.346"), the event label comes
		/// next, and the data column is added only when the event has data.
		/// </summary>
		private void AddReaderEvent(ReaderEvent readerEvent)
		{
			ListViewItem li = new ListViewItem();

			// Without this, the per-subitem colours and fonts set below would be ignored in favour
			// of the item's style.
			li.UseItemStyleForSubItems = false;

			li.SubItems.Add(String.Format("{0:F3}", readerEvent.Delta.TotalMilliseconds));

			// Red marks reader attach/detach and unknown types, blue marks card and power events,
			// and black marks APDU and control exchanges.
			switch (readerEvent.Type)
			{
				case ReaderEvent.ReaderEventType.ReaderDetach:
					ListViewItem.ListViewSubItem liReaderDetach = li.SubItems.Add(T._("DETACH"));
					liReaderDetach.ForeColor = Color.Red;
					liReaderDetach.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.ReaderAttach:
					ListViewItem.ListViewSubItem liReaderAttach = li.SubItems.Add(T._("ATTACH"));
					liReaderAttach.ForeColor = Color.Red;
					liReaderAttach.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.CardInsert:
					ListViewItem.ListViewSubItem liCardInsert = li.SubItems.Add(T._("INSERT"));
					liCardInsert.ForeColor = Color.Blue;
					liCardInsert.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.CardEject:
					ListViewItem.ListViewSubItem liCardEject = li.SubItems.Add(T._("REMOVE"));
					liCardEject.ForeColor = Color.Blue;
					liCardEject.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.PowerOff:
					ListViewItem.ListViewSubItem liPowerOff = li.SubItems.Add(T._("POWER OFF"));
					liPowerOff.ForeColor = Color.Blue;
					liPowerOff.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.PowerOn:
					ListViewItem.ListViewSubItem liPowerOn = li.SubItems.Add(T._("POWER ON"));
					liPowerOn.ForeColor = Color.Blue;
					liPowerOn.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.XfrToCard:
					ListViewItem.ListViewSubItem liXfrToCard = li.SubItems.Add(T._("C-APDU"));
					liXfrToCard.ForeColor = Color.Black;
					liXfrToCard.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.XfrFromCard:
					ListViewItem.ListViewSubItem liXfrFromCard = li.SubItems.Add(T._("R-APDU"));
					liXfrFromCard.ForeColor = Color.Black;
					liXfrFromCard.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.EscToReader:
					ListViewItem.ListViewSubItem liEscToReader = li.SubItems.Add(T._("CTRL-CMD"));
					liEscToReader.ForeColor = Color.Black;
					liEscToReader.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				case ReaderEvent.ReaderEventType.EscFromReader:
					ListViewItem.ListViewSubItem liEscFromReader = li.SubItems.Add(T._("CTRL-RSP"));
					liEscFromReader.ForeColor = Color.Black;
					liEscFromReader.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;

				default:
					// Unknown types fall back to their enum name in upper case.
					ListViewItem.ListViewSubItem liOther = li.SubItems.Add(readerEvent.Type.ToString().ToUpper());
					liOther.ForeColor = Color.Red;
					liOther.Font = new Font(FontText, FontTextSize, FontStyle.Bold);
					break;
			}

			if (!String.IsNullOrEmpty(readerEvent.Data))
			{
				li.SubItems.Add(readerEvent.Data).Font = new Font(FontRaw, FontRawSize, FontStyle.Regular);
			}

			// The selection handler and Save read the event back from this Tag.
			li.Tag = readerEvent;

			lvEvents.Items.Add(li);

			// Auto-scrolls to the newest row unless pause is checked. Only the button's state is
			// read here, which is why the pause button and the pause menu item mirror each other.
			if (!btnPauseScrolling.Checked)
				lvEvents.EnsureVisible(lvEvents.Items.Count - 1);

			UpdateForm();
		}

		/// <summary>
		/// Callback handed to the reader-side bridge. The synchronous Invoke makes the calling
		/// thread wait until the UI thread has shown the event, so rows appear in arrival order.
		/// </summary>
		private void OnReaderEvent(ReaderEvent readerEvent)
		{
			// readerEvent is running under a worker thread
			if (this.InvokeRequired)
			{
				Invoke(new ReaderEvent.ReaderEventPusher(OnReaderEvent), new object[] { readerEvent });
				return;
			}

			// Only attach, detach, insert, eject and power events change the status fields;
			// transfer and escape events leave them unchanged.
			switch (readerEvent.Type)
			{
				case ReaderEvent.ReaderEventType.ReaderDetach:
					eReaderStatus.Text = T._("Not available");
					eReaderCardATR.Text = "";
					break;

				case ReaderEvent.ReaderEventType.ReaderAttach:
					eReaderStatus.Text = T._("Ready");
					eReaderCardATR.Text = "";
					break;

				case ReaderEvent.ReaderEventType.CardInsert:
					eReaderStatus.Text = T._("Card present");
					// On insert, the ATR field is replaced only when the event carries data.
					if (readerEvent.Data != null)
						eReaderCardATR.Text = readerEvent.Data;
					break;

				case ReaderEvent.ReaderEventType.CardEject:
					eReaderStatus.Text = T._("Card absent");
					eReaderCardATR.Text = "";
					break;

				case ReaderEvent.ReaderEventType.PowerOff:
					eReaderStatus.Text = T._("Card powered down");
					break;

				case ReaderEvent.ReaderEventType.PowerOn:
					eReaderStatus.Text = T._("Card activated");
					break;

				case ReaderEvent.ReaderEventType.XfrToCard:
					break;

				case ReaderEvent.ReaderEventType.XfrFromCard:
					break;
			}

			// Now that something has changed, the capture has become new
			contentSaved = false;
			contentLoaded = false;

			// Add the item to the list
			AddReaderEvent(readerEvent);
		}
		#endregion

		#region ReaderEvent handling
		/// <summary>
		/// All seven fields are cleared first so a previously selected command never shows through.
		/// An ISO-valid command is split into header bytes, Lc, data and Le. Anything else is shown
		/// raw in the data field, and an exception during parsing is swallowed, leaving the fields
		/// as far as they were filled.
		/// </summary>
		private void ShowCApdu(string data)
		{
			eCApduCLA.Text = "";
			eCApduINS.Text = "";
			eCApduP1.Text = "";
			eCApduP2.Text = "";
			eCApduLc.Text = "";
			eCApduData.Text = "";
			eCApduLe.Text = "";

			try
			{
				CAPDU capdu = new CAPDU(data);

				if (capdu.IsoValid)
				{
					eCApduCLA.Text = BinConvert.ToHex(capdu.CLA);
					eCApduINS.Text = BinConvert.ToHex(capdu.INS);
					eCApduP1.Text = BinConvert.ToHex(capdu.P1);
					eCApduP2.Text = BinConvert.ToHex(capdu.P2);

					if (capdu.HasLc)
					{
						if (capdu.Extended)
						{
							// In extended form, the '00' marker byte is shown in front of the
							// two-byte Lc.
							eCApduLc.Text = "00" + BinConvert.ToHex(capdu.LcEx);
						}
						else
						{
							eCApduLc.Text = BinConvert.ToHex(capdu.Lc);
						}
						eCApduData.Text = BinConvert.ToHex(capdu.DataBytes);

						if (capdu.HasLe)
						{
							if (capdu.Extended)
							{
								// With Lc present, an extended Le is shown without its own '00',
								// since the marker already came before Lc.
								eCApduLe.Text = BinConvert.ToHex(capdu.LeEx);
							}
							else
							{
								eCApduLe.Text = BinConvert.ToHex(capdu.Le);
							}
						}
						else
						{
							eCApduLe.Text = "";
						}
					}
					else if (capdu.HasLe)
					{
						eCApduLc.Text = "";
						eCApduData.Text = "";

						if (capdu.Extended)
						{
							// With no Lc, an extended Le carries the '00' marker itself.
							eCApduLe.Text = "00" + BinConvert.ToHex(capdu.LeEx);
						}
						else
						{
							eCApduLe.Text = BinConvert.ToHex(capdu.Le);
						}
					}
					else
					{
						eCApduLc.Text = "";
						eCApduData.Text = "";
						eCApduLe.Text = "";
					}
				}
				else
				{
					eCApduData.Text = data;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Clears both fields first. An ISO-valid response is split into data and status word, and
		/// anything else is shown raw. As in ShowCApdu, parse exceptions are swallowed.
		/// </summary>
		private void ShowRApdu(string data)
		{
			eRApduData.Text = "";
			eRApduSW.Text = "";

			try
			{
				RAPDU rapdu = new RAPDU(data);
				if (rapdu.IsoValid)
				{
					eRApduData.Text = BinConvert.ToHex(rapdu.DataBytes);
					eRApduSW.Text = BinConvert.ToHex(rapdu.SW);
				}
				else
				{
					eRApduData.Text = data;
				}
			}
			catch
			{
			}
		}

		private void ShowCCtrl(string data)
		{
			eCCtrl.Text = data;
		}

		private void ShowRCtrl(string data)
		{
			eRCtrl.Text = data;
		}

		/// <summary>
		/// Every detail tab is removed, and only the one that matches the event type is inserted at
		/// index 0 and selected. Other event types leave the tab control empty. A null event only
		/// resets the selected index and leaves the current tabs in place.
		/// </summary>
		private void ShowReaderEvent(ReaderEvent readerEvent)
		{
			if (readerEvent != null)
			{
				tabControl.TabPages.Remove(tabPageDetail);
				tabControl.TabPages.Remove(tabPageATR);
				tabControl.TabPages.Remove(tabPageTransmit);
				tabControl.TabPages.Remove(tabPageControl);

				switch (readerEvent.Type)
				{
					case ReaderEvent.ReaderEventType.CardInsert:
						tabControl.TabPages.Insert(0, tabPageATR);
						tabControl.SelectedIndex = 0;
						if (readerEvent.Data != null)
						{
							eCardATR.Text = readerEvent.Data;
						}
						else
						{
							eCardATR.Text = "";
						}
						break;

					case ReaderEvent.ReaderEventType.XfrToCard:
						ShowCApdu(readerEvent.Data);
						tabControl.TabPages.Insert(0, tabPageTransmit);
						tabControl.SelectedIndex = 0;
						break;

					case ReaderEvent.ReaderEventType.XfrFromCard:
						ShowRApdu(readerEvent.Data);
						tabControl.TabPages.Insert(0, tabPageTransmit);
						tabControl.SelectedIndex = 0;
						break;

					case ReaderEvent.ReaderEventType.EscToReader:
						ShowCCtrl(readerEvent.Data);
						tabControl.TabPages.Insert(0, tabPageControl);
						tabControl.SelectedIndex = 0;
						break;

					case ReaderEvent.ReaderEventType.EscFromReader:
						ShowRCtrl(readerEvent.Data);
						tabControl.TabPages.Insert(0, tabPageControl);
						tabControl.SelectedIndex = 0;
						break;

					default:
						tabControl.SelectedIndex = 0;
						break;
				}

				// When the event has a related event, that event fills the other half of the same
				// tab, so selecting a C-APDU also shows its R-APDU and a control command shows its
				// response.
				if (readerEvent.RelatedReaderEvent != null)
				{
					switch (readerEvent.RelatedReaderEvent.Type)
					{
						case ReaderEvent.ReaderEventType.XfrToCard:
							ShowCApdu(readerEvent.RelatedReaderEvent.Data);
							break;
						case ReaderEvent.ReaderEventType.XfrFromCard:
							ShowRApdu(readerEvent.RelatedReaderEvent.Data);
							break;
						case ReaderEvent.ReaderEventType.EscToReader:
							ShowCCtrl(readerEvent.RelatedReaderEvent.Data);
							break;
						case ReaderEvent.ReaderEventType.EscFromReader:
							ShowRCtrl(readerEvent.RelatedReaderEvent.Data);
							break;
					}
				}
			}
			else
				tabControl.SelectedIndex = 0;
		}
		#endregion ------

		#region Toolstrip buttons

		/// <summary>
		/// The saved/loaded flags are left as they are; with an empty list, Save is disabled
		/// anyway.
		/// </summary>
		void btnClear_Click(object sender, EventArgs e)
		{
			lvEvents.Items.Clear();
			ShowReaderEvent(null);
			UpdateForm();
		}

		void miClear_Click(object sender, EventArgs e)
		{
			lvEvents.Items.Clear();
			ShowReaderEvent(null);
			UpdateForm();
		}

		/// <summary>
		/// The pause button and the pause menu item copy each other's state. Setting the menu
		/// item's Checked does not raise its Click, so the copying does not loop.
		/// </summary>
		void btnPauseScrolling_CheckedChanged(object sender, EventArgs e)
		{
			if (sender == btnPauseScrolling)
				miPauseScrolling.Checked = btnPauseScrolling.Checked;
		}

		void miPauseScrolling_Click(object sender, EventArgs e)
		{
			if (sender == miPauseScrolling)
				btnPauseScrolling.Checked = miPauseScrolling.Checked;
		}
		#endregion ------

		#region Capture list handling
		/// <summary>
		/// MultiSelect is off, so the count is 0 or 1. Deselecting (0) takes the null path of
		/// ShowReaderEvent.
		/// </summary>
		void lvEvents_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lvEvents.SelectedItems.Count == 1)
			{
				ListViewItem li = lvEvents.SelectedItems[0];
				if ((li.Tag != null) && (li.Tag is ReaderEvent))
				{
					ShowReaderEvent(li.Tag as ReaderEvent);
				}
			}
			else
			{
				ShowReaderEvent(null);
			}
		}
		#endregion ------

		#region Form closing
		/// <summary>
		/// While acceptClose is false, every close is cancelled. The first one starts the teardown
		/// thread, and later ones return early through closeRequested. The teardown ends in
		/// CloseForm, which closes for real.
		/// </summary>
		void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!acceptClose)
			{
				e.Cancel = true;

				if (closeRequested)
					return;
				closeRequested = true;

				// A teardown asked for while the startup checks still run waits for them, so the
				// two never work on the driver instance at the same time.
				Thread shownThread = workThread;
				workThread = new Thread(() =>
				{
					if (shownThread != null)
						shownThread.Join();
					FormClosingProc();
				});
				workThread.Start();
			}
		}
		#endregion ------

		#region Save & Open

		/// <summary>
		/// Proposes a name stamped with the current date and time to the minute; at 14:05 the time
		/// part is "14-05". Every row's event is saved in list order, and the capture is then
		/// marked saved, which keeps Save disabled until a new live event arrives.
		/// </summary>
		void miSave_Click(object sender, EventArgs e)
		{
			string filename = String.Format("scardsniffer_{0}.scardcap", DateTime.Now.ToString("yyyy-MM-dd_HH-mm"));
			saveFileDialog.FileName = filename;

			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				filename = saveFileDialog.FileName;
				Logger.Info("Saving capture to {0}", filename);

				ReaderEventList list = new ReaderEventList();
				foreach (ListViewItem li in lvEvents.Items)
				{
					if ((li.Tag != null) && (li.Tag is ReaderEvent))
					{
						list.Add(li.Tag as ReaderEvent);
					}
				}
				list.SaveToFile(filename);
				contentLoaded = false;
				contentSaved = true;
				UpdateForm();
			}
		}

		/// <summary>
		/// Replaces the whole list. BeginUpdate/EndUpdate hold back repainting while each event
		/// goes through AddReaderEvent. Setting contentLoaded keeps Save disabled and makes the
		/// next Start clear these rows. Loaded events bypass OnReaderEvent, so the status fields
		/// stay unchanged.
		/// </summary>
		void miOpen_Click(object sender, EventArgs e)
		{
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				string filename = openFileDialog.FileName;
				Logger.Info("Loading capture from {0}", filename);

				ReaderEventList list = new ReaderEventList();
				list.LoadFromFile(filename);

				Logger.Debug("Showing {0} events", list.Events.Count);

				lvEvents.BeginUpdate();

				lvEvents.Items.Clear();
				foreach (ReaderEvent readerEvent in list.Events)
				{
					AddReaderEvent(readerEvent);
				}

				lvEvents.EndUpdate();

				contentSaved = false;
				contentLoaded = true;
				UpdateForm();
			}
		}
		#endregion ------

		#region Sniffer thread
		/// <summary>
		/// Runs on the worker thread started by MainFormShown. Cleanup comes before the lookup, so
		/// FindDriverInstance only sees the instances that survived it. Automatic install defaults
		/// to on through "InstallDriverOnEnter".
		/// </summary>
		private void FormShownProc()
		{
			BeginWait(String.Format(T._("Looking for '{0}' virtual PC/SC reader"), ReaderProductName));

			// At startup we must clean the list of installed virtual readers, because :
			// - if, by miracle, one instance with the right reader name has survived, it is invisible and we fail to detect it
			// - if it is suspect (2 instances with the same reader name) the driver cannot start
			CleanupDrivers();

			// Detect if the virtual reader is present
			FindDriverInstance();

			// If not present, it should be installed (unless the user has set automatic install to false)
			if (!DriverInstalled() && AppConfig.ReadBoolean("InstallDriverOnEnter", true))
			{
				BeginWait(String.Format(T._("Installing the '{0}' virtual PC/SC reader"), ReaderProductName));
				InstallDriver();
			}

			EndWait();
			UpdateForm();
		}

		/// <summary>
		/// Runs on the closing worker thread after any startup thread has finished. It stops the
		/// capture and, unless "UninstallDriverOnExit" is false, removes the driver instance,
		/// collects garbage and pauses one second behind a "Cleaning up" message. Then it hides the
		/// wait panel and lets the form close through CloseForm.
		/// </summary>
		private void FormClosingProc()
		{
			BeginWait(T._("Stopping the sniffer..."));
			Stop();

			// Uninstall the virtual reader (unless the user has set automatic uninstall to false)
			if (DriverInstalled() && AppConfig.ReadBoolean("UninstallDriverOnExit", true))
			{
				BeginWait(String.Format(T._("Uninstalling the '{0}' virtual PC/SC reader"), ReaderProductName));
				UninstallDriver();

				BeginWait(T._("Cleaning up"));
				GC.Collect();
				Thread.Sleep(1000);
			}

			EndWait();
			CloseForm();
		}
		#endregion ------
	}
}
