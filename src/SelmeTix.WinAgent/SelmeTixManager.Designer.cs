namespace SelmeTix.WinAgent
{
    partial class SelmeTixManager
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            contextMenuTrayIcon = new ContextMenuStrip(components);
            aboutToolStripMenuItem = new ToolStripMenuItem();
            menuClient = new ToolStripMenuItem();
            menuClientStart = new ToolStripMenuItem();
            menuClientStop = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            menuClientOpen = new ToolStripMenuItem();
            menuAdmin = new ToolStripMenuItem();
            menuAdminStart = new ToolStripMenuItem();
            menuAdminStop = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            menuAdminOpen = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            menuDocumentation = new ToolStripMenuItem();
            menuCheckForUpdates = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            menuExit = new ToolStripMenuItem();
            statusStrip1 = new StatusStrip();
            tabPage2 = new TabPage();
            tabPage1 = new TabPage();
            lbAdminStatus = new Label();
            label4 = new Label();
            label5 = new Label();
            lbClientStatus = new Label();
            label2 = new Label();
            label1 = new Label();
            tabControl1 = new TabControl();
            timerCheckStatus = new System.Windows.Forms.Timer(components);
            contextMenuTrayIcon.SuspendLayout();
            tabPage1.SuspendLayout();
            tabControl1.SuspendLayout();
            SuspendLayout();
            // 
            // contextMenuTrayIcon
            // 
            contextMenuTrayIcon.Items.AddRange(new ToolStripItem[] { aboutToolStripMenuItem, menuClient, menuAdmin, toolStripMenuItem1, menuDocumentation, menuCheckForUpdates, toolStripSeparator3, menuExit });
            contextMenuTrayIcon.Name = "contextMenuStrip1";
            contextMenuTrayIcon.Size = new Size(205, 170);
            contextMenuTrayIcon.Text = "SelmeTix";
            // 
            // aboutToolStripMenuItem
            // 
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            aboutToolStripMenuItem.Size = new Size(204, 22);
            aboutToolStripMenuItem.Text = "О программе";
            aboutToolStripMenuItem.Visible = false;
            // 
            // menuClient
            // 
            menuClient.DropDownItems.AddRange(new ToolStripItem[] { menuClientStart, menuClientStop, toolStripSeparator1, menuClientOpen });
            menuClient.ImageScaling = ToolStripItemImageScaling.None;
            menuClient.Name = "menuClient";
            menuClient.Size = new Size(204, 22);
            menuClient.Text = "Клиент";
            // 
            // menuClientStart
            // 
            menuClientStart.Image = Properties.Resources.play;
            menuClientStart.Name = "menuClientStart";
            menuClientStart.Size = new Size(180, 22);
            menuClientStart.Text = "Старт";
            menuClientStart.Click += menuClientStart_Click;
            // 
            // menuClientStop
            // 
            menuClientStop.Image = Properties.Resources.handle_square;
            menuClientStop.Name = "menuClientStop";
            menuClientStop.Size = new Size(180, 22);
            menuClientStop.Text = "Стоп";
            menuClientStop.Click += menuClientStop_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(177, 6);
            // 
            // menuClientOpen
            // 
            menuClientOpen.Image = Properties.Resources.browser;
            menuClientOpen.Name = "menuClientOpen";
            menuClientOpen.Size = new Size(180, 22);
            menuClientOpen.Text = "Открыть";
            menuClientOpen.Click += menuClientOpen_Click;
            // 
            // menuAdmin
            // 
            menuAdmin.DropDownItems.AddRange(new ToolStripItem[] { menuAdminStart, menuAdminStop, toolStripSeparator2, menuAdminOpen });
            menuAdmin.ImageScaling = ToolStripItemImageScaling.None;
            menuAdmin.Name = "menuAdmin";
            menuAdmin.Size = new Size(204, 22);
            menuAdmin.Text = "Администратор";
            // 
            // menuAdminStart
            // 
            menuAdminStart.Image = Properties.Resources.play;
            menuAdminStart.Name = "menuAdminStart";
            menuAdminStart.Size = new Size(180, 22);
            menuAdminStart.Text = "Старт";
            menuAdminStart.Click += menuAdminStart_Click;
            // 
            // menuAdminStop
            // 
            menuAdminStop.Image = Properties.Resources.handle_square;
            menuAdminStop.Name = "menuAdminStop";
            menuAdminStop.Size = new Size(180, 22);
            menuAdminStop.Text = "Стоп";
            menuAdminStop.Click += menuAdminStop_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(177, 6);
            // 
            // menuAdminOpen
            // 
            menuAdminOpen.Image = Properties.Resources.browser;
            menuAdminOpen.Name = "menuAdminOpen";
            menuAdminOpen.Size = new Size(180, 22);
            menuAdminOpen.Text = "Открыть";
            menuAdminOpen.Click += menuAdminOpen_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new Size(201, 6);
            // 
            // menuDocumentation
            // 
            menuDocumentation.Image = Properties.Resources.book_open;
            menuDocumentation.Name = "menuDocumentation";
            menuDocumentation.Size = new Size(204, 22);
            menuDocumentation.Text = "Документация";
            menuDocumentation.Visible = false;
            menuDocumentation.Click += menuDocumentation_Click;
            // 
            // menuCheckForUpdates
            // 
            menuCheckForUpdates.Image = Properties.Resources.link_cloud_sucess;
            menuCheckForUpdates.Name = "menuCheckForUpdates";
            menuCheckForUpdates.Size = new Size(204, 22);
            menuCheckForUpdates.Text = "Проверить обновления";
            menuCheckForUpdates.Click += menuCheckForUpdates_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(201, 6);
            // 
            // menuExit
            // 
            menuExit.Name = "menuExit";
            menuExit.Size = new Size(204, 22);
            menuExit.Text = "Выйти";
            menuExit.Click += menuExit_Click;
            // 
            // statusStrip1
            // 
            statusStrip1.Location = new Point(0, 274);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(376, 22);
            statusStrip1.TabIndex = 1;
            statusStrip1.Text = "statusStrip1";
            // 
            // tabPage2
            // 
            tabPage2.Location = new Point(4, 24);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding(3);
            tabPage2.Size = new Size(368, 246);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(lbAdminStatus);
            tabPage1.Controls.Add(label4);
            tabPage1.Controls.Add(label5);
            tabPage1.Controls.Add(lbClientStatus);
            tabPage1.Controls.Add(label2);
            tabPage1.Controls.Add(label1);
            tabPage1.Location = new Point(4, 24);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Size = new Size(368, 246);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "General";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // lbAdminStatus
            // 
            lbAdminStatus.AutoSize = true;
            lbAdminStatus.Location = new Point(76, 91);
            lbAdminStatus.Name = "lbAdminStatus";
            lbAdminStatus.Size = new Size(36, 15);
            lbAdminStatus.TabIndex = 5;
            lbAdminStatus.Text = "None";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(22, 91);
            label4.Name = "label4";
            label4.Size = new Size(39, 15);
            label4.TabIndex = 4;
            label4.Text = "Status";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            label5.Location = new Point(8, 67);
            label5.Name = "label5";
            label5.Size = new Size(43, 15);
            label5.TabIndex = 3;
            label5.Text = "Admin";
            // 
            // lbClientStatus
            // 
            lbClientStatus.AutoSize = true;
            lbClientStatus.Location = new Point(76, 27);
            lbClientStatus.Name = "lbClientStatus";
            lbClientStatus.Size = new Size(36, 15);
            lbClientStatus.TabIndex = 2;
            lbClientStatus.Text = "None";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(22, 27);
            label2.Name = "label2";
            label2.Size = new Size(39, 15);
            label2.TabIndex = 1;
            label2.Text = "Status";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            label1.Location = new Point(8, 3);
            label1.Name = "label1";
            label1.Size = new Size(39, 15);
            label1.TabIndex = 0;
            label1.Text = "Client";
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Location = new Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(376, 274);
            tabControl1.TabIndex = 2;
            // 
            // timerCheckStatus
            // 
            timerCheckStatus.Enabled = true;
            timerCheckStatus.Interval = 1000;
            timerCheckStatus.Tick += timerCheckStatus_Tick;
            // 
            // SelmeTixManager
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(376, 296);
            Controls.Add(tabControl1);
            Controls.Add(statusStrip1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "SelmeTixManager";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "SelmeTix Manager";
            FormClosing += SelmeTixManager_FormClosing;
            contextMenuTrayIcon.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            tabControl1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private ContextMenuStrip contextMenuTrayIcon;
        private StatusStrip statusStrip1;
        private TabPage tabPage2;
        private TabPage tabPage1;
        private TabControl tabControl1;
        private Label label2;
        private Label label1;
        private Label lbAdminStatus;
        private Label label4;
        private Label label5;
        private Label lbClientStatus;
        private System.Windows.Forms.Timer timerCheckStatus;
        private ToolStripMenuItem menuClient;
        private ToolStripMenuItem menuAdmin;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem menuClientStart;
        private ToolStripMenuItem menuClientStop;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuClientOpen;
        private ToolStripMenuItem menuAdminStart;
        private ToolStripMenuItem menuAdminStop;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuAdminOpen;
        private ToolStripMenuItem menuExit;
        private ToolStripMenuItem menuCheckForUpdates;
        private ToolStripMenuItem menuDocumentation;
        private ToolStripSeparator toolStripSeparator3;
    }
}
