/*
 * Base window for the application's modal sub-forms. It applies a shared template style, finds the
 * template's close button, lets the window be dragged with the left mouse button, and applies the
 * current language on load and whenever the device layer reports a language change. Its ShowDialog
 * records the first-shown size and scales it by the main window's WidthScale, and scales it again
 * on each main window resize until the dialog closes. The static WindowCount, shared with
 * FrmProgress, keeps the main window's borderMask visible until the last counted dialog closes.
 * Derived forms read the current device row, message object and data helper through protected
 * properties.
 */
using System.Data;
using System.Windows;
using System.Windows.Input;
using WpfApp.Control;
using WpfApp.Operation;
using Button = System.Windows.Controls.Button;

namespace WpfApp.Form.SubForm
{
    public class FrmWinBase : Window, ILanguage
    {
        public static readonly DependencyProperty ShowTitleProperty = ControlExtend.RegisterProperty("ShowTitle", typeof(bool), typeof(FrmWinBase), true);
        public bool ShowTitle { get { return (bool)GetValue(ShowTitleProperty); } set { SetValue(ShowTitleProperty, value); } }

        static FrmWinBase()
        {
            // Points the default style key at FrmWinBase so its theme style, whose template holds
            // btnClose, applies to this window and its subclasses.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FrmWinBase), new FrameworkPropertyMetadata(typeof(FrmWinBase)));
        }

        Button _btnClose = null;
        Button btnClose
        {
            get
            {
                // Looked up on first use and cached; FindName needs the template applied, which
                // the Loaded handler forces first.
                if (_btnClose == null)
                    _btnClose = Template.FindName("btnClose", this) as Button;
                return _btnClose;
            }
        }

        bool _init = false;
        public FrmWinBase()
        {
            Loaded += (s, e) =>
            {
                // ApplyTemplate must run before btnClose is read, or FindName can return null and
                // the Click subscription would fail.
                this.ApplyTemplate();
                SetLanguage();
                btnClose.Click += (s1, e1) =>
                {
                    Close();
                };
                this.MouseDown += (s2, e2) =>
                {
                    if (e2.LeftButton == MouseButtonState.Pressed)
                    {
                        DragMove();
                    }
                    e2.Handled = true;
                };
                Closed += (s1, e1) =>
                {
                    // Undoes the Loaded work: it detaches from the main window's SizeChanged so a
                    // closed dialog is no longer resized, lowers WindowCount clamped at zero, and
                    // hides the mask when none remain.
                    MyComboBox.IsPopupClosed = false;
                    MainWindow.Form.SizeChanged -= Form_SizeChanged;
                    --WindowCount;
                    if (WindowCount < 0) WindowCount = 0;
                    if (WindowCount == 0) MainWindow.Form.borderMask.Visibility = Visibility.Hidden;
                };
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                MainWindow.Form.SizeChanged += Form_SizeChanged;
            };

            // With a NumberTextBox or Slider focused, each wheel event becomes an Up or Down key
            // press and release, so the control steps in the wheel's direction; a Delta of 0 sends
            // nothing.
            PreviewMouseWheel += (s, e) => 
            {
                var focusElement = Keyboard.FocusedElement;
                if(focusElement is NumberTextBox || focusElement is System.Windows.Controls.Slider) 
                {
                    if (e.Delta > 0)
                    {
                        KeyboardOpr.Press(Key.Up);
                        KeyboardOpr.Release(Key.Up);
                    }
                    else if (e.Delta < 0)
                    {
                        KeyboardOpr.Press(Key.Down);
                        KeyboardOpr.Release(Key.Down);
                    }
                }
                
            };

            PreviewMouseMove += (s, e) =>
            {
                WpfApp.Control.MyComboBox.IsPopupClosed = false;
            };

            DevOperate.CSysMess.CurLanguageChanged += () => SetLanguage();
            Owner = MainWindow.Form;
        }


        public new bool? ShowDialog()
        {
            // oriWidth is 0 only before the first show, so the XAML size is captured once and
            // later shows scale from it rather than from an already scaled size: a form 300 wide
            // with WidthScale 1.2 opens at 360 every time.
            if (oriWidth == 0)
            {
                oriWidth = this.Width;
                oriHeight = this.Height;
            }

            // While the main window is minimized, the size is left unchanged.
            if (MainWindow.Form.WindowState != WindowState.Minimized)
            {
                this.Width = MainWindow.Form.WidthScale * oriWidth;
                this.Height = MainWindow.Form.WidthScale * oriHeight;
            }

            ++WindowCount;
            MainWindow.Form.borderMask.Visibility = Visibility.Visible;
            return base.ShowDialog();
        }

        double oriWidth = 0;
        double oriHeight = 0;
        /// <summary>
        /// Read from CSysMess on every access, so it follows the current device; derived forms
        /// treat null as no device selected.
        /// </summary>
        protected DataRow Row {
            get {
                return DevOperate.CSysMess.CurDevRow;
            }
        }

        protected DevOperate.DevMess Mess
        {
            get
            {
                return DevOperate.CSysMess.CurMess;
            }
        }

        protected DevDataOpr DeviceHelper
        {
            get
            {
                return DevDataOpr.Inst;
            }
        }
        /// <summary>
        /// Shared by every sub-form and FrmProgress; raised in each ShowDialog and lowered on
        /// close.
        /// </summary>
        public static int WindowCount { get; set; }

        private void Form_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (MainWindow.Form.WindowState != WindowState.Minimized)
            {
                this.Width = oriWidth * MainWindow.Form.WidthScale;
                this.Height = oriHeight * MainWindow.Form.WidthScale;
            }
        }

        public virtual void SetLanguage()
        {
            AppCommon.SetLanguage(this);
        }

        public virtual string GetText(string key)
        {
            return AppCommon.GetText(this, key);
        }
    }
}
