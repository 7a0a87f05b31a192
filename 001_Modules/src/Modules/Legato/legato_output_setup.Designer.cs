namespace Modules.Legato
{
    partial class legato_output_setup
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(legato_output_setup));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsFileSaveBut = new System.Windows.Forms.ToolStripButton();
            this.tsFileOpenBut = new System.Windows.Forms.ToolStripButton();
            this.tsOutPanels = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsOutPanel1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsOutPanel2 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsOutPanel3 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsOutPanel4 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsZoomInBut = new System.Windows.Forms.ToolStripButton();
            this.tsZoomOutBut = new System.Windows.Forms.ToolStripButton();
            this.cmMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmToggleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSetHighMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSetLowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmInsertDelayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmRemoveDelayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmClearMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmRepeatMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmRepeatClearMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageGraphicalSetup = new System.Windows.Forms.TabPage();
            this.outputPanel_1 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timeScrollBar = new System.Windows.Forms.HScrollBar();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.outputButsPanel = new System.Windows.Forms.Panel();
            this.patternSetDispTimeLabel = new System.Windows.Forms.Label();
            this.patternSetDispTimeBut = new System.Windows.Forms.Button();
            this.patternSetDispTimeText = new System.Windows.Forms.TextBox();
            this.patternSetDispTimeBaseGroup = new System.Windows.Forms.GroupBox();
            this.rotSwTimeBase = new SyncGraph.RotarySwitch();
            this.patternSetDispTimeZeroBut = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.tabPageListSetup = new System.Windows.Forms.TabPage();
            this.outputGrid = new System.Windows.Forms.DataGridView();
            this.TickCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimeCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1.SuspendLayout();
            this.cmMenu.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageGraphicalSetup.SuspendLayout();
            this.outputPanel_1.SuspendLayout();
            this.outputButsPanel.SuspendLayout();
            this.patternSetDispTimeBaseGroup.SuspendLayout();
            this.tabPageListSetup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outputGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsFileSaveBut,
            this.tsFileOpenBut,
            this.tsOutPanels,
            this.tsZoomInBut,
            this.tsZoomOutBut});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(588, 36);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsFileSaveBut
            // 
            this.tsFileSaveBut.Image = ((System.Drawing.Image)(resources.GetObject("tsFileSaveBut.Image")));
            this.tsFileSaveBut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsFileSaveBut.Name = "tsFileSaveBut";
            this.tsFileSaveBut.Size = new System.Drawing.Size(88, 33);
            this.tsFileSaveBut.Text = "Save Waveform";
            this.tsFileSaveBut.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsFileSaveBut.Click += new System.EventHandler(this.tsFileSaveBut_Click);
            // 
            // tsFileOpenBut
            // 
            this.tsFileOpenBut.Image = ((System.Drawing.Image)(resources.GetObject("tsFileOpenBut.Image")));
            this.tsFileOpenBut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsFileOpenBut.Name = "tsFileOpenBut";
            this.tsFileOpenBut.Size = new System.Drawing.Size(87, 33);
            this.tsFileOpenBut.Text = "Load Waveform";
            this.tsFileOpenBut.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsFileOpenBut.Click += new System.EventHandler(this.tsFileOpenBut_Click);
            // 
            // tsOutPanels
            // 
            this.tsOutPanels.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsOutPanel1,
            this.tsOutPanel2,
            this.tsOutPanel3,
            this.tsOutPanel4});
            this.tsOutPanels.Image = ((System.Drawing.Image)(resources.GetObject("tsOutPanels.Image")));
            this.tsOutPanels.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsOutPanels.Name = "tsOutPanels";
            this.tsOutPanels.Size = new System.Drawing.Size(72, 33);
            this.tsOutPanels.Text = "Edit Panels";
            this.tsOutPanels.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // tsOutPanel1
            // 
            this.tsOutPanel1.Name = "tsOutPanel1";
            this.tsOutPanel1.Size = new System.Drawing.Size(125, 22);
            this.tsOutPanel1.Text = "1 Panel";
            this.tsOutPanel1.Click += new System.EventHandler(this.tsOutPanel_Click);
            // 
            // tsOutPanel2
            // 
            this.tsOutPanel2.Name = "tsOutPanel2";
            this.tsOutPanel2.Size = new System.Drawing.Size(125, 22);
            this.tsOutPanel2.Text = "2 Panels";
            this.tsOutPanel2.Click += new System.EventHandler(this.tsOutPanel_Click);
            // 
            // tsOutPanel3
            // 
            this.tsOutPanel3.Name = "tsOutPanel3";
            this.tsOutPanel3.Size = new System.Drawing.Size(125, 22);
            this.tsOutPanel3.Text = "3 Panels";
            this.tsOutPanel3.Click += new System.EventHandler(this.tsOutPanel_Click);
            // 
            // tsOutPanel4
            // 
            this.tsOutPanel4.Name = "tsOutPanel4";
            this.tsOutPanel4.Size = new System.Drawing.Size(125, 22);
            this.tsOutPanel4.Text = "4 Panels";
            this.tsOutPanel4.Click += new System.EventHandler(this.tsOutPanel_Click);
            // 
            // tsZoomInBut
            // 
            this.tsZoomInBut.Image = ((System.Drawing.Image)(resources.GetObject("tsZoomInBut.Image")));
            this.tsZoomInBut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsZoomInBut.Name = "tsZoomInBut";
            this.tsZoomInBut.Size = new System.Drawing.Size(50, 33);
            this.tsZoomInBut.Text = "Zoom In";
            this.tsZoomInBut.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsZoomInBut.Click += new System.EventHandler(this.tsZoomInBut_Click);
            // 
            // tsZoomOutBut
            // 
            this.tsZoomOutBut.Image = ((System.Drawing.Image)(resources.GetObject("tsZoomOutBut.Image")));
            this.tsZoomOutBut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsZoomOutBut.Name = "tsZoomOutBut";
            this.tsZoomOutBut.Size = new System.Drawing.Size(58, 33);
            this.tsZoomOutBut.Text = "Zoom Out";
            this.tsZoomOutBut.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsZoomOutBut.Click += new System.EventHandler(this.tsZoomOutBut_Click);
            // 
            // cmMenu
            // 
            this.cmMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmToggleMenuItem,
            this.cmSetHighMenuItem,
            this.cmSetLowMenuItem,
            this.cmInsertDelayMenuItem,
            this.cmRemoveDelayMenuItem,
            this.toolStripSeparator1,
            this.cmClearMenuItem,
            this.cmRepeatMenuItem,
            this.cmRepeatClearMenuItem});
            this.cmMenu.Name = "cmMenu";
            this.cmMenu.Size = new System.Drawing.Size(174, 186);
            this.cmMenu.Opening += new System.ComponentModel.CancelEventHandler(this.cmMenu_Opening);
            this.cmMenu.MouseLeave += new System.EventHandler(this.cmMenu_MouseLeave);
            // 
            // cmToggleMenuItem
            // 
            this.cmToggleMenuItem.Name = "cmToggleMenuItem";
            this.cmToggleMenuItem.Size = new System.Drawing.Size(173, 22);
            this.cmToggleMenuItem.Text = "Toggle";
            this.cmToggleMenuItem.Click += new System.EventHandler(this.cmToggleMenuItem_Click);
            // 
            // cmSetHighMenuItem
            // 
            this.cmSetHighMenuItem.Name = "cmSetHighMenuItem";
            this.cmSetHighMenuItem.Size = new System.Drawing.Size(173, 22);
            this.cmSetHighMenuItem.Text = "Set High";
            this.cmSetHighMenuItem.Click += new System.EventHandler(this.cmSetHighMenuItem_Click);
            // 
            // cmSetLowMenuItem
            // 
            this.cmSetLowMenuItem.Name = "cmSetLowMenuItem";
            this.cmSetLowMenuItem.Size = new System.Drawing.Size(173, 22);
            this.cmSetLowMenuItem.Text = "Set Low";
            this.cmSetLowMenuItem.Click += new System.EventHandler(this.cmSetLowMenuItem_Click);
            // 
            // cmInsertDelayMenuItem
            // 
            this.cmInsertDelayMenuItem.Name = "cmInsertDelayMenuItem";
            this.cmInsertDelayMenuItem.Size = new System.Drawing.Size(173, 22);
            this.cmInsertDelayMenuItem.Text = "Insert Delay";
            this.cmInsertDelayMenuItem.Click += new System.EventHandler(this.cmInsertDelayMenuItem_Click);
            // 
            // cmRemoveDelayMenuItem
            // 
            this.cmRemoveDelayMenuItem.Name = "cmRemoveDelayMenuItem";
            this.cmRemoveDelayMenuItem.Size = new System.Drawing.Size(173, 22);
            this.cmRemoveDelayMenuItem.Text = "Remove Delay";
            this.cmRemoveDelayMenuItem.Click += new System.EventHandler(this.cmRemoveDelayMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(170, 6);
            // 
            // cmClearMenuItem
            // 
            this.cmClearMenuItem.Name = "cmClearMenuItem";
            this.cmClearMenuItem.Size = new System.Drawing.Size(173, 22);
            this.cmClearMenuItem.Text = "Clear";
            this.cmClearMenuItem.Click += new System.EventHandler(this.cmClearMenuItem_Click);
            // 
            // cmRepeatMenuItem
            // 
            this.cmRepeatMenuItem.Name = "cmRepeatMenuItem";
            this.cmRepeatMenuItem.Size = new System.Drawing.Size(173, 22);
            this.cmRepeatMenuItem.Text = "Repeat From Here";
            this.cmRepeatMenuItem.Click += new System.EventHandler(this.cmRepeatMenuItem_Click);
            // 
            // cmRepeatClearMenuItem
            // 
            this.cmRepeatClearMenuItem.Name = "cmRepeatClearMenuItem";
            this.cmRepeatClearMenuItem.Size = new System.Drawing.Size(173, 22);
            this.cmRepeatClearMenuItem.Text = "Clear Repeating";
            this.cmRepeatClearMenuItem.Click += new System.EventHandler(this.cmRepeatClearMenuItem_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageGraphicalSetup);
            this.tabControl1.Controls.Add(this.tabPageListSetup);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.ItemSize = new System.Drawing.Size(104, 18);
            this.tabControl1.Location = new System.Drawing.Point(0, 36);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(588, 391);
            this.tabControl1.TabIndex = 6;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageGraphicalSetup
            // 
            this.tabPageGraphicalSetup.Controls.Add(this.outputPanel_1);
            this.tabPageGraphicalSetup.Controls.Add(this.splitter1);
            this.tabPageGraphicalSetup.Controls.Add(this.outputButsPanel);
            this.tabPageGraphicalSetup.Location = new System.Drawing.Point(4, 22);
            this.tabPageGraphicalSetup.Name = "tabPageGraphicalSetup";
            this.tabPageGraphicalSetup.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGraphicalSetup.Size = new System.Drawing.Size(580, 365);
            this.tabPageGraphicalSetup.TabIndex = 0;
            this.tabPageGraphicalSetup.Text = "Graphical Definition";
            this.tabPageGraphicalSetup.UseVisualStyleBackColor = true;
            // 
            // outputPanel_1
            // 
            this.outputPanel_1.Controls.Add(this.panel1);
            this.outputPanel_1.Controls.Add(this.timeScrollBar);
            this.outputPanel_1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputPanel_1.Location = new System.Drawing.Point(171, 3);
            this.outputPanel_1.Name = "outputPanel_1";
            this.outputPanel_1.Size = new System.Drawing.Size(406, 359);
            this.outputPanel_1.TabIndex = 6;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(406, 341);
            this.panel1.TabIndex = 5;
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            // 
            // timeScrollBar
            // 
            this.timeScrollBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.timeScrollBar.Location = new System.Drawing.Point(0, 341);
            this.timeScrollBar.Name = "timeScrollBar";
            this.timeScrollBar.Size = new System.Drawing.Size(406, 18);
            this.timeScrollBar.TabIndex = 4;
            this.timeScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.timeScrollBar_Scroll);
            // 
            // splitter1
            // 
            this.splitter1.Cursor = System.Windows.Forms.Cursors.VSplit;
            this.splitter1.Location = new System.Drawing.Point(161, 3);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(10, 359);
            this.splitter1.TabIndex = 8;
            this.splitter1.TabStop = false;
            // 
            // outputButsPanel
            // 
            this.outputButsPanel.AllowDrop = true;
            this.outputButsPanel.Controls.Add(this.patternSetDispTimeLabel);
            this.outputButsPanel.Controls.Add(this.patternSetDispTimeBut);
            this.outputButsPanel.Controls.Add(this.patternSetDispTimeText);
            this.outputButsPanel.Controls.Add(this.patternSetDispTimeBaseGroup);
            this.outputButsPanel.Controls.Add(this.patternSetDispTimeZeroBut);
            this.outputButsPanel.Controls.Add(this.button4);
            this.outputButsPanel.Controls.Add(this.button3);
            this.outputButsPanel.Controls.Add(this.button2);
            this.outputButsPanel.Controls.Add(this.button1);
            this.outputButsPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.outputButsPanel.Location = new System.Drawing.Point(3, 3);
            this.outputButsPanel.Name = "outputButsPanel";
            this.outputButsPanel.Size = new System.Drawing.Size(158, 359);
            this.outputButsPanel.TabIndex = 7;
            // 
            // patternSetDispTimeLabel
            // 
            this.patternSetDispTimeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.patternSetDispTimeLabel.AutoSize = true;
            this.patternSetDispTimeLabel.Location = new System.Drawing.Point(3, 318);
            this.patternSetDispTimeLabel.Name = "patternSetDispTimeLabel";
            this.patternSetDispTimeLabel.Size = new System.Drawing.Size(69, 13);
            this.patternSetDispTimeLabel.TabIndex = 0;
            this.patternSetDispTimeLabel.Text = "Jump to time:";
            // 
            // patternSetDispTimeBut
            // 
            this.patternSetDispTimeBut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.patternSetDispTimeBut.Location = new System.Drawing.Point(93, 335);
            this.patternSetDispTimeBut.Name = "patternSetDispTimeBut";
            this.patternSetDispTimeBut.Size = new System.Drawing.Size(30, 24);
            this.patternSetDispTimeBut.TabIndex = 12;
            this.patternSetDispTimeBut.Text = "Go";
            this.patternSetDispTimeBut.UseVisualStyleBackColor = true;
            this.patternSetDispTimeBut.Click += new System.EventHandler(this.patternSetDispTimeBut_Click);
            // 
            // patternSetDispTimeText
            // 
            this.patternSetDispTimeText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.patternSetDispTimeText.Location = new System.Drawing.Point(0, 335);
            this.patternSetDispTimeText.Name = "patternSetDispTimeText";
            this.patternSetDispTimeText.Size = new System.Drawing.Size(90, 20);
            this.patternSetDispTimeText.TabIndex = 0;
            this.patternSetDispTimeText.Text = "0.0 ns";
            this.patternSetDispTimeText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.patternSetDispTimeText_KeyPress);
            // 
            // patternSetDispTimeBaseGroup
            // 
            this.patternSetDispTimeBaseGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.patternSetDispTimeBaseGroup.Controls.Add(this.rotSwTimeBase);
            this.patternSetDispTimeBaseGroup.Location = new System.Drawing.Point(0, 229);
            this.patternSetDispTimeBaseGroup.Name = "patternSetDispTimeBaseGroup";
            this.patternSetDispTimeBaseGroup.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.patternSetDispTimeBaseGroup.Size = new System.Drawing.Size(158, 86);
            this.patternSetDispTimeBaseGroup.TabIndex = 11;
            this.patternSetDispTimeBaseGroup.TabStop = false;
            this.patternSetDispTimeBaseGroup.Text = "Time Base";
            // 
            // rotSwTimeBase
            // 
            this.rotSwTimeBase.BackColor = System.Drawing.SystemColors.Control;
            this.rotSwTimeBase.BorderBot = false;
            this.rotSwTimeBase.BorderLeft = false;
            this.rotSwTimeBase.BorderRight = false;
            this.rotSwTimeBase.BorderTop = false;
            this.rotSwTimeBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rotSwTimeBase.Location = new System.Drawing.Point(2, 16);
            this.rotSwTimeBase.Name = "rotSwTimeBase";
            this.rotSwTimeBase.Size = new System.Drawing.Size(154, 67);
            this.rotSwTimeBase.TabIndex = 11;
            this.rotSwTimeBase.Changed += new SyncGraph.RotarySwitch.SwChangedEventHandler(this.rotSwTimeBase_Changed);
            // 
            // patternSetDispTimeZeroBut
            // 
            this.patternSetDispTimeZeroBut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.patternSetDispTimeZeroBut.Location = new System.Drawing.Point(134, 335);
            this.patternSetDispTimeZeroBut.Name = "patternSetDispTimeZeroBut";
            this.patternSetDispTimeZeroBut.Size = new System.Drawing.Size(24, 24);
            this.patternSetDispTimeZeroBut.TabIndex = 0;
            this.patternSetDispTimeZeroBut.Text = "<-";
            this.patternSetDispTimeZeroBut.UseVisualStyleBackColor = true;
            this.patternSetDispTimeZeroBut.Click += new System.EventHandler(this.patternSetDispTimeZeroBut_Click);
            // 
            // button4
            // 
            this.button4.Dock = System.Windows.Forms.DockStyle.Top;
            this.button4.Location = new System.Drawing.Point(0, 147);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(158, 49);
            this.button4.TabIndex = 4;
            this.button4.Text = "Input 4";
            this.button4.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.Dock = System.Windows.Forms.DockStyle.Top;
            this.button3.Location = new System.Drawing.Point(0, 98);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(158, 49);
            this.button3.TabIndex = 3;
            this.button3.Text = "My Input";
            this.button3.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Dock = System.Windows.Forms.DockStyle.Top;
            this.button2.Location = new System.Drawing.Point(0, 49);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(158, 49);
            this.button2.TabIndex = 2;
            this.button2.Text = "Input 2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Top;
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(158, 49);
            this.button1.TabIndex = 1;
            this.button1.Text = "Input 1\r\nasdf";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // tabPageListSetup
            // 
            this.tabPageListSetup.Controls.Add(this.outputGrid);
            this.tabPageListSetup.Location = new System.Drawing.Point(4, 22);
            this.tabPageListSetup.Name = "tabPageListSetup";
            this.tabPageListSetup.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageListSetup.Size = new System.Drawing.Size(580, 365);
            this.tabPageListSetup.TabIndex = 1;
            this.tabPageListSetup.Text = "Text Definition";
            this.tabPageListSetup.UseVisualStyleBackColor = true;
            // 
            // outputGrid
            // 
            this.outputGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.outputGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TickCol,
            this.TimeCol});
            this.outputGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputGrid.Location = new System.Drawing.Point(3, 3);
            this.outputGrid.Name = "outputGrid";
            this.outputGrid.Size = new System.Drawing.Size(574, 359);
            this.outputGrid.TabIndex = 0;
            this.outputGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.outputGrid_CellBeginEdit);
            this.outputGrid.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.outputGrid_SortCompare);
            this.outputGrid.Leave += new System.EventHandler(this.outputGrid_Leave);
            this.outputGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.outputGrid_CellEndEdit);
            this.outputGrid.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.outputGrid_CellMouseDoubleClick);
            this.outputGrid.Resize += new System.EventHandler(this.outputGrid_Resize);
            // 
            // TickCol
            // 
            this.TickCol.HeaderText = "Cycle No.";
            this.TickCol.Name = "TickCol";
            // 
            // TimeCol
            // 
            this.TimeCol.HeaderText = "Time (uS)";
            this.TimeCol.Name = "TimeCol";
            // 
            // legato_output_setup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "legato_output_setup";
            this.Size = new System.Drawing.Size(588, 427);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.cmMenu.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageGraphicalSetup.ResumeLayout(false);
            this.outputPanel_1.ResumeLayout(false);
            this.outputButsPanel.ResumeLayout(false);
            this.outputButsPanel.PerformLayout();
            this.patternSetDispTimeBaseGroup.ResumeLayout(false);
            this.tabPageListSetup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.outputGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton tsOutPanels;
        private System.Windows.Forms.ToolStripMenuItem tsOutPanel1;
        private System.Windows.Forms.ToolStripMenuItem tsOutPanel2;
        private System.Windows.Forms.ToolStripMenuItem tsOutPanel3;
        private System.Windows.Forms.ToolStripMenuItem tsOutPanel4;
        private System.Windows.Forms.ToolStripButton tsZoomInBut;
        private System.Windows.Forms.ToolStripButton tsZoomOutBut;
        private System.Windows.Forms.ContextMenuStrip cmMenu;
        private System.Windows.Forms.ToolStripMenuItem cmToggleMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmSetHighMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmSetLowMenuItem;
        private System.Windows.Forms.ToolStripButton tsFileSaveBut;
        private System.Windows.Forms.ToolStripButton tsFileOpenBut;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageGraphicalSetup;
        private System.Windows.Forms.Panel outputPanel_1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.HScrollBar timeScrollBar;
        private System.Windows.Forms.TabPage tabPageListSetup;
        private System.Windows.Forms.DataGridView outputGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn TickCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn TimeCol;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel outputButsPanel;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ToolStripMenuItem cmInsertDelayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmRemoveDelayMenuItem;
        private System.Windows.Forms.Button patternSetDispTimeZeroBut;
        private System.Windows.Forms.ToolStripMenuItem cmClearMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmRepeatMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem cmRepeatClearMenuItem;
        private System.Windows.Forms.GroupBox patternSetDispTimeBaseGroup;
        private SyncGraph.RotarySwitch rotSwTimeBase;
        private System.Windows.Forms.Button patternSetDispTimeBut;
        private System.Windows.Forms.TextBox patternSetDispTimeText;
        private System.Windows.Forms.Label patternSetDispTimeLabel;
    }
}
