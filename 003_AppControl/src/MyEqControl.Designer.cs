namespace AppControl
{
    partial class MyEqControl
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

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.cob_SlvQ = new MyComboBox();
            this.btn_Bypass = new MyBaseButton();
            this.txt_Gain = new MyUpDownText();
            this.txt_Q = new MyUpDownText();
            this.cob_Type = new MyComboBox();
            this.txt_Freq = new MyUpDownText();
            this.SuspendLayout();
            // 
            // cob_SlvQ
            // 
            this.cob_SlvQ.BackColor = System.Drawing.Color.Transparent;
            this.cob_SlvQ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cob_SlvQ.InputTypeSet = MyBaseTextBox.Inputtype.Varchar;
            this.cob_SlvQ.ItemHeight = 21;
            this.cob_SlvQ.Items = new string[] {
        "0.71",
        "1.00"};
            this.cob_SlvQ.ItemWidth = 118;
            this.cob_SlvQ.Lines = new string[] {
        "0.71"};
            this.cob_SlvQ.Location = new System.Drawing.Point(208, 2);
            this.cob_SlvQ.MaxLength = 32767;
            this.cob_SlvQ.MinimumSize = new System.Drawing.Size(20, 24);
            this.cob_SlvQ.Name = "cob_SlvQ";
            this.cob_SlvQ.ReadOnly = true;
            this.cob_SlvQ.SelectedIndex = 0;
            this.cob_SlvQ.Size = new System.Drawing.Size(82, 24);
            this.cob_SlvQ.TabIndex = 9;
            this.cob_SlvQ.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cob_SlvQ.Visible = false;
            this.cob_SlvQ.WaterColor = System.Drawing.Color.DarkGray;
            this.cob_SlvQ.WaterText = "";
            // 
            // btn_Bypass
            // 
            this.btn_Bypass.BackColor = System.Drawing.SystemColors.Control;
            this.btn_Bypass.BaseColor = System.Drawing.Color.Silver;
            this.btn_Bypass.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Bypass.Location = new System.Drawing.Point(385, 3);
            this.btn_Bypass.Name = "btn_Bypass";
            this.btn_Bypass.RoundStyle = RoundStyle.None;
            this.btn_Bypass.ShowNice = true;
            this.btn_Bypass.Size = new System.Drawing.Size(51, 22);
            this.btn_Bypass.TabIndex = 8;
            this.btn_Bypass.TabStop = false;
            this.btn_Bypass.Text = "BYPASS";
            this.btn_Bypass.UseVisualStyleBackColor = false;
            // 
            // txt_Gain
            // 
            this.txt_Gain.BackColor = System.Drawing.Color.Transparent;
            this.txt_Gain.Increment = 1F;
            this.txt_Gain.Location = new System.Drawing.Point(296, 2);
            this.txt_Gain.MaxValue = 15F;
            this.txt_Gain.MinValue = -15F;
            this.txt_Gain.Name = "txt_Gain";
            this.txt_Gain.Places = 2;
            this.txt_Gain.ReadOnly = false;
            this.txt_Gain.ShowDownButton = false;
            this.txt_Gain.Size = new System.Drawing.Size(82, 24);
            this.txt_Gain.TabIndex = 4;
            this.txt_Gain.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Gain.Unit = "dB";
            this.txt_Gain.Value = 0F;
            // 
            // txt_Q
            // 
            this.txt_Q.BackColor = System.Drawing.Color.Transparent;
            this.txt_Q.Increment = 1F;
            this.txt_Q.Location = new System.Drawing.Point(207, 2);
            this.txt_Q.MaxValue = 15F;
            this.txt_Q.MinValue = 0.27F;
            this.txt_Q.Name = "txt_Q";
            this.txt_Q.Places = 2;
            this.txt_Q.ReadOnly = false;
            this.txt_Q.ShowDownButton = false;
            this.txt_Q.Size = new System.Drawing.Size(82, 24);
            this.txt_Q.TabIndex = 3;
            this.txt_Q.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Q.Unit = "dB";
            this.txt_Q.Value = 0.27F;
            // 
            // cob_Type
            // 
            this.cob_Type.BackColor = System.Drawing.Color.Transparent;
            this.cob_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cob_Type.InputTypeSet = MyBaseTextBox.Inputtype.Varchar;
            this.cob_Type.ItemHeight = 21;
            this.cob_Type.Items = new string[] {
        "PEQ",
        "LSLV",
        "HSLV"};
            this.cob_Type.ItemWidth = 118;
            this.cob_Type.Lines = new string[0];
            this.cob_Type.Location = new System.Drawing.Point(29, 2);
            this.cob_Type.MaxLength = 32767;
            this.cob_Type.MinimumSize = new System.Drawing.Size(20, 24);
            this.cob_Type.Name = "cob_Type";
            this.cob_Type.ReadOnly = true;
            this.cob_Type.SelectedIndex = -1;
            this.cob_Type.Size = new System.Drawing.Size(82, 24);
            this.cob_Type.TabIndex = 1;
            this.cob_Type.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.cob_Type.WaterColor = System.Drawing.Color.DarkGray;
            this.cob_Type.WaterText = "";
            // 
            // txt_Freq
            // 
            this.txt_Freq.BackColor = System.Drawing.Color.Transparent;
            this.txt_Freq.Increment = 1F;
            this.txt_Freq.Location = new System.Drawing.Point(118, 2);
            this.txt_Freq.MaxValue = 22000F;
            this.txt_Freq.MinValue = 20F;
            this.txt_Freq.Name = "txt_Freq";
            this.txt_Freq.Places = 2;
            this.txt_Freq.ReadOnly = false;
            this.txt_Freq.ShowDownButton = false;
            this.txt_Freq.Size = new System.Drawing.Size(82, 24);
            this.txt_Freq.TabIndex = 2;
            this.txt_Freq.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Freq.Unit = "Hz";
            this.txt_Freq.Value = 20F;
            // 
            // MyEqControl
            // 
            this.Controls.Add(this.cob_SlvQ);
            this.Controls.Add(this.btn_Bypass);
            this.Controls.Add(this.txt_Gain);
            this.Controls.Add(this.txt_Q);
            this.Controls.Add(this.cob_Type);
            this.Controls.Add(this.txt_Freq);
            this.Size = new System.Drawing.Size(440, 31);
            this.ResumeLayout(false);

        }

        #endregion

        private MyUpDownText txt_Freq;
        private MyComboBox cob_Type;
        private MyUpDownText txt_Q;
        private MyUpDownText txt_Gain;
        private MyBaseButton btn_Bypass;
        private MyComboBox cob_SlvQ;
    }
}
