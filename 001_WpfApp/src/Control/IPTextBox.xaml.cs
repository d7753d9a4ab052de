/*
 * Splits a dotted address into four text boxes and joins them back, moving focus between the boxes
 * as the user types. Return or either period key moves to the next box and selects its text.
 * Backspace in a box holding at most one character, or a box becoming empty, moves focus back to
 * the end of the previous box. Entering any box selects all of its text, so typing replaces that
 * part.
 */
#region using

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using WpfApp.Operation;
using WpfApp.Help;

#endregion

namespace WpfApp.Control
{
    /// <summary>
    /// IPTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class IPTextBox : System.Windows.Controls.UserControl
    {
        public IPTextBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The getter joins the four boxes with dots even when some are empty, e.g. "192", "168",
        /// "" and "1" give "192.168..1". The setter ignores null and any string that does not split
        /// into exactly four parts, e.g. "10.0.0" leaves every box unchanged. Parts are not checked
        /// to be numbers or in range.
        /// </summary>
        public string Text
        {
            get
            {
                return txt1.Text + "." + txt2.Text + "." + txt3.Text + "." + txt4.Text;
            }
            set
            {
                if (value == null)
                    return;
                string[] temp = value.Split(new char[] { '.' });
                if (temp.Length == 4)
                {
                    txt1.Text = temp[0];
                    txt2.Text = temp[1];
                    txt3.Text = temp[2];
                    txt4.Text = temp[3];
                }
            }
        }

        /// <summary>
        /// The getter reads only the first box, and the setter writes the same value to all four.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return txt1.IsReadOnly;

            }
            set
            {
                txt1.IsReadOnly = txt2.IsReadOnly = txt3.IsReadOnly = txt4.IsReadOnly = value;
            }
        }




        /// <summary>
        /// Return, the keypad Decimal key or the main period key moves focus to the next box and
        /// selects its text.
        /// </summary>
        private void txt1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                txt2.Focus();
                txt2.SelectAll();
            }
        }

        /// <summary>
        /// Backspace with at most one character left moves focus to the end of txt1, so further
        /// deletes continue in the previous box.
        /// </summary>
        private void txt2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                txt3.Focus();
                txt3.SelectAll();
            }
            else if (e.Key == Key.Back)
            {
                if (txt2.Text.Length <= 1)
                {
                    txt1.Focus();
                    txt1.Select(txt1.Text.Length, 0);
                }
            }
        }

        private void txt3_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                txt4.Focus();
                txt4.SelectAll();
            }
            else if (e.Key == Key.Back)
            {
                if (txt3.Text.Length <= 1)
                {
                    txt2.Focus();
                    txt2.Select(txt2.Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// The last box has no forward jump; it only handles Backspace, which moves back to txt3.
        /// </summary>
        private void txt4_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                if (txt4.Text.Length <= 1)
                {
                    txt3.Focus();
                    txt3.Select(txt3.Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// txt1 is the first box, so nothing happens when it empties.
        /// </summary>
        private void txt1_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        /// <summary>
        /// This runs on any change, including one made by the Text setter. Setting "10..0.1"
        /// empties txt2 and so moves focus to txt1.
        /// </summary>
        private void txt2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txt2.Text.Length == 0)
            {
                txt1.Focus();
                txt1.Select(txt1.Text.Length, 0);
            }
        }

        private void txt3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txt3.Text.Length == 0)
            {
                txt2.Focus();
                txt2.Select(txt2.Text.Length, 0);
            }
        }

        private void txt4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txt4.Text.Length == 0)
            {
                txt3.Focus();
                txt3.Select(txt3.Text.Length, 0);
            }
        }

        /// <summary>
        /// All four boxes share this handler, and the cast expects sender to be a TextBox.
        /// Selecting from 0 to the full length means the next keystroke replaces the part.
        /// </summary>
        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            txt.SelectionStart = 0;
            txt.SelectionLength = txt.Text.Length;
        }
    }
}
