/*
 * Shows a prompt that takes the same arguments as MessageBox.Show. The constructor sets the title
 * and message. It chooses one, two or three buttons, gives them Chinese or English captions
 * according to AppHelper.LanguageHelper.AppLanguage, centres them in pnlBottom, and picks the
 * picture for the icon. The results array links the constructor to the click handlers: each click
 * writes the entry at its button's position into DialogResult and closes the form. Escape goes
 * through btnNo's handler.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace AppControl
{
    public class FrmMessageBox : Win8Form
    {
        private Panel pnlBottom;
        private PictureBox pbImage;
        private MyBaseButton btnNo;
        private MyBaseButton btnYes;
        private MyBaseButton btnCancel;
        private System.Windows.Forms.Label txt_Message;
        private MyGroupBox myGroupBox1;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// What btnYes, btnNo and btnCancel return, in that order.
        /// </summary>
        private DialogResult[] results = { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };

        /// <summary>
        /// InitializeComponent must run first, because every control field is null until it does;
        /// the centring below reads pnlBottom.Width after the designer has sized the panel.
        /// </summary>
        public FrmMessageBox(string text, string title,
              MessageBoxButtons button, MessageBoxIcon icon)
        {
            InitializeComponent();
            SetColor();
            this.Text = title;
            txt_Message.Text = text;
            int space = 15;
            // Only btnYes shows here; at the designer width of 362 and button width of 75 it is
            // centred at (362 − 75) / 2 = 143.
            if (button == MessageBoxButtons.OK)
            {
                btnYes.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "确定" : "OK";
                btnYes.Visible = true;
                btnNo.Visible = false;
                btnCancel.Visible = false;
                btnYes.Left = (pnlBottom.Width - btnYes.Width) / 2;
            }
            else if (button == MessageBoxButtons.YesNoCancel || button == MessageBoxButtons.AbortRetryIgnore)
            {
                btnYes.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "是" : "Yes";
                btnNo.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "否" : "No";
                btnCancel.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "取消" : "Cancel";
                // AbortRetryIgnore reuses the three-button layout, overwrites the captions just
                // set and replaces results, so the same three handlers return Abort, Retry and
                // Ignore.
                if (button == MessageBoxButtons.AbortRetryIgnore)
                {
                    btnYes.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "中止" : "Abort";
                    btnNo.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "重试" : "Retry";
                    btnCancel.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "忽略" : "Ignore";
                    results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                }
                btnYes.Visible = true;
                btnNo.Visible = true;
                btnCancel.Visible = true;
                // Three 75-pixel buttons with two 15-pixel gaps give (362 − 225 − 30) / 2 = 53 by
                // integer division, then 143 and 233 for the other two.
                btnYes.Left = (pnlBottom.Width - btnYes.Width * 3 - space * 2) / 2;
                btnNo.Left = btnYes.Right + space;
                btnCancel.Left = btnNo.Right + space;
            }
            else
            {
                // The two-button sets YesNo, OKCancel and RetryCancel: (362 − 150 − 15) / 2 = 98,
                // then 188.
                btnYes.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "是" : "Yes";
                btnNo.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "否" : "No";
                // Only OKCancel and RetryCancel swap captions and shrink results to two entries;
                // YesNo keeps the Yes/No captions and the original array. btnCancel is hidden in
                // this branch, so no click reads results[2].
                if (button == MessageBoxButtons.OKCancel || button == MessageBoxButtons.RetryCancel)
                {
                    if (button == MessageBoxButtons.OKCancel) btnYes.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "确定" : "OK";
                    else btnYes.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "重试" : "Retry";
                    btnNo.Text = AppHelper.LanguageHelper.AppLanguage == AppHelper.LanguageHelper.Language.Chinese ? "取消" : "Cancel";
                    results = new[] { button == MessageBoxButtons.OKCancel ? DialogResult.OK : DialogResult.Retry, DialogResult.Cancel };
                }

                btnYes.Visible = true;
                btnNo.Visible = true;
                btnCancel.Visible = false;
                btnYes.Left = (pnlBottom.Width - btnYes.Width * 2 - space) / 2;
                btnNo.Left = btnYes.Right + space;
            }

            // Asterisk shares its enum value with Information, and Exclamation with Warning, so
            // each pair gets the same image; any other icon, Error and None included, leaves the
            // picture box empty.
            if (icon == MessageBoxIcon.Asterisk)
            {
                pbImage.Image = Properties.Resources.info_64;
            }
            else if (icon == MessageBoxIcon.Exclamation)
            {
                pbImage.Image = Properties.Resources.warning_64;
            }
            else if (icon == MessageBoxIcon.Question)
            {
                pbImage.Image = Properties.Resources.Help_Circle_Blue;
            }
        }

        /// <summary>
        /// The value returned depends on the button set chosen in the constructor, because each
        /// handler reads results by its button's position; a ShowDialog caller reads back the
        /// DialogResult set before Close.
        /// </summary>
        private void btnYes_Click(object sender, EventArgs e)
        {
            this.DialogResult = results[0];
            this.Close();
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            this.DialogResult = results[1];
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = results[2];
            this.Close();
        }

        private void FrmMessageBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the form as btnNo does (No; Cancel for OKCancel and RetryCancel; Retry
            // for AbortRetryIgnore).
            // Both key handlers check for it, so whichever event arrives first closes the form.
            if (e.KeyCode == Keys.Escape)
            {
                btnNo_Click(sender, new EventArgs());
            }
        }

        private void FrmMessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                btnNo_Click(sender, new EventArgs());
            }
        }

        /// <summary>
        /// Runs right after InitializeComponent, so all three buttons exist; they all get the one
        /// application colour, hidden ones included.
        /// </summary>
        private void SetColor()
        {
            Color color = ControlMess.AppColor;
            btnYes.BaseColor = color;
            btnNo.BaseColor = color;
            btnCancel.BaseColor = color;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls with fixed sizes: pnlBottom is docked at the bottom and holds the
        /// three buttons, and myGroupBox1 holds the icon and the message label. The caption set
        /// here is replaced by the constructor's title, and both key handlers are attached at the
        /// end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMessageBox));
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnCancel = new AppControl.MyBaseButton();
            this.btnYes = new AppControl.MyBaseButton();
            this.btnNo = new AppControl.MyBaseButton();
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.txt_Message = new System.Windows.Forms.Label();
            this.myGroupBox1 = new AppControl.MyGroupBox();
            this.pnlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.myGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.Transparent;
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Controls.Add(this.btnYes);
            this.pnlBottom.Controls.Add(this.btnNo);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(8, 91);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(362, 46);
            this.pnlBottom.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(222, 11);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.RoundStyle = AppControl.RoundStyle.None;
            this.btnCancel.ShowNice = true;
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnYes
            // 
            this.btnYes.Location = new System.Drawing.Point(44, 11);
            this.btnYes.Name = "btnYes";
            this.btnYes.RoundStyle = AppControl.RoundStyle.None;
            this.btnYes.ShowNice = true;
            this.btnYes.Size = new System.Drawing.Size(75, 25);
            this.btnYes.TabIndex = 0;
            this.btnYes.Text = "Yes";
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // btnNo
            // 
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnNo.Location = new System.Drawing.Point(133, 11);
            this.btnNo.Name = "btnNo";
            this.btnNo.RoundStyle = AppControl.RoundStyle.None;
            this.btnNo.ShowNice = true;
            this.btnNo.Size = new System.Drawing.Size(75, 25);
            this.btnNo.TabIndex = 1;
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = true;
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            // 
            // pbImage
            // 
            this.pbImage.Location = new System.Drawing.Point(10, 7);
            this.pbImage.Margin = new System.Windows.Forms.Padding(0);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new System.Drawing.Size(50, 50);
            this.pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbImage.TabIndex = 0;
            this.pbImage.TabStop = false;
            // 
            // txt_Message
            // 
            this.txt_Message.Location = new System.Drawing.Point(71, 7);
            this.txt_Message.Name = "txt_Message";
            this.txt_Message.Size = new System.Drawing.Size(277, 50);
            this.txt_Message.TabIndex = 1;
            this.txt_Message.Text = "label1";
            this.txt_Message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // myGroupBox1
            // 
            this.myGroupBox1.BackColor = System.Drawing.SystemColors.Window;
            this.myGroupBox1.BorderColor = System.Drawing.Color.LightSteelBlue;
            this.myGroupBox1.Controls.Add(this.txt_Message);
            this.myGroupBox1.Controls.Add(this.pbImage);
            this.myGroupBox1.Location = new System.Drawing.Point(12, 24);
            this.myGroupBox1.Name = "myGroupBox1";
            this.myGroupBox1.Radius = 1;
            this.myGroupBox1.RoundStyle = AppControl.RoundStyle.None;
            this.myGroupBox1.Size = new System.Drawing.Size(354, 65);
            this.myGroupBox1.TabIndex = 2;
            this.myGroupBox1.TabStop = false;
            this.myGroupBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.myGroupBox1.TextColor = System.Drawing.Color.Blue;
            // 
            // FrmMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderWidth = 8;
            this.CaptionHeight = 20;
            this.ClientSize = new System.Drawing.Size(378, 145);
            this.ControlBox = false;
            this.Controls.Add(this.myGroupBox1);
            this.Controls.Add(this.pnlBottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmMessageBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "系统提示"; 
            this.TopMost = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmMessageBox_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FrmMessageBox_KeyUp);
            this.pnlBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.myGroupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
