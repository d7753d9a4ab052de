/*
 * A WinForms control for routing lettered inputs to one output. Each toggle in the button list
 * adds or removes a route string made of the input name, "-" and OutputName. After every change
 * the label is rebuilt to show OutPutText followed by the sorted letters of the selected inputs
 * joined with "+", with "Sum of" inserted when more than one route exists. Setting RouteList
 * replays saved routes onto the buttons, and setting InputNum rebuilds the buttons and resizes the
 * control. _routeList holds the route strings and _inlist holds the matching letters, and both are
 * kept in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ButtonItem = AppControl.EqItem;

namespace AppControl
{
    /// <summary>
    /// 路由切换控件
    /// </summary>
   public class RoutingControl : System.Windows.Forms.UserControl, IText
    {
        public RoutingControl()
        {          
            // InitializeComponent must run first because it creates btn_Inlist and lbl_Output;
            // Inlit then replaces the eight designer items with _inputNum named ones.
            InitializeComponent();

            lbl_Output.BackColor = ControlMess.AppColor;
            btn_Inlist.NormalColor = ControlMess.AppColor;
            btn_Inlist.ButtonClick += new EventHandler(btn_Inlist_ButtonClick);
            Inlit();
        }
        /// <summary>
        /// Button captions are taken from here by index, so its 26 entries are the upper bound that
        /// InputNum enforces.
        /// </summary>
        private List<string> Inlist = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z" };
        /// <summary>
        /// Letters of the selected inputs; it is sorted in place before each label rebuild.
        /// </summary>
        private List<string> _inlist = new List<string>();
        private string _outPutText = "Output1 = ";
        private string _outputName = "Output0";
        /// <summary>
        /// Entries look like "In2-Output0". The getter hands out this same list instance, and
        /// button clicks keep changing it.
        /// </summary>
        private List<string> _routeList = new List<string>();
        private int _inputNum = 8;
        #region 公共属性
        /// <summary>
        /// 获取标签固定文本
        /// </summary>
        [DefaultValue("")]
        [Description("标签固定文本")]
        [Category("附加属性")]
        public string OutPutText
        {
            get { return _outPutText; }
            set
            {
                // The label is overwritten directly; the next click or RouteList assignment
                // rebuilds it from this text.
                _outPutText = value;
                this.lbl_Output.Text = _outPutText;
            }
        }
        /// <summary>
        /// 获取路由列表通道名称
        /// </summary>
        [DefaultValue("")]
        [Description("输出通道名称")]
        [Category("附加属性")]
        public string OutputName
        {
            get { return _outputName; }
            // Only route strings built by later clicks use the new name, and removal on deselect
            // also matches by the current name.
            set { _outputName = value; }
        }
        /// <summary>
        /// 返回路由结果
        /// </summary>
        [DefaultValue(typeof(List<string>))]
        [Description("返回路由结果")]
        [Category("附加属性")]
        public List<string> RouteList
        {
            get { return _routeList; }
            set
            {
                _routeList = value;
                // Selection is rebuilt from scratch: every button is cleared, then reselected from
                // the new list.
                _inlist.Clear();
                foreach (ButtonItem item in this.btn_Inlist.Items)
                {
                    item.IsSelect = false;
                }
                foreach (string s in _routeList)
                {
                    foreach (ButtonItem item in this.btn_Inlist.Items)
                    {
                        // A route string selects the first button whose name, followed by "-", it
                        // contains; the break keeps one route from selecting more than one input.
                        if (s.Contains(item.Name + "-"))
                        {
                            item.IsSelect = true;
                            _inlist.Add(item.Text);
                            break;
                        }
                    }
                }
                // With routes "In0-Output0" and "In2-Output0" and the default text, this yields
                // "Output1 =  Sum of A+C". "Sum of" depends on the route count, not on how many
                // buttons matched.
                string str = _outPutText + " ";
                if (_routeList.Count > 1)
                {
                    str += "Sum of ";
                }
                _inlist.Sort();
                foreach (string s in _inlist)
                {
                    str += s + "+";
                }
                str = str.TrimEnd('+');
                this.lbl_Output.Text = str;
                // Repaints the button list so the changed IsSelect flags show.
                this.btn_Inlist.Invalidate();
            }
        }

        /// <summary>
        /// 输入通道个数
        /// </summary>
        [DefaultValue(8)]
        [Description("返回路由结果")]
        [Category("附加属性")]
        public int InputNum
        {
            get { return _inputNum; }
            set 
            {
                // Values above 26 are ignored; zero or a negative value passes and leaves no
                // buttons.
                if (value > 26) return;
                _inputNum = value;
                // Rebuilding clears every item, so all buttons start unselected, while _routeList
                // and _inlist keep their entries.
                Inlit();
            }
        }
        /// <summary>
        /// 获取按钮列表
        /// </summary>
        [Description("按钮列表")]
        [Category("附加属性")]
        public MyButtonList ButtonList
        {
            get { return this.btn_Inlist; }
        }
        #endregion

        #region 私有方法
        /// <summary>
        ///默认初始化
        /// </summary>
        private void Inlit()
        {
            this.btn_Inlist.Items.Clear();
            for (int i = 0; i < _inputNum; i++)
            {
                ButtonItem item = new ButtonItem();
                // This name is the key that route strings are built from and matched against.
                item.Name = "In" + i;
                item.Text = Inlist[i];
                this.btn_Inlist.Items.Add(item);
            }
            // With ItemSize width 30, ItemSpace 5 and 8 inputs: (30+5)*8-5 = 275.
            this.btn_Inlist.Width = (btn_Inlist.ItemSize.Width + btn_Inlist.ItemSpace) * _inputNum - btn_Inlist.ItemSpace;
            if (_inputNum > 1)
            {
                // The label grows by 18 per input, for example 125+8*18 = 269 for eight inputs.
                this.lbl_Output.Width = 125 + _inputNum * 18;
            }
            else
            {
                this.lbl_Output.Width = 125;
            }
            this.Height = btn_Inlist.Height;
            this.btn_Inlist.Location = new Point(0, (this.Height - btn_Inlist.Height) / 2);
            // All three children dock left, so the control's width is the sum of their widths.
            this.Width = lbl_Output.Width + label1.Width + btn_Inlist.Width;
        }
        /// <summary>
        /// 按钮单击事件，生成输出通道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Inlist_ButtonClick(object sender, EventArgs e)
        {
            MyButtonList mlist = (MyButtonList)sender;
            // IsSelect is read as the state after the click: true adds the route, false removes
            // it.
            ButtonItem item = mlist.SelectedItem;
            string str = item.Name + "-" + _outputName;
            if (item.IsSelect)
            {
                _routeList.Add(str);
                _inlist.Add(item.Text);
            }
            else
            {
                // List.Remove drops only the first equal entry and does nothing if the entry is
                // absent.
                _routeList.Remove(str);
                _inlist.Remove(item.Text);
            }

            string outtext = _outPutText;
            if (_routeList.Count > 1)
            {
                // With one route no "Sum of" is added, for example "Output1 = A".
                outtext += " Sum of ";
            }
            _inlist.Sort();
            foreach (string s in _inlist)
            {
                outtext += s + "+";
            }
            outtext = outtext.TrimEnd('+');
            this.lbl_Output.Text = outtext;
            // Raised only after both lists and the label are updated, with this control as sender.
            if (ButtonClick != null)
                this.ButtonClick(this, e);
           
        }
        #endregion
        #region 外部事件
        /// <summary>
        /// 按钮单击事件
        /// </summary>
        [Description("单击单个按钮时触发")]
        [Category("附加属性")]
        public event EventHandler ButtonClick = null;

        #endregion

        //以下方法是接口方法*******************************************************
        #region  获取和设置文本方法

        public string GetLableText()
        {
            string strText = "";
            // Returns "name|text", for example "lbl_Output|Output1 = A".
            strText += lbl_Output.Name + "|" + lbl_Output.Text;
            return strText;
        }

        public void SetLableText(string NameAndTexts)
        {
            try
            {
                // Null or empty input is ignored. The whole string becomes the label text and is
                // not split on "|".
                if (string.IsNullOrEmpty(NameAndTexts)) return;
                lbl_Output.Text = NameAndTexts;
            }
            catch
            {
            }
        }

        #endregion
        //********************************************************以上是接口方法
        #region 组件设计器生成的代码
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private MyButtonList btn_Inlist;
        private Label lbl_Output;
        private Label label1;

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
            ButtonItem buttonItem1 = new ButtonItem();
            ButtonItem buttonItem2 = new ButtonItem();
            ButtonItem buttonItem3 = new ButtonItem();
            ButtonItem buttonItem4 = new ButtonItem();
            ButtonItem buttonItem5 = new ButtonItem();
            ButtonItem buttonItem6 = new ButtonItem();
            ButtonItem buttonItem7 = new ButtonItem();
            ButtonItem buttonItem8 = new ButtonItem();
            this.lbl_Output = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_Inlist = new AppControl.MyButtonList();
            this.SuspendLayout();
            // 
            // lbl_Output
            // 
            this.lbl_Output.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(208)))), ((int)(((byte)(255)))));
            this.lbl_Output.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbl_Output.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbl_Output.ForeColor = System.Drawing.Color.White;
            this.lbl_Output.Location = new System.Drawing.Point(0, 0);
            this.lbl_Output.Name = "lbl_Output";
            this.lbl_Output.Size = new System.Drawing.Size(144, 279);
            this.lbl_Output.TabIndex = 2;
            this.lbl_Output.Text = "Output1 = Sum of ";
            this.lbl_Output.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(144, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 279);
            this.label1.TabIndex = 10;
            this.label1.Text = "=>-";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btn_Inlist
            // 
            this.btn_Inlist.BackColor = System.Drawing.Color.Transparent;
            this.btn_Inlist.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btn_Inlist.Dock = System.Windows.Forms.DockStyle.Left;
            this.btn_Inlist.ItemBoder = true;
            buttonItem1.Enable = true;
            buttonItem1.Image = null;
            buttonItem1.IsSelect = false;
            buttonItem1.Name = null;
            buttonItem1.Tag = null;
            buttonItem1.Text = null;
            buttonItem2.Enable = true;
            buttonItem2.Image = null;
            buttonItem2.IsSelect = false;
            buttonItem2.Name = null;
            buttonItem2.Tag = null;
            buttonItem2.Text = null;
            buttonItem3.Enable = true;
            buttonItem3.Image = null;
            buttonItem3.IsSelect = false;
            buttonItem3.Name = null;
            buttonItem3.Tag = null;
            buttonItem3.Text = null;
            buttonItem4.Enable = true;
            buttonItem4.Image = null;
            buttonItem4.IsSelect = false;
            buttonItem4.Name = null;
            buttonItem4.Tag = null;
            buttonItem4.Text = null;
            buttonItem5.Enable = true;
            buttonItem5.Image = null;
            buttonItem5.IsSelect = false;
            buttonItem5.Name = null;
            buttonItem5.Tag = null;
            buttonItem5.Text = null;
            buttonItem6.Enable = true;
            buttonItem6.Image = null;
            buttonItem6.IsSelect = false;
            buttonItem6.Name = null;
            buttonItem6.Tag = null;
            buttonItem6.Text = null;
            buttonItem7.Enable = true;
            buttonItem7.Image = null;
            buttonItem7.IsSelect = false;
            buttonItem7.Name = null;
            buttonItem7.Tag = null;
            buttonItem7.Text = null;
            buttonItem8.Enable = true;
            buttonItem8.Image = null;
            buttonItem8.IsSelect = false;
            buttonItem8.Name = null;
            buttonItem8.Tag = null;
            buttonItem8.Text = null;
            this.btn_Inlist.Items.Add(buttonItem1);
            this.btn_Inlist.Items.Add(buttonItem2);
            this.btn_Inlist.Items.Add(buttonItem3);
            this.btn_Inlist.Items.Add(buttonItem4);
            this.btn_Inlist.Items.Add(buttonItem5);
            this.btn_Inlist.Items.Add(buttonItem6);
            this.btn_Inlist.Items.Add(buttonItem7);
            this.btn_Inlist.Items.Add(buttonItem8);
            this.btn_Inlist.ItemSize = new System.Drawing.Size(30, 20);
            this.btn_Inlist.ItemSpace = 5;
            this.btn_Inlist.Location = new System.Drawing.Point(184, 0);
            this.btn_Inlist.MutiSelect = true;
            this.btn_Inlist.Name = "btn_Inlist";
            this.btn_Inlist.NormalColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(208)))), ((int)(((byte)(255)))));
            this.btn_Inlist.RoundStyle = AppControl.RoundStyle.None;
            this.btn_Inlist.SelectColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(208)))), ((int)(((byte)(50)))));
            this.btn_Inlist.SelectedIndex = 0;
            this.btn_Inlist.SelectedName = null;
            this.btn_Inlist.Size = new System.Drawing.Size(360, 20);
            this.btn_Inlist.TabIndex = 11;
            this.btn_Inlist.Text = "myButtonList1";
            // 
            // RoutingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.btn_Inlist);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbl_Output);
            this.Name = "RoutingControl";
            this.Size = new System.Drawing.Size(595, 279);
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }
}
