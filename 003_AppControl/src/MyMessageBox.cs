/*
 * Shows text, caption, buttons and icon in a modal FrmMessageBox and returns the DialogResult it
 * closes with.
 */
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// 以 FrmMessageBox 显示的模态提示框
    /// </summary>
    public static class MyMessageBox
    {
        /// <summary>
        /// 显示提示框，返回所按按钮的结果（只有确定按钮时，它返回 DialogResult.Yes）
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // A form shown with ShowDialog is not disposed on closing, so the using block frees
            // it, even when ShowDialog throws.
            using (FrmMessageBox frm = new FrmMessageBox(text, caption, buttons, icon))
            {
                return frm.ShowDialog();
            }
        }
    }
}
