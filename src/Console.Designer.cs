using System;

namespace FileCam_Console
{
	partial class Console
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Console));
            this.label1 = new System.Windows.Forms.Label();
            this.comboWebcams = new System.Windows.Forms.ComboBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panelControl = new System.Windows.Forms.Panel();
            this.pbScrubber = new System.Windows.Forms.PictureBox();
            this.lblScrubber = new System.Windows.Forms.Label();
            this.lblPlayTime = new System.Windows.Forms.Label();
            this.btnPause = new System.Windows.Forms.Button();
            this.btnPlay = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnChooseFile = new System.Windows.Forms.Button();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblFileUnsupported = new System.Windows.Forms.Label();
            this.lblPlayIndicator = new System.Windows.Forms.Label();
            this.lblPauseIndicator = new System.Windows.Forms.Label();
            this.comboMicrophone = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panelDevices = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblConnectionStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.ConnectionSequenceTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbScrubber)).BeginInit();
            this.panelDevices.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Choose a Webcam:";
            // 
            // comboWebcams
            // 
            this.comboWebcams.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboWebcams.FormattingEnabled = true;
            this.comboWebcams.Location = new System.Drawing.Point(11, 19);
            this.comboWebcams.Name = "comboWebcams";
            this.comboWebcams.Size = new System.Drawing.Size(290, 21);
            this.comboWebcams.TabIndex = 1;
            this.comboWebcams.SelectedIndexChanged += new System.EventHandler(this.comboDevices_SelectedIndexChanged);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(203, 43);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 2;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FileCam_Console.Properties.Resources.Dalmevel_Logo1;
            this.pictureBox1.InitialImage = global::FileCam_Console.Properties.Resources.Dalmevel_Logo1;
            this.pictureBox1.Location = new System.Drawing.Point(325, 30);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(171, 60);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // panelControl
            // 
            this.panelControl.Controls.Add(this.pbScrubber);
            this.panelControl.Controls.Add(this.lblScrubber);
            this.panelControl.Controls.Add(this.lblPlayTime);
            this.panelControl.Controls.Add(this.btnPause);
            this.panelControl.Controls.Add(this.btnPlay);
            this.panelControl.Controls.Add(this.btnStop);
            this.panelControl.Controls.Add(this.btnChooseFile);
            this.panelControl.Controls.Add(this.txtFile);
            this.panelControl.Controls.Add(this.label3);
            this.panelControl.Controls.Add(this.lblFileUnsupported);
            this.panelControl.Controls.Add(this.lblPlayIndicator);
            this.panelControl.Controls.Add(this.lblPauseIndicator);
            this.panelControl.Location = new System.Drawing.Point(5, 115);
            this.panelControl.Name = "panelControl";
            this.panelControl.Size = new System.Drawing.Size(497, 99);
            this.panelControl.TabIndex = 6;
            // 
            // pbScrubber
            // 
            this.pbScrubber.Image = global::FileCam_Console.Properties.Resources.Scrubber;
            this.pbScrubber.Location = new System.Drawing.Point(8, 67);
            this.pbScrubber.Name = "pbScrubber";
            this.pbScrubber.Size = new System.Drawing.Size(12, 24);
            this.pbScrubber.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbScrubber.TabIndex = 15;
            this.pbScrubber.TabStop = false;
            this.pbScrubber.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbScrubber_MouseMove);
            this.pbScrubber.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbScrubber_MouseDown);
            this.pbScrubber.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbScrubber_MouseUp);
            // 
            // lblScrubber
            // 
            this.lblScrubber.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblScrubber.Location = new System.Drawing.Point(11, 77);
            this.lblScrubber.Name = "lblScrubber";
            this.lblScrubber.Size = new System.Drawing.Size(476, 5);
            this.lblScrubber.TabIndex = 14;
            // 
            // lblPlayTime
            // 
            this.lblPlayTime.AutoSize = true;
            this.lblPlayTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPlayTime.Location = new System.Drawing.Point(8, 51);
            this.lblPlayTime.Name = "lblPlayTime";
            this.lblPlayTime.Size = new System.Drawing.Size(77, 16);
            this.lblPlayTime.TabIndex = 11;
            this.lblPlayTime.Text = "0:00 / 0:00";
            // 
            // btnPause
            // 
            this.btnPause.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnPause.Image = global::FileCam_Console.Properties.Resources.BtnPause;
            this.btnPause.Location = new System.Drawing.Point(442, 11);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new System.Drawing.Size(48, 48);
            this.btnPause.TabIndex = 6;
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnPlay.Image = global::FileCam_Console.Properties.Resources.BtnPlay;
            this.btnPlay.Location = new System.Drawing.Point(388, 11);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(48, 48);
            this.btnPlay.TabIndex = 5;
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // btnStop
            // 
            this.btnStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnStop.Image = global::FileCam_Console.Properties.Resources.BtnStop;
            this.btnStop.Location = new System.Drawing.Point(322, 11);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(48, 48);
            this.btnStop.TabIndex = 4;
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnChooseFile
            // 
            this.btnChooseFile.Location = new System.Drawing.Point(294, 26);
            this.btnChooseFile.Name = "btnChooseFile";
            this.btnChooseFile.Size = new System.Drawing.Size(24, 20);
            this.btnChooseFile.TabIndex = 3;
            this.btnChooseFile.Text = "...";
            this.btnChooseFile.UseVisualStyleBackColor = true;
            this.btnChooseFile.Click += new System.EventHandler(this.btnChooseFile_Click);
            // 
            // txtFile
            // 
            this.txtFile.AllowDrop = true;
            this.txtFile.BackColor = System.Drawing.SystemColors.Window;
            this.txtFile.Location = new System.Drawing.Point(7, 26);
            this.txtFile.Name = "txtFile";
            this.txtFile.ReadOnly = true;
            this.txtFile.Size = new System.Drawing.Size(281, 20);
            this.txtFile.TabIndex = 2;
            this.txtFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtFile_DragDrop);
            this.txtFile.DragOver += new System.Windows.Forms.DragEventHandler(this.txtFile_DragOver);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Choose a File:";
            // 
            // lblFileUnsupported
            // 
            this.lblFileUnsupported.BackColor = System.Drawing.Color.Red;
            this.lblFileUnsupported.Location = new System.Drawing.Point(4, 23);
            this.lblFileUnsupported.Name = "lblFileUnsupported";
            this.lblFileUnsupported.Size = new System.Drawing.Size(287, 26);
            this.lblFileUnsupported.TabIndex = 12;
            // 
            // lblPlayIndicator
            // 
            this.lblPlayIndicator.BackColor = System.Drawing.Color.Yellow;
            this.lblPlayIndicator.Location = new System.Drawing.Point(382, 6);
            this.lblPlayIndicator.Name = "lblPlayIndicator";
            this.lblPlayIndicator.Size = new System.Drawing.Size(59, 59);
            this.lblPlayIndicator.TabIndex = 10;
            // 
            // lblPauseIndicator
            // 
            this.lblPauseIndicator.BackColor = System.Drawing.Color.Yellow;
            this.lblPauseIndicator.Location = new System.Drawing.Point(436, 6);
            this.lblPauseIndicator.Name = "lblPauseIndicator";
            this.lblPauseIndicator.Size = new System.Drawing.Size(59, 59);
            this.lblPauseIndicator.TabIndex = 13;
            // 
            // comboMicrophone
            // 
            this.comboMicrophone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboMicrophone.FormattingEnabled = true;
            this.comboMicrophone.Location = new System.Drawing.Point(11, 69);
            this.comboMicrophone.Name = "comboMicrophone";
            this.comboMicrophone.Size = new System.Drawing.Size(290, 21);
            this.comboMicrophone.TabIndex = 9;
            this.comboMicrophone.SelectedIndexChanged += new System.EventHandler(this.comboDevices_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 53);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(114, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Choose a Microphone:";
            // 
            // panelDevices
            // 
            this.panelDevices.Controls.Add(this.comboWebcams);
            this.panelDevices.Controls.Add(this.label1);
            this.panelDevices.Controls.Add(this.comboMicrophone);
            this.panelDevices.Controls.Add(this.btnRefresh);
            this.panelDevices.Controls.Add(this.label4);
            this.panelDevices.Location = new System.Drawing.Point(5, 9);
            this.panelDevices.Name = "panelDevices";
            this.panelDevices.Size = new System.Drawing.Size(304, 93);
            this.panelDevices.TabIndex = 11;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblConnectionStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 224);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(514, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 15;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblConnectionStatus
            // 
            this.lblConnectionStatus.Name = "lblConnectionStatus";
            this.lblConnectionStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(5, 109);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(501, 2);
            this.label2.TabIndex = 16;
            // 
            // ConnectionSequenceTimer
            // 
            this.ConnectionSequenceTimer.Interval = 3000;
            this.ConnectionSequenceTimer.Tick += new System.EventHandler(this.ConnectionSequenceTimer_Tick);
            // 
            // Console
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(514, 246);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.panelDevices);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panelControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Console";
            this.Text = "DalmevelDesktop Media Player Console";
            this.Load += new System.EventHandler(this.Console_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Console_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelControl.ResumeLayout(false);
            this.panelControl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbScrubber)).EndInit();
            this.panelDevices.ResumeLayout(false);
            this.panelDevices.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboWebcams;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panelControl;
        private System.Windows.Forms.Button btnChooseFile;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnPause;
        private System.Windows.Forms.Button btnPlay;
        private System.Windows.Forms.ComboBox comboMicrophone;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panelDevices;
        private System.Windows.Forms.Label lblPlayIndicator;
        private System.Windows.Forms.Label lblPlayTime;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblConnectionStatus;
        private System.Windows.Forms.Label lblFileUnsupported;
        private System.Windows.Forms.Label lblPauseIndicator;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblScrubber;
        private System.Windows.Forms.PictureBox pbScrubber;
        private System.Windows.Forms.Timer ConnectionSequenceTimer;
    }
}
