namespace AppControl
{
    partial class MySineNoise
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.myPanel3 = new AppControl.MyPanel();
            this.kob_Gain = new AppControl.MyKnobButton();
            this.txt_Gain = new AppControl.MyUpDownText();
            this.lbl_Gain = new AppControl.MyLable();
            this.pnl = new AppControl.MyPanel();
            this.btn_On = new AppControl.MyBaseButton();
            this.myPanel2 = new AppControl.MyPanel();
            this.txt_Freq = new AppControl.MyUpDownText();
            this.kob_Freq = new AppControl.MyKnobButton();
            this.lbl_Freq = new AppControl.MyLable();
            this.myPanel1 = new AppControl.MyPanel();
            this.lbl_txt = new AppControl.MyLable();
            this.myPanel3.SuspendLayout();
            this.pnl.SuspendLayout();
            this.myPanel2.SuspendLayout();
            this.myPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // myPanel3
            // 
            this.myPanel3.Border3DStyle = AppControl.MyPanel.BorderMode.SunkenRaised;
            this.myPanel3.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.myPanel3.Controls.Add(this.kob_Gain);
            this.myPanel3.Controls.Add(this.txt_Gain);
            this.myPanel3.Controls.Add(this.lbl_Gain);
            this.myPanel3.Location = new System.Drawing.Point(187, 24);
            this.myPanel3.MouseWheelScroll = true;
            this.myPanel3.Name = "myPanel3";
            this.myPanel3.Padding = new System.Windows.Forms.Padding(2);
            this.myPanel3.Size = new System.Drawing.Size(140, 65);
            this.myPanel3.TabIndex = 12;
            // 
            // kob_Gain
            // 
            this.kob_Gain.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(193)))), ((int)(((byte)(227)))), ((int)(((byte)(247)))));
            this.kob_Gain.Location = new System.Drawing.Point(3, 3);
            this.kob_Gain.MaxValue = 6F;
            this.kob_Gain.MinValue = -40F;
            this.kob_Gain.Name = "kob_Gain";
            this.kob_Gain.Places = 1;
            this.kob_Gain.ShowTick = true;
            this.kob_Gain.Size = new System.Drawing.Size(60, 60);
            this.kob_Gain.TabIndex = 17;
            this.kob_Gain.Text = "kobButton1";
            this.kob_Gain.TickFrequency = 6;
            this.kob_Gain.TickStep = 2;
            this.kob_Gain.Trackcolor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(193)))), ((int)(((byte)(227)))), ((int)(((byte)(247)))));
            this.kob_Gain.TrackWidth = 5;
            this.kob_Gain.Value = 0F;
            this.kob_Gain.ValueChanged += new System.EventHandler(this.kob_Gain_ValueChanged);
            this.kob_Gain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.kob_MouseUp);
            // 
            // txt_Gain
            // 
            this.txt_Gain.BackColor = System.Drawing.Color.Transparent;
            this.txt_Gain.Increment = 0.1F;
            this.txt_Gain.Location = new System.Drawing.Point(65, 30);
            this.txt_Gain.MaxValue = 0F;
            this.txt_Gain.MinValue = -60F;
            this.txt_Gain.Name = "txt_Gain";
            this.txt_Gain.Places = 1;
            this.txt_Gain.ReadOnly = false;
            this.txt_Gain.ShowDownButton = false;
            this.txt_Gain.Size = new System.Drawing.Size(72, 24);
            this.txt_Gain.TabIndex = 11;
            this.txt_Gain.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Gain.Unit = "dB";
            this.txt_Gain.Value = 0F;
            this.txt_Gain.ValueChanged += new System.EventHandler(this.txt_Gain_ValueChanged);
            this.txt_Gain.UpDownClick += new System.EventHandler(this.txt_Gain_Click);
            // 
            // lbl_Gain
            // 
            this.lbl_Gain.AutoSize = true;
            this.lbl_Gain.Location = new System.Drawing.Point(65, 13);
            this.lbl_Gain.Name = "lbl_Gain";
            this.lbl_Gain.Size = new System.Drawing.Size(71, 12);
            this.lbl_Gain.TabIndex = 14;
            this.lbl_Gain.Text = "Gain Value:";
            this.lbl_Gain.TextStyle = AppControl.TextStyle.None;
            // 
            // pnl
            // 
            this.pnl.Border3DStyle = AppControl.MyPanel.BorderMode.SunkenRaised;
            this.pnl.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.pnl.Controls.Add(this.btn_On);
            this.pnl.Location = new System.Drawing.Point(3, 24);
            this.pnl.MouseWheelScroll = true;
            this.pnl.Name = "pnl";
            this.pnl.Padding = new System.Windows.Forms.Padding(2);
            this.pnl.Size = new System.Drawing.Size(44, 65);
            this.pnl.TabIndex = 9;
            // 
            // btn_On
            // 
            this.btn_On.Location = new System.Drawing.Point(4, 3);
            this.btn_On.Name = "btn_On";
            this.btn_On.Radius = 1;
            this.btn_On.RoundStyle = AppControl.RoundStyle.None;
            this.btn_On.ShowNice = true;
            this.btn_On.Size = new System.Drawing.Size(36, 58);
            this.btn_On.TabIndex = 9;
            this.btn_On.Text = "ON";
            this.btn_On.UseVisualStyleBackColor = true;
            this.btn_On.Click += new System.EventHandler(this.btn_On_Click);
            // 
            // myPanel2
            // 
            this.myPanel2.Border3DStyle = AppControl.MyPanel.BorderMode.SunkenRaised;
            this.myPanel2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.myPanel2.Controls.Add(this.txt_Freq);
            this.myPanel2.Controls.Add(this.kob_Freq);
            this.myPanel2.Controls.Add(this.lbl_Freq);
            this.myPanel2.Location = new System.Drawing.Point(47, 24);
            this.myPanel2.MouseWheelScroll = true;
            this.myPanel2.Name = "myPanel2";
            this.myPanel2.Padding = new System.Windows.Forms.Padding(2);
            this.myPanel2.Size = new System.Drawing.Size(140, 65);
            this.myPanel2.TabIndex = 10;
            // 
            // txt_Freq
            // 
            this.txt_Freq.BackColor = System.Drawing.Color.Transparent;
            this.txt_Freq.Increment = 0.1F;
            this.txt_Freq.Location = new System.Drawing.Point(64, 30);
            this.txt_Freq.MaxValue = 0F;
            this.txt_Freq.MinValue = -60F;
            this.txt_Freq.Name = "txt_Freq";
            this.txt_Freq.Places = 2;
            this.txt_Freq.ReadOnly = false;
            this.txt_Freq.ShowDownButton = false;
            this.txt_Freq.Size = new System.Drawing.Size(72, 24);
            this.txt_Freq.TabIndex = 8;
            this.txt_Freq.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Freq.Unit = "Hz";
            this.txt_Freq.Value = 0F;
            this.txt_Freq.ValueChanged += new System.EventHandler(this.txt_Freq_ValueChanged);
            this.txt_Freq.UpDownClick += new System.EventHandler(this.txt_Freq_Click);
            // 
            // kob_Freq
            // 
            this.kob_Freq.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(193)))), ((int)(((byte)(227)))), ((int)(((byte)(247)))));
            this.kob_Freq.Location = new System.Drawing.Point(2, 4);
            this.kob_Freq.MaxValue = 6F;
            this.kob_Freq.MinValue = -40F;
            this.kob_Freq.Name = "kob_Freq";
            this.kob_Freq.Places = 0;
            this.kob_Freq.ShowTick = true;
            this.kob_Freq.Size = new System.Drawing.Size(60, 60);
            this.kob_Freq.TabIndex = 16;
            this.kob_Freq.Text = "kobButton1";
            this.kob_Freq.TickFrequency = 6;
            this.kob_Freq.TickStep = 2;
            this.kob_Freq.Trackcolor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(193)))), ((int)(((byte)(227)))), ((int)(((byte)(247)))));
            this.kob_Freq.TrackWidth = 5;
            this.kob_Freq.Value = 0F;
            this.kob_Freq.ValueChanged += new System.EventHandler(this.kob_Freq_ValueChanged);
            this.kob_Freq.MouseUp += new System.Windows.Forms.MouseEventHandler(this.kob_MouseUp);
            // 
            // lbl_Freq
            // 
            this.lbl_Freq.AutoSize = true;
            this.lbl_Freq.Location = new System.Drawing.Point(63, 13);
            this.lbl_Freq.Name = "lbl_Freq";
            this.lbl_Freq.Size = new System.Drawing.Size(71, 12);
            this.lbl_Freq.TabIndex = 13;
            this.lbl_Freq.Text = "Freq Value:";
            this.lbl_Freq.TextStyle = AppControl.TextStyle.None;
            // 
            // myPanel1
            // 
            this.myPanel1.BackColor = System.Drawing.Color.Transparent;
            this.myPanel1.Border3DStyle = AppControl.MyPanel.BorderMode.SunkenRaised;
            this.myPanel1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.myPanel1.Controls.Add(this.lbl_txt);
            this.myPanel1.Location = new System.Drawing.Point(3, 0);
            this.myPanel1.MouseWheelScroll = true;
            this.myPanel1.Name = "myPanel1";
            this.myPanel1.Padding = new System.Windows.Forms.Padding(2);
            this.myPanel1.Size = new System.Drawing.Size(324, 24);
            this.myPanel1.TabIndex = 3;
            // 
            // lbl_txt
            // 
            this.lbl_txt.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(125)))), ((int)(((byte)(133)))));
            this.lbl_txt.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_txt.ForeColor = System.Drawing.Color.White;
            this.lbl_txt.Location = new System.Drawing.Point(3, 3);
            this.lbl_txt.Name = "lbl_txt";
            this.lbl_txt.Size = new System.Drawing.Size(318, 18);
            this.lbl_txt.TabIndex = 15;
            this.lbl_txt.Text = "PINK NOISE";
            this.lbl_txt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_txt.TextStyle = AppControl.TextStyle.None;
            // 
            // MySineNoise
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.myPanel3);
            this.Controls.Add(this.pnl);
            this.Controls.Add(this.myPanel2);
            this.Controls.Add(this.myPanel1);
            this.Name = "MySineNoise";
            this.Size = new System.Drawing.Size(329, 91);
            this.myPanel3.ResumeLayout(false);
            this.myPanel3.PerformLayout();
            this.pnl.ResumeLayout(false);
            this.myPanel2.ResumeLayout(false);
            this.myPanel2.PerformLayout();
            this.myPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private MyUpDownText txt_Gain;
        private MyUpDownText txt_Freq;
        private MyLable lbl_Freq;
        private MyLable lbl_Gain;
        private MyPanel myPanel3;
        private MyPanel pnl;
        private MyBaseButton btn_On;
        private MyPanel myPanel2;
        private MyPanel myPanel1;
        private MyLable lbl_txt;
        private MyKnobButton kob_Freq;
        private MyKnobButton kob_Gain;


    }
}
