using AppWin32;

namespace AppControl
{
    partial class MyHighLowTextBar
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
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyHighLowTextBar));
            TrackBarColorTable trackBarColorTable1 = new TrackBarColorTable();
            this.pnl_Control = new MyPanel();
            this.btn_Bypass = new MyBaseButton();
            this.cob_Slope = new MyComboBox();
            this.upDowTxt = new MyUpDownText();
            this.tBar = new MyTrackBar();
            this.pnl_Control.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tBar)).BeginInit();
            this.SuspendLayout();
            // 
            // pnl_Control
            // 
            this.pnl_Control.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnl_Control.Border3DStyle = MyPanel.BorderMode.None;
            this.pnl_Control.BorderColor = System.Drawing.Color.FromArgb(180, 180, 180);
            this.pnl_Control.Controls.Add(this.btn_Bypass);
            this.pnl_Control.Controls.Add(this.cob_Slope);
            this.pnl_Control.Controls.Add(this.upDowTxt);
            this.pnl_Control.Controls.Add(this.tBar);
            this.pnl_Control.Location = new System.Drawing.Point(0, 37);
            this.pnl_Control.MouseWheelScroll = true;
            this.pnl_Control.Name = "pnl_Control";
            this.pnl_Control.Padding = new System.Windows.Forms.Padding(0);
            this.pnl_Control.Size = new System.Drawing.Size(257, 68);
            this.pnl_Control.TabIndex = 12;
            this.pnl_Control.Click += new System.EventHandler(this.pnl_Control_Click);
            // 
            // btn_Bypass
            // 
            this.btn_Bypass.Location = new System.Drawing.Point(186, 4);
            this.btn_Bypass.Name = "btn_Bypass";
            this.btn_Bypass.Radius = 1;
            this.btn_Bypass.ShowNice = true;
            this.btn_Bypass.Size = new System.Drawing.Size(59, 22);
            this.btn_Bypass.TabIndex = 9;
            this.btn_Bypass.Text = "BYPASS";
            this.btn_Bypass.UseVisualStyleBackColor = true;
            this.btn_Bypass.Click += new System.EventHandler(this.btn_Bypass_Click_1);
            // 
            // cob_Slope
            // 
            this.cob_Slope.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.cob_Slope.BorderImage = ((System.Drawing.Image)(resources.GetObject("cob_Slope.BorderImage")));
            this.cob_Slope.DownButtonHoverIcon = ((System.Drawing.Image)(resources.GetObject("cob_Slope.DownButtonHoverIcon")));
            this.cob_Slope.DownButtonIcon = ((System.Drawing.Image)(resources.GetObject("cob_Slope.DownButtonIcon")));
            this.cob_Slope.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cob_Slope.InputTypeSet = MyBaseTextBox.Inputtype.Varchar;
            this.cob_Slope.ItemHeight = 18;
            this.cob_Slope.Items = new string[] {
        "Butter 12dB",
        "Bessel 12dB",
        "Linkwitz 12dB",
        "Butter 24dB",
        "Bessel 24dB",
        "Linkwitz 24dB"};
            this.cob_Slope.ItemWidth = 118;
            this.cob_Slope.Lines = new string[0];
            this.cob_Slope.Location = new System.Drawing.Point(90, 3);
            this.cob_Slope.MaxLength = 32767;
            this.cob_Slope.MinimumSize = new System.Drawing.Size(20, 24);
            this.cob_Slope.Name = "cob_Slope";
            this.cob_Slope.ReadOnly = true;
            this.cob_Slope.SelectedIndex = -1;
            this.cob_Slope.Size = new System.Drawing.Size(81, 24);
            this.cob_Slope.TabIndex = 11;
            this.cob_Slope.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cob_Slope.WaterColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.cob_Slope.WaterText = "";
            this.cob_Slope.Click += new System.EventHandler(this.btn_Bypass_Click_1);
            // 
            // upDowTxt
            // 
            this.upDowTxt.BackColor = System.Drawing.SystemColors.Window;
            this.upDowTxt.BorderImage = ((System.Drawing.Image)(resources.GetObject("upDowTxt.BorderImage")));
            this.upDowTxt.DisableBorderImage = ((System.Drawing.Image)(resources.GetObject("upDowTxt.DisableBorderImage")));
            this.upDowTxt.EnableBorderImage = ((System.Drawing.Image)(resources.GetObject("upDowTxt.EnableBorderImage")));
            this.upDowTxt.Increment = 0.1F;
            this.upDowTxt.Location = new System.Drawing.Point(12, 3);
            this.upDowTxt.MaxValue = 0F;
            this.upDowTxt.MinValue = -60F;
            this.upDowTxt.Name = "upDowTxt";
            this.upDowTxt.Places = 1;
            this.upDowTxt.ReadOnly = false;
            this.upDowTxt.ShowDownButton = false;
            this.upDowTxt.Size = new System.Drawing.Size(76, 24);
            this.upDowTxt.TabIndex = 7;
            this.upDowTxt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.upDowTxt.TextDisableBackColor = System.Drawing.Color.Transparent;
            this.upDowTxt.Unit = "Hz";
            this.upDowTxt.Value = 0F;
            this.upDowTxt.Click += new System.EventHandler(this.btn_Bypass_Click_1);
            // 
            // tBar
            // 
            this.tBar.BackColor = System.Drawing.Color.Transparent;
            this.tBar.buttonEllipse = true;
            this.tBar.ButtonImage = false;
            this.tBar.ColorTable = trackBarColorTable1;
            this.tBar.Location = new System.Drawing.Point(7, 17);
            this.tBar.Name = "tBar";
            this.tBar.Size = new System.Drawing.Size(244, 45);
            this.tBar.TabIndex = 10;
            this.tBar.ThumbHoverColor = System.Drawing.Color.Gold;
            this.tBar.ThumbNormalColor = System.Drawing.Color.SkyBlue;
            this.tBar.ThumbOpacity = 200;
            this.tBar.ThumbPressedColor = System.Drawing.Color.Cyan;
            this.tBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.tBar.TrackBarBackColor = System.Drawing.Color.FromArgb(63, 63, 63);
            this.tBar.TrackBarColor = System.Drawing.Color.SkyBlue;
            // 
            // MyHighLowTextBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.Controls.Add(this.pnl_Control);
            this.Name = "MyHighLowTextBar";
            this.Size = new System.Drawing.Size(260, 106);
            this.pnl_Control.ResumeLayout(false);
            this.pnl_Control.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tBar)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private MyUpDownText upDowTxt;
        private MyBaseButton btn_Bypass;
        private MyTrackBar tBar;
        private MyComboBox cob_Slope;
        private MyPanel pnl_Control;
    }
}
