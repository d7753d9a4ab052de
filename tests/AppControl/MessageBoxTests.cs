/*
 * Drives FrmMessageBox two ways. Through MyMessageBox.Show, a WinForms timer finds the open box
 * and clicks a button. Built directly, the form is inspected for button captions, visibility and
 * spacing. Each test sets LanguageHelper.AppLanguage before it shows anything, because the
 * captions depend on it.
 */
using System.Windows.Forms;
using AppControl;
using AppHelper;
using Xunit;

namespace Tests.AppControl
{
    /// <summary>
    /// 002 (CCommon) shows its failure tips through MyMessageBox, which is AppControl.FrmMessageBox.
    /// </summary>
    [Collection("WinForms")]
    public class MessageBoxTests
    {
        private static Button Btn(Form f, string name)
        {
            // Find with true also searches nested controls, so buttons inside the bottom panel are
            // found; indexing [0] throws if no control has that name.
            return (Button)f.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Buttons stand 15 px apart and the row is centred in the bottom panel.
        /// </summary>
        private static void AssertCentred(params Button[] row)
        {
            for (int i = 1; i < row.Length; i++) Assert.Equal(15, row[i].Left - row[i - 1].Right);
            // Right-hand gap compared with left-hand gap. The ±1 px allowance absorbs rounding
            // when the free width is odd: a row from 40 to 259 in a 300 px panel leaves 41 on the
            // right and 40 on the left, a difference of -1, which passes.
            int right = row[0].Parent.Width - row[row.Length - 1].Right;
            Assert.InRange(row[0].Left - right, -1, 1);
        }

        /// <summary>
        /// Shows the box through MyMessageBox, clicks the named button once it is up and returns
        /// the result with that button's caption.
        /// </summary>
        private static DialogResult ShowAndClick(MessageBoxButtons buttons, string name, out string caption)
        {
            // The Forms timer ticks on the UI thread's message loop, which keeps pumping while
            // Show blocks in its modal loop, so the handler can click the very box Show is waiting
            // on.
            Timer timer = new Timer { Interval = 200 };
            string text = null;
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f is FrmMessageBox)
                    {
                        // Stopped before clicking so a later tick cannot click again.
                        timer.Stop();
                        // The caption is read before the click, because the click closes the form.
                        text = Btn(f, name).Text;
                        Btn(f, name).PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            DialogResult result = MyMessageBox.Show("Failed, reason: x", "Tips", buttons, MessageBoxIcon.Information);
            timer.Dispose();
            caption = text;
            return result;
        }

        [Fact]
        public void ShowReturnsWhatTheClickedButtonStandsFor()
        {
            LanguageHelper.AppLanguage = LanguageHelper.Language.English;
            string caption;
            // With OK the only caption is "OK", yet Show returns Yes, so the result follows the
            // button that was clicked, not its caption.
            Assert.Equal(DialogResult.Yes, ShowAndClick(MessageBoxButtons.OK, "btnYes", out caption));
            Assert.Equal("OK", caption);
            Assert.Equal(DialogResult.Retry, ShowAndClick(MessageBoxButtons.RetryCancel, "btnYes", out caption));
            Assert.Equal("Retry", caption);
        }

        [Fact]
        public void ButtonSetFollowsTheRequestAndTheAppLanguage()
        {
            LanguageHelper.AppLanguage = LanguageHelper.Language.Chinese;
            using (FrmMessageBox f = new FrmMessageBox("t", "c", MessageBoxButtons.OK, MessageBoxIcon.Information))
            {
                Assert.Equal("确定", Btn(f, "btnYes").Text);
                // A single-button request hides the other two buttons.
                Assert.False(Btn(f, "btnNo").Visible);
                Assert.False(Btn(f, "btnCancel").Visible);
            }
            LanguageHelper.AppLanguage = LanguageHelper.Language.English;
            using (FrmMessageBox f = new FrmMessageBox("t", "c", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                Assert.Equal(new[] { "Yes", "No", "Cancel" }, new[] { Btn(f, "btnYes").Text, Btn(f, "btnNo").Text, Btn(f, "btnCancel").Text });
                AssertCentred(Btn(f, "btnYes"), Btn(f, "btnNo"), Btn(f, "btnCancel"));
            }
            using (FrmMessageBox f = new FrmMessageBox("t", "c", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
            {
                // OKCancel uses the first two buttons and hides the third, and the visible pair is
                // still centred.
                Assert.Equal(new[] { "OK", "Cancel" }, new[] { Btn(f, "btnYes").Text, Btn(f, "btnNo").Text });
                Assert.False(Btn(f, "btnCancel").Visible);
                AssertCentred(Btn(f, "btnYes"), Btn(f, "btnNo"));
            }
        }
    }
}
