namespace SCardSniffer2
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.pReader = new System.Windows.Forms.Panel();
			this.eReaderName = new System.Windows.Forms.TextBox();
			this.lbReaderName = new System.Windows.Forms.Label();
			this.eReaderCardATR = new System.Windows.Forms.TextBox();
			this.lbCardATR = new System.Windows.Forms.Label();
			this.lkReaderName = new System.Windows.Forms.LinkLabel();
			this.eReaderStatus = new System.Windows.Forms.TextBox();
			this.lbReaderStatus = new System.Windows.Forms.Label();
			this.pButtons = new System.Windows.Forms.Panel();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.btnPauseScrolling = new System.Windows.Forms.CheckBox();
			this.btnStop = new System.Windows.Forms.Button();
			this.pTop = new System.Windows.Forms.Panel();
			this.pTopRight = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lbProductName = new System.Windows.Forms.Label();
			this.menuMain = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.miSave = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.miOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.miClose = new System.Windows.Forms.ToolStripMenuItem();
			this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miStart = new System.Windows.Forms.ToolStripMenuItem();
			this.miStop = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miPauseScrolling = new System.Windows.Forms.ToolStripMenuItem();
			this.miClear = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.miSelectReader = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.installDriverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.uninstallDriverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.pWait = new System.Windows.Forms.Panel();
			this.imgWait = new System.Windows.Forms.PictureBox();
			this.lbWaitDetail = new System.Windows.Forms.Label();
			this.lbWaitTitle = new System.Windows.Forms.Label();
			this.lvEvents = new System.Windows.Forms.ListView();
			this.columnHeaderIcon = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDelta = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderEvent = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderData = new System.Windows.Forms.ColumnHeader();
			this.pBottom = new System.Windows.Forms.Panel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageDetail = new System.Windows.Forms.TabPage();
			this.tabPageATR = new System.Windows.Forms.TabPage();
			this.lbATR = new System.Windows.Forms.Label();
			this.eCardATR = new System.Windows.Forms.TextBox();
			this.tabPageTransmit = new System.Windows.Forms.TabPage();
			this.lbRAPDU = new System.Windows.Forms.Label();
			this.lbCAPDU = new System.Windows.Forms.Label();
			this.lbRData = new System.Windows.Forms.Label();
			this.eRApduData = new System.Windows.Forms.TextBox();
			this.lbSW = new System.Windows.Forms.Label();
			this.eRApduSW = new System.Windows.Forms.TextBox();
			this.lbCData = new System.Windows.Forms.Label();
			this.eCApduData = new System.Windows.Forms.TextBox();
			this.lbLe = new System.Windows.Forms.Label();
			this.eCApduLe = new System.Windows.Forms.TextBox();
			this.lbLc = new System.Windows.Forms.Label();
			this.eCApduLc = new System.Windows.Forms.TextBox();
			this.lbP2 = new System.Windows.Forms.Label();
			this.eCApduP2 = new System.Windows.Forms.TextBox();
			this.lbP1 = new System.Windows.Forms.Label();
			this.eCApduP1 = new System.Windows.Forms.TextBox();
			this.eCApduINS = new System.Windows.Forms.TextBox();
			this.lbINS = new System.Windows.Forms.Label();
			this.eCApduCLA = new System.Windows.Forms.TextBox();
			this.lbCLA = new System.Windows.Forms.Label();
			this.tabPageControl = new System.Windows.Forms.TabPage();
			this.eRCtrl = new System.Windows.Forms.TextBox();
			this.lbResponse = new System.Windows.Forms.Label();
			this.eCCtrl = new System.Windows.Forms.TextBox();
			this.lbCommand = new System.Windows.Forms.Label();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.panel1.SuspendLayout();
			this.pReader.SuspendLayout();
			this.pButtons.SuspendLayout();
			this.pTop.SuspendLayout();
			this.pTopRight.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.menuMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.pWait.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgWait)).BeginInit();
			this.pBottom.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPageATR.SuspendLayout();
			this.tabPageTransmit.SuspendLayout();
			this.tabPageControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.pReader);
			this.panel1.Controls.Add(this.pButtons);
			this.panel1.Controls.Add(this.pTop);
			this.panel1.Controls.Add(this.menuMain);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1008, 161);
			this.panel1.TabIndex = 0;
			// 
			// pReader
			// 
			this.pReader.Controls.Add(this.eReaderName);
			this.pReader.Controls.Add(this.lbReaderName);
			this.pReader.Controls.Add(this.eReaderCardATR);
			this.pReader.Controls.Add(this.lbCardATR);
			this.pReader.Controls.Add(this.lkReaderName);
			this.pReader.Controls.Add(this.eReaderStatus);
			this.pReader.Controls.Add(this.lbReaderStatus);
			this.pReader.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pReader.Location = new System.Drawing.Point(226, 105);
			this.pReader.Name = "pReader";
			this.pReader.Size = new System.Drawing.Size(782, 56);
			this.pReader.TabIndex = 38;
			// 
			// eReaderName
			// 
			this.eReaderName.Location = new System.Drawing.Point(7, 24);
			this.eReaderName.Name = "eReaderName";
			this.eReaderName.ReadOnly = true;
			this.eReaderName.Size = new System.Drawing.Size(220, 23);
			this.eReaderName.TabIndex = 26;
			// 
			// lbReaderName
			// 
			this.lbReaderName.AutoSize = true;
			this.lbReaderName.Location = new System.Drawing.Point(4, 6);
			this.lbReaderName.Name = "lbReaderName";
			this.lbReaderName.Size = new System.Drawing.Size(81, 15);
			this.lbReaderName.TabIndex = 25;
			this.lbReaderName.Text = "Reader to spy:";
			// 
			// eReaderCardATR
			// 
			this.eReaderCardATR.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eReaderCardATR.Location = new System.Drawing.Point(395, 24);
			this.eReaderCardATR.Name = "eReaderCardATR";
			this.eReaderCardATR.ReadOnly = true;
			this.eReaderCardATR.Size = new System.Drawing.Size(375, 23);
			this.eReaderCardATR.TabIndex = 31;
			// 
			// lbCardATR
			// 
			this.lbCardATR.AutoSize = true;
			this.lbCardATR.Location = new System.Drawing.Point(392, 6);
			this.lbCardATR.Name = "lbCardATR";
			this.lbCardATR.Size = new System.Drawing.Size(58, 15);
			this.lbCardATR.TabIndex = 30;
			this.lbCardATR.Text = "Card ATR:";
			// 
			// lkReaderName
			// 
			this.lkReaderName.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.lkReaderName.AutoSize = true;
			this.lkReaderName.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.lkReaderName.Location = new System.Drawing.Point(179, 6);
			this.lkReaderName.Name = "lkReaderName";
			this.lkReaderName.Size = new System.Drawing.Size(48, 15);
			this.lkReaderName.TabIndex = 27;
			this.lkReaderName.TabStop = true;
			this.lkReaderName.Text = "Change";
			this.lkReaderName.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.lkReaderName.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.lkReaderName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkReaderName_LinkClicked);
			// 
			// eReaderStatus
			// 
			this.eReaderStatus.Location = new System.Drawing.Point(233, 24);
			this.eReaderStatus.Name = "eReaderStatus";
			this.eReaderStatus.ReadOnly = true;
			this.eReaderStatus.Size = new System.Drawing.Size(156, 23);
			this.eReaderStatus.TabIndex = 29;
			// 
			// lbReaderStatus
			// 
			this.lbReaderStatus.AutoSize = true;
			this.lbReaderStatus.Location = new System.Drawing.Point(233, 6);
			this.lbReaderStatus.Name = "lbReaderStatus";
			this.lbReaderStatus.Size = new System.Drawing.Size(84, 15);
			this.lbReaderStatus.TabIndex = 28;
			this.lbReaderStatus.Text = "Current status:";
			// 
			// pButtons
			// 
			this.pButtons.Controls.Add(this.btnStart);
			this.pButtons.Controls.Add(this.btnClear);
			this.pButtons.Controls.Add(this.btnPauseScrolling);
			this.pButtons.Controls.Add(this.btnStop);
			this.pButtons.Dock = System.Windows.Forms.DockStyle.Left;
			this.pButtons.Location = new System.Drawing.Point(0, 105);
			this.pButtons.Name = "pButtons";
			this.pButtons.Size = new System.Drawing.Size(226, 56);
			this.pButtons.TabIndex = 37;
			// 
			// btnStart
			// 
			this.btnStart.FlatAppearance.BorderSize = 0;
			this.btnStart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnStart.Image = global::SCardSniffer2.Properties.Resources.start;
			this.btnStart.Location = new System.Drawing.Point(6, 5);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(48, 48);
			this.btnStart.TabIndex = 32;
			this.btnStart.UseVisualStyleBackColor = true;
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// btnClear
			// 
			this.btnClear.FlatAppearance.BorderSize = 0;
			this.btnClear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClear.Image = global::SCardSniffer2.Properties.Resources.clear;
			this.btnClear.Location = new System.Drawing.Point(168, 5);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(48, 48);
			this.btnClear.TabIndex = 35;
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// btnPauseScrolling
			// 
			this.btnPauseScrolling.Appearance = System.Windows.Forms.Appearance.Button;
			this.btnPauseScrolling.FlatAppearance.BorderSize = 0;
			this.btnPauseScrolling.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnPauseScrolling.Image = global::SCardSniffer2.Properties.Resources.pause;
			this.btnPauseScrolling.Location = new System.Drawing.Point(60, 5);
			this.btnPauseScrolling.Name = "btnPauseScrolling";
			this.btnPauseScrolling.Size = new System.Drawing.Size(48, 48);
			this.btnPauseScrolling.TabIndex = 36;
			this.btnPauseScrolling.UseVisualStyleBackColor = true;
			this.btnPauseScrolling.CheckedChanged += new System.EventHandler(this.btnPauseScrolling_CheckedChanged);
			// 
			// btnStop
			// 
			this.btnStop.FlatAppearance.BorderSize = 0;
			this.btnStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnStop.Image = global::SCardSniffer2.Properties.Resources.stop;
			this.btnStop.Location = new System.Drawing.Point(114, 5);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(48, 48);
			this.btnStop.TabIndex = 34;
			this.btnStop.UseVisualStyleBackColor = true;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// pTop
			// 
			this.pTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.pTop.Controls.Add(this.pTopRight);
			this.pTop.Controls.Add(this.lbProductName);
			this.pTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pTop.Location = new System.Drawing.Point(0, 24);
			this.pTop.Name = "pTop";
			this.pTop.Size = new System.Drawing.Size(1008, 81);
			this.pTop.TabIndex = 2;
			// 
			// pTopRight
			// 
			this.pTopRight.Controls.Add(this.pictureBox1);
			this.pTopRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.pTopRight.Location = new System.Drawing.Point(646, 0);
			this.pTopRight.Name = "pTopRight";
			this.pTopRight.Size = new System.Drawing.Size(362, 81);
			this.pTopRight.TabIndex = 29;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureBox1.Location = new System.Drawing.Point(0, 6);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(350, 69);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 27;
			this.pictureBox1.TabStop = false;
			// 
			// lbProductName
			// 
			this.lbProductName.AutoSize = true;
			this.lbProductName.Font = new System.Drawing.Font("Calibri", 36F);
			this.lbProductName.ForeColor = System.Drawing.Color.White;
			this.lbProductName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbProductName.Location = new System.Drawing.Point(6, 11);
			this.lbProductName.Name = "lbProductName";
			this.lbProductName.Size = new System.Drawing.Size(287, 59);
			this.lbProductName.TabIndex = 28;
			this.lbProductName.Text = "SCardSniffer2";
			// 
			// menuMain
			// 
			this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.actionsToolStripMenuItem,
			this.helpToolStripMenuItem});
			this.menuMain.Location = new System.Drawing.Point(0, 0);
			this.menuMain.Name = "menuMain";
			this.menuMain.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
			this.menuMain.Size = new System.Drawing.Size(1008, 24);
			this.menuMain.TabIndex = 17;
			this.menuMain.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miOpen,
			this.miSave,
			this.toolStripMenuItem4,
			this.miOptions,
			this.toolStripMenuItem3,
			this.miClose});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// miOpen
			// 
			this.miOpen.Image = ((System.Drawing.Image)(resources.GetObject("miOpen.Image")));
			this.miOpen.Name = "miOpen";
			this.miOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
			this.miOpen.Size = new System.Drawing.Size(189, 22);
			this.miOpen.Text = "&Open capture";
			this.miOpen.Click += new System.EventHandler(this.miOpen_Click);
			// 
			// miSave
			// 
			this.miSave.Image = ((System.Drawing.Image)(resources.GetObject("miSave.Image")));
			this.miSave.Name = "miSave";
			this.miSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.miSave.Size = new System.Drawing.Size(189, 22);
			this.miSave.Text = "&Save capture";
			this.miSave.Click += new System.EventHandler(this.miSave_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(186, 6);
			// 
			// miOptions
			// 
			this.miOptions.Name = "miOptions";
			this.miOptions.Size = new System.Drawing.Size(189, 22);
			this.miOptions.Text = "Options";
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(186, 6);
			// 
			// miClose
			// 
			this.miClose.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.miClose.Image = ((System.Drawing.Image)(resources.GetObject("miClose.Image")));
			this.miClose.Name = "miClose";
			this.miClose.Size = new System.Drawing.Size(189, 22);
			this.miClose.Text = "&Close";
			this.miClose.Click += new System.EventHandler(this.QuitToolStripMenuItemClick);
			// 
			// actionsToolStripMenuItem
			// 
			this.actionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miStart,
			this.miStop,
			this.toolStripMenuItem1,
			this.miPauseScrolling,
			this.miClear,
			this.toolStripMenuItem5,
			this.miSelectReader,
			this.toolStripMenuItem2,
			this.installDriverToolStripMenuItem,
			this.uninstallDriverToolStripMenuItem});
			this.actionsToolStripMenuItem.Name = "actionsToolStripMenuItem";
			this.actionsToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
			this.actionsToolStripMenuItem.Text = "&Actions";
			// 
			// miStart
			// 
			this.miStart.Name = "miStart";
			this.miStart.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.miStart.Size = new System.Drawing.Size(185, 22);
			this.miStart.Text = "&Start capture";
			this.miStart.Click += new System.EventHandler(this.miStart_Click);
			// 
			// miStop
			// 
			this.miStop.Name = "miStop";
			this.miStop.ShortcutKeys = System.Windows.Forms.Keys.F4;
			this.miStop.Size = new System.Drawing.Size(185, 22);
			this.miStop.Text = "Sto&p capture";
			this.miStop.Click += new System.EventHandler(this.miStop_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(182, 6);
			// 
			// miPauseScrolling
			// 
			this.miPauseScrolling.CheckOnClick = true;
			this.miPauseScrolling.Name = "miPauseScrolling";
			this.miPauseScrolling.ShortcutKeys = System.Windows.Forms.Keys.F3;
			this.miPauseScrolling.Size = new System.Drawing.Size(185, 22);
			this.miPauseScrolling.Text = "Pause scrollin&g";
			this.miPauseScrolling.Click += new System.EventHandler(this.miPauseScrolling_Click);
			// 
			// miClear
			// 
			this.miClear.Name = "miClear";
			this.miClear.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.miClear.Size = new System.Drawing.Size(185, 22);
			this.miClear.Text = "&Clear capture";
			this.miClear.Click += new System.EventHandler(this.miClear_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			this.toolStripMenuItem5.Size = new System.Drawing.Size(182, 6);
			// 
			// miSelectReader
			// 
			this.miSelectReader.Name = "miSelectReader";
			this.miSelectReader.Size = new System.Drawing.Size(185, 22);
			this.miSelectReader.Text = "Select &reader";
			this.miSelectReader.Click += new System.EventHandler(this.selectreaderToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(182, 6);
			// 
			// installDriverToolStripMenuItem
			// 
			this.installDriverToolStripMenuItem.Name = "installDriverToolStripMenuItem";
			this.installDriverToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
			this.installDriverToolStripMenuItem.Text = "&Install driver";
			this.installDriverToolStripMenuItem.Click += new System.EventHandler(this.miInstall_Click);
			// 
			// uninstallDriverToolStripMenuItem
			// 
			this.uninstallDriverToolStripMenuItem.Name = "uninstallDriverToolStripMenuItem";
			this.uninstallDriverToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
			this.uninstallDriverToolStripMenuItem.Text = "&Uninstall driver";
			this.uninstallDriverToolStripMenuItem.Click += new System.EventHandler(this.miUninstall_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("aboutToolStripMenuItem.Image")));
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
			this.aboutToolStripMenuItem.Text = "About";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItemClick);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Location = new System.Drawing.Point(0, 707);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(1008, 22);
			this.statusStrip1.SizingGrip = false;
			this.statusStrip1.TabIndex = 1;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 161);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.pWait);
			this.splitContainer1.Panel1.Controls.Add(this.lvEvents);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.pBottom);
			this.splitContainer1.Size = new System.Drawing.Size(1008, 546);
			this.splitContainer1.SplitterDistance = 346;
			this.splitContainer1.TabIndex = 2;
			// 
			// pWait
			// 
			this.pWait.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pWait.Controls.Add(this.imgWait);
			this.pWait.Controls.Add(this.lbWaitDetail);
			this.pWait.Controls.Add(this.lbWaitTitle);
			this.pWait.Location = new System.Drawing.Point(269, 84);
			this.pWait.Name = "pWait";
			this.pWait.Size = new System.Drawing.Size(445, 81);
			this.pWait.TabIndex = 1;
			// 
			// imgWait
			// 
			this.imgWait.Image = global::SCardSniffer2.Properties.Resources.loading_buffering;
			this.imgWait.Location = new System.Drawing.Point(9, 8);
			this.imgWait.Name = "imgWait";
			this.imgWait.Size = new System.Drawing.Size(64, 64);
			this.imgWait.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.imgWait.TabIndex = 2;
			this.imgWait.TabStop = false;
			// 
			// lbWaitDetail
			// 
			this.lbWaitDetail.AutoSize = true;
			this.lbWaitDetail.Location = new System.Drawing.Point(88, 44);
			this.lbWaitDetail.Name = "lbWaitDetail";
			this.lbWaitDetail.Size = new System.Drawing.Size(16, 15);
			this.lbWaitDetail.TabIndex = 1;
			this.lbWaitDetail.Text = "...";
			// 
			// lbWaitTitle
			// 
			this.lbWaitTitle.AutoSize = true;
			this.lbWaitTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbWaitTitle.Location = new System.Drawing.Point(88, 19);
			this.lbWaitTitle.Name = "lbWaitTitle";
			this.lbWaitTitle.Size = new System.Drawing.Size(78, 15);
			this.lbWaitTitle.TabIndex = 0;
			this.lbWaitTitle.Text = "Please wait...";
			// 
			// lvEvents
			// 
			this.lvEvents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeaderIcon,
			this.columnHeaderDelta,
			this.columnHeaderEvent,
			this.columnHeaderData});
			this.lvEvents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvEvents.FullRowSelect = true;
			this.lvEvents.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvEvents.HideSelection = false;
			this.lvEvents.Location = new System.Drawing.Point(0, 0);
			this.lvEvents.MultiSelect = false;
			this.lvEvents.Name = "lvEvents";
			this.lvEvents.ShowGroups = false;
			this.lvEvents.Size = new System.Drawing.Size(1008, 346);
			this.lvEvents.TabIndex = 0;
			this.lvEvents.UseCompatibleStateImageBehavior = false;
			this.lvEvents.View = System.Windows.Forms.View.Details;
			this.lvEvents.SelectedIndexChanged += new System.EventHandler(this.lvEvents_SelectedIndexChanged);
			// 
			// columnHeaderIcon
			// 
			this.columnHeaderIcon.Text = "";
			this.columnHeaderIcon.Width = 24;
			// 
			// columnHeaderDelta
			// 
			this.columnHeaderDelta.Text = "Delta (ms)";
			this.columnHeaderDelta.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderDelta.Width = 80;
			// 
			// columnHeaderEvent
			// 
			this.columnHeaderEvent.Text = "Event";
			this.columnHeaderEvent.Width = 100;
			// 
			// columnHeaderData
			// 
			this.columnHeaderData.Text = "Data";
			this.columnHeaderData.Width = 765;
			// 
			// pBottom
			// 
			this.pBottom.Controls.Add(this.tabControl);
			this.pBottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pBottom.Location = new System.Drawing.Point(0, 0);
			this.pBottom.Name = "pBottom";
			this.pBottom.Padding = new System.Windows.Forms.Padding(6);
			this.pBottom.Size = new System.Drawing.Size(1008, 196);
			this.pBottom.TabIndex = 1;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageDetail);
			this.tabControl.Controls.Add(this.tabPageATR);
			this.tabControl.Controls.Add(this.tabPageTransmit);
			this.tabControl.Controls.Add(this.tabPageControl);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(6, 6);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(996, 184);
			this.tabControl.TabIndex = 0;
			// 
			// tabPageDetail
			// 
			this.tabPageDetail.Location = new System.Drawing.Point(4, 24);
			this.tabPageDetail.Name = "tabPageDetail";
			this.tabPageDetail.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageDetail.Size = new System.Drawing.Size(988, 156);
			this.tabPageDetail.TabIndex = 0;
			this.tabPageDetail.Text = "Detail";
			this.tabPageDetail.UseVisualStyleBackColor = true;
			// 
			// tabPageATR
			// 
			this.tabPageATR.Controls.Add(this.lbATR);
			this.tabPageATR.Controls.Add(this.eCardATR);
			this.tabPageATR.Location = new System.Drawing.Point(4, 22);
			this.tabPageATR.Name = "tabPageATR";
			this.tabPageATR.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageATR.Size = new System.Drawing.Size(988, 158);
			this.tabPageATR.TabIndex = 1;
			this.tabPageATR.Text = "ATR";
			this.tabPageATR.UseVisualStyleBackColor = true;
			// 
			// lbATR
			// 
			this.lbATR.AutoSize = true;
			this.lbATR.Location = new System.Drawing.Point(6, 5);
			this.lbATR.Name = "lbATR";
			this.lbATR.Size = new System.Drawing.Size(27, 15);
			this.lbATR.TabIndex = 19;
			this.lbATR.Text = "ATR";
			// 
			// eCardATR
			// 
			this.eCardATR.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCardATR.Location = new System.Drawing.Point(9, 23);
			this.eCardATR.Name = "eCardATR";
			this.eCardATR.ReadOnly = true;
			this.eCardATR.Size = new System.Drawing.Size(970, 23);
			this.eCardATR.TabIndex = 18;
			// 
			// tabPageTransmit
			// 
			this.tabPageTransmit.Controls.Add(this.lbRAPDU);
			this.tabPageTransmit.Controls.Add(this.lbCAPDU);
			this.tabPageTransmit.Controls.Add(this.lbRData);
			this.tabPageTransmit.Controls.Add(this.eRApduData);
			this.tabPageTransmit.Controls.Add(this.lbSW);
			this.tabPageTransmit.Controls.Add(this.eRApduSW);
			this.tabPageTransmit.Controls.Add(this.lbCData);
			this.tabPageTransmit.Controls.Add(this.eCApduData);
			this.tabPageTransmit.Controls.Add(this.lbLe);
			this.tabPageTransmit.Controls.Add(this.eCApduLe);
			this.tabPageTransmit.Controls.Add(this.lbLc);
			this.tabPageTransmit.Controls.Add(this.eCApduLc);
			this.tabPageTransmit.Controls.Add(this.lbP2);
			this.tabPageTransmit.Controls.Add(this.eCApduP2);
			this.tabPageTransmit.Controls.Add(this.lbP1);
			this.tabPageTransmit.Controls.Add(this.eCApduP1);
			this.tabPageTransmit.Controls.Add(this.eCApduINS);
			this.tabPageTransmit.Controls.Add(this.lbINS);
			this.tabPageTransmit.Controls.Add(this.eCApduCLA);
			this.tabPageTransmit.Controls.Add(this.lbCLA);
			this.tabPageTransmit.Location = new System.Drawing.Point(4, 22);
			this.tabPageTransmit.Name = "tabPageTransmit";
			this.tabPageTransmit.Size = new System.Drawing.Size(988, 158);
			this.tabPageTransmit.TabIndex = 2;
			this.tabPageTransmit.Text = "Transmit";
			this.tabPageTransmit.UseVisualStyleBackColor = true;
			// 
			// lbRAPDU
			// 
			this.lbRAPDU.AutoSize = true;
			this.lbRAPDU.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbRAPDU.Location = new System.Drawing.Point(6, 83);
			this.lbRAPDU.Name = "lbRAPDU";
			this.lbRAPDU.Size = new System.Drawing.Size(53, 15);
			this.lbRAPDU.TabIndex = 23;
			this.lbRAPDU.Text = "R-APDU";
			// 
			// lbCAPDU
			// 
			this.lbCAPDU.AutoSize = true;
			this.lbCAPDU.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbCAPDU.Location = new System.Drawing.Point(6, 7);
			this.lbCAPDU.Name = "lbCAPDU";
			this.lbCAPDU.Size = new System.Drawing.Size(52, 15);
			this.lbCAPDU.TabIndex = 22;
			this.lbCAPDU.Text = "C-APDU";
			// 
			// lbRData
			// 
			this.lbRData.AutoSize = true;
			this.lbRData.Location = new System.Drawing.Point(6, 101);
			this.lbRData.Name = "lbRData";
			this.lbRData.Size = new System.Drawing.Size(31, 15);
			this.lbRData.TabIndex = 21;
			this.lbRData.Text = "Data";
			// 
			// eRApduData
			// 
			this.eRApduData.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eRApduData.Location = new System.Drawing.Point(9, 119);
			this.eRApduData.Name = "eRApduData";
			this.eRApduData.ReadOnly = true;
			this.eRApduData.Size = new System.Drawing.Size(921, 23);
			this.eRApduData.TabIndex = 20;
			// 
			// lbSW
			// 
			this.lbSW.AutoSize = true;
			this.lbSW.Location = new System.Drawing.Point(933, 101);
			this.lbSW.Name = "lbSW";
			this.lbSW.Size = new System.Drawing.Size(24, 15);
			this.lbSW.TabIndex = 19;
			this.lbSW.Text = "SW";
			// 
			// eRApduSW
			// 
			this.eRApduSW.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eRApduSW.Location = new System.Drawing.Point(936, 119);
			this.eRApduSW.Name = "eRApduSW";
			this.eRApduSW.ReadOnly = true;
			this.eRApduSW.Size = new System.Drawing.Size(40, 23);
			this.eRApduSW.TabIndex = 18;
			// 
			// lbCData
			// 
			this.lbCData.AutoSize = true;
			this.lbCData.Location = new System.Drawing.Point(175, 28);
			this.lbCData.Name = "lbCData";
			this.lbCData.Size = new System.Drawing.Size(31, 15);
			this.lbCData.TabIndex = 13;
			this.lbCData.Text = "Data";
			// 
			// eCApduData
			// 
			this.eCApduData.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCApduData.Location = new System.Drawing.Point(178, 46);
			this.eCApduData.Name = "eCApduData";
			this.eCApduData.ReadOnly = true;
			this.eCApduData.Size = new System.Drawing.Size(741, 23);
			this.eCApduData.TabIndex = 12;
			// 
			// lbLe
			// 
			this.lbLe.AutoSize = true;
			this.lbLe.Location = new System.Drawing.Point(922, 28);
			this.lbLe.Name = "lbLe";
			this.lbLe.Size = new System.Drawing.Size(19, 15);
			this.lbLe.TabIndex = 11;
			this.lbLe.Text = "Le";
			// 
			// eCApduLe
			// 
			this.eCApduLe.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCApduLe.Location = new System.Drawing.Point(925, 46);
			this.eCApduLe.Name = "eCApduLe";
			this.eCApduLe.ReadOnly = true;
			this.eCApduLe.Size = new System.Drawing.Size(51, 23);
			this.eCApduLe.TabIndex = 10;
			// 
			// lbLc
			// 
			this.lbLc.AutoSize = true;
			this.lbLc.Location = new System.Drawing.Point(118, 28);
			this.lbLc.Name = "lbLc";
			this.lbLc.Size = new System.Drawing.Size(19, 15);
			this.lbLc.TabIndex = 9;
			this.lbLc.Text = "Lc";
			// 
			// eCApduLc
			// 
			this.eCApduLc.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCApduLc.Location = new System.Drawing.Point(121, 46);
			this.eCApduLc.Name = "eCApduLc";
			this.eCApduLc.ReadOnly = true;
			this.eCApduLc.Size = new System.Drawing.Size(51, 23);
			this.eCApduLc.TabIndex = 8;
			// 
			// lbP2
			// 
			this.lbP2.AutoSize = true;
			this.lbP2.Location = new System.Drawing.Point(90, 28);
			this.lbP2.Name = "lbP2";
			this.lbP2.Size = new System.Drawing.Size(20, 15);
			this.lbP2.TabIndex = 7;
			this.lbP2.Text = "P2";
			// 
			// eCApduP2
			// 
			this.eCApduP2.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCApduP2.Location = new System.Drawing.Point(93, 46);
			this.eCApduP2.Name = "eCApduP2";
			this.eCApduP2.ReadOnly = true;
			this.eCApduP2.Size = new System.Drawing.Size(22, 23);
			this.eCApduP2.TabIndex = 6;
			// 
			// lbP1
			// 
			this.lbP1.AutoSize = true;
			this.lbP1.Location = new System.Drawing.Point(62, 28);
			this.lbP1.Name = "lbP1";
			this.lbP1.Size = new System.Drawing.Size(20, 15);
			this.lbP1.TabIndex = 5;
			this.lbP1.Text = "P1";
			// 
			// eCApduP1
			// 
			this.eCApduP1.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCApduP1.Location = new System.Drawing.Point(65, 46);
			this.eCApduP1.Name = "eCApduP1";
			this.eCApduP1.ReadOnly = true;
			this.eCApduP1.Size = new System.Drawing.Size(22, 23);
			this.eCApduP1.TabIndex = 4;
			// 
			// eCApduINS
			// 
			this.eCApduINS.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCApduINS.Location = new System.Drawing.Point(37, 46);
			this.eCApduINS.Name = "eCApduINS";
			this.eCApduINS.ReadOnly = true;
			this.eCApduINS.Size = new System.Drawing.Size(22, 23);
			this.eCApduINS.TabIndex = 3;
			// 
			// lbINS
			// 
			this.lbINS.AutoSize = true;
			this.lbINS.Location = new System.Drawing.Point(34, 28);
			this.lbINS.Name = "lbINS";
			this.lbINS.Size = new System.Drawing.Size(25, 15);
			this.lbINS.TabIndex = 2;
			this.lbINS.Text = "INS";
			// 
			// eCApduCLA
			// 
			this.eCApduCLA.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCApduCLA.Location = new System.Drawing.Point(9, 46);
			this.eCApduCLA.Name = "eCApduCLA";
			this.eCApduCLA.ReadOnly = true;
			this.eCApduCLA.Size = new System.Drawing.Size(22, 23);
			this.eCApduCLA.TabIndex = 1;
			// 
			// lbCLA
			// 
			this.lbCLA.AutoSize = true;
			this.lbCLA.Location = new System.Drawing.Point(6, 28);
			this.lbCLA.Name = "lbCLA";
			this.lbCLA.Size = new System.Drawing.Size(29, 15);
			this.lbCLA.TabIndex = 0;
			this.lbCLA.Text = "CLA";
			// 
			// tabPageControl
			// 
			this.tabPageControl.Controls.Add(this.eRCtrl);
			this.tabPageControl.Controls.Add(this.lbResponse);
			this.tabPageControl.Controls.Add(this.eCCtrl);
			this.tabPageControl.Controls.Add(this.lbCommand);
			this.tabPageControl.Location = new System.Drawing.Point(4, 22);
			this.tabPageControl.Name = "tabPageControl";
			this.tabPageControl.Size = new System.Drawing.Size(988, 158);
			this.tabPageControl.TabIndex = 4;
			this.tabPageControl.Text = "Control";
			this.tabPageControl.UseVisualStyleBackColor = true;
			// 
			// eRCtrl
			// 
			this.eRCtrl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eRCtrl.Location = new System.Drawing.Point(9, 76);
			this.eRCtrl.Name = "eRCtrl";
			this.eRCtrl.ReadOnly = true;
			this.eRCtrl.Size = new System.Drawing.Size(965, 23);
			this.eRCtrl.TabIndex = 26;
			// 
			// lbResponse
			// 
			this.lbResponse.AutoSize = true;
			this.lbResponse.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbResponse.Location = new System.Drawing.Point(6, 58);
			this.lbResponse.Name = "lbResponse";
			this.lbResponse.Size = new System.Drawing.Size(60, 15);
			this.lbResponse.TabIndex = 25;
			this.lbResponse.Text = "Response";
			// 
			// eCCtrl
			// 
			this.eCCtrl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eCCtrl.Location = new System.Drawing.Point(9, 25);
			this.eCCtrl.Name = "eCCtrl";
			this.eCCtrl.ReadOnly = true;
			this.eCCtrl.Size = new System.Drawing.Size(965, 23);
			this.eCCtrl.TabIndex = 24;
			// 
			// lbCommand
			// 
			this.lbCommand.AutoSize = true;
			this.lbCommand.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbCommand.Location = new System.Drawing.Point(6, 7);
			this.lbCommand.Name = "lbCommand";
			this.lbCommand.Size = new System.Drawing.Size(63, 15);
			this.lbCommand.TabIndex = 23;
			this.lbCommand.Text = "Command";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "scardcap";
			this.saveFileDialog.Filter = "SCardSniffer capture|*.scardcap|All files|*.*";
			this.saveFileDialog.FilterIndex = 0;
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "scardcap";
			this.openFileDialog.Filter = "SCardSniffer capture|*.scardcap|All files|*.*";
			this.openFileDialog.FilterIndex = 0;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1008, 729);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuMain;
			this.MinimumSize = new System.Drawing.Size(1024, 768);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SCardSniffer2";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainFormFormClosed);
			this.Shown += new System.EventHandler(this.MainFormShown);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.pReader.ResumeLayout(false);
			this.pReader.PerformLayout();
			this.pButtons.ResumeLayout(false);
			this.pTop.ResumeLayout(false);
			this.pTop.PerformLayout();
			this.pTopRight.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.menuMain.ResumeLayout(false);
			this.menuMain.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.pWait.ResumeLayout(false);
			this.pWait.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgWait)).EndInit();
			this.pBottom.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.tabPageATR.ResumeLayout(false);
			this.tabPageATR.PerformLayout();
			this.tabPageTransmit.ResumeLayout(false);
			this.tabPageTransmit.PerformLayout();
			this.tabPageControl.ResumeLayout(false);
			this.tabPageControl.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel pTop;
		private System.Windows.Forms.MenuStrip menuMain;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem miClose;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ToolStripMenuItem miOpen;
		private System.Windows.Forms.ToolStripMenuItem miSave;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.Panel pTopRight;
		private System.Windows.Forms.Label lbProductName;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ToolStripMenuItem actionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem installDriverToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem uninstallDriverToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem miSelectReader;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem miStart;
		private System.Windows.Forms.ToolStripMenuItem miStop;
		private System.Windows.Forms.TextBox eReaderCardATR;
		private System.Windows.Forms.Label lbCardATR;
		private System.Windows.Forms.TextBox eReaderStatus;
		private System.Windows.Forms.Label lbReaderStatus;
		private System.Windows.Forms.LinkLabel lkReaderName;
		private System.Windows.Forms.TextBox eReaderName;
		private System.Windows.Forms.Label lbReaderName;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.ListView lvEvents;
		private System.Windows.Forms.ColumnHeader columnHeaderDelta;
		private System.Windows.Forms.ColumnHeader columnHeaderEvent;
		private System.Windows.Forms.ColumnHeader columnHeaderData;
		private System.Windows.Forms.ColumnHeader columnHeaderIcon;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem miClear;
		private System.Windows.Forms.ToolStripMenuItem miPauseScrolling;
		private System.Windows.Forms.CheckBox btnPauseScrolling;
		private System.Windows.Forms.Panel pReader;
		private System.Windows.Forms.Panel pButtons;
		private System.Windows.Forms.Panel pBottom;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageDetail;
		private System.Windows.Forms.TabPage tabPageATR;
		private System.Windows.Forms.TabPage tabPageTransmit;
		private System.Windows.Forms.Label lbATR;
		private System.Windows.Forms.TextBox eCardATR;
		private System.Windows.Forms.Label lbCData;
		private System.Windows.Forms.TextBox eCApduData;
		private System.Windows.Forms.Label lbLe;
		private System.Windows.Forms.TextBox eCApduLe;
		private System.Windows.Forms.Label lbLc;
		private System.Windows.Forms.TextBox eCApduLc;
		private System.Windows.Forms.Label lbP2;
		private System.Windows.Forms.TextBox eCApduP2;
		private System.Windows.Forms.Label lbP1;
		private System.Windows.Forms.TextBox eCApduP1;
		private System.Windows.Forms.TextBox eCApduINS;
		private System.Windows.Forms.Label lbINS;
		private System.Windows.Forms.TextBox eCApduCLA;
		private System.Windows.Forms.Label lbCLA;
		private System.Windows.Forms.Label lbRAPDU;
		private System.Windows.Forms.Label lbCAPDU;
		private System.Windows.Forms.Label lbRData;
		private System.Windows.Forms.TextBox eRApduData;
		private System.Windows.Forms.Label lbSW;
		private System.Windows.Forms.TextBox eRApduSW;
		private System.Windows.Forms.TabPage tabPageControl;
		private System.Windows.Forms.TextBox eRCtrl;
		private System.Windows.Forms.Label lbResponse;
		private System.Windows.Forms.TextBox eCCtrl;
		private System.Windows.Forms.Label lbCommand;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem miOptions;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
		private System.Windows.Forms.Panel pWait;
		private System.Windows.Forms.PictureBox imgWait;
		private System.Windows.Forms.Label lbWaitDetail;
		private System.Windows.Forms.Label lbWaitTitle;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
	}
}
