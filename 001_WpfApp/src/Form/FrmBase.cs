/*
 * Base class for the application's forms. It registers the title, brush and visibility dependency
 * properties shared by the forms, and exposes the current device row, DevMess and selected gain
 * channels from CSysMess and GainControl. Each instance subscribes to device, channel and language
 * change events, and subclasses react by overriding the virtual handlers. On a device change, it
 * moves a selected input or output channel that the new device lacks to that device's first
 * channel.
 */
using DevOperate;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfApp.Control;
using WpfApp.Operation;

namespace WpfApp.Form
{
    public class FrmBase : UserControl, ILanguage
    {
        static FrmBase()
        {
            // Registration runs once per type in the static constructor. The last argument is each
            // property's default value.
            TitleProperty = ControlExtend.RegisterProperty("Title", typeof(string), typeof(FrmBase), "");
            MainBrushProperty = ControlExtend.RegisterProperty("MainBrush", typeof(Brush), typeof(FrmBase), Brushes.Transparent);
            ShowTitleProperty = ControlExtend.RegisterProperty("ShowTitle", typeof(bool), typeof(FrmBase), true);
            ShowMaxProperty = ControlExtend.RegisterProperty("ShowMax", typeof(bool), typeof(FrmBase), false);
            // Makes WPF look up the default style keyed by the FrmBase type rather than by
            // UserControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FrmBase), new FrameworkPropertyMetadata(typeof(FrmBase)));
        }
        public static readonly DependencyProperty MainBrushProperty;
        public Brush MainBrush
        {
            get { return (Brush)GetValue(MainBrushProperty); }
            set { SetValue(MainBrushProperty, value); }
        }
        public static readonly DependencyProperty TitleProperty;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public static readonly DependencyProperty ShowTitleProperty;

        public bool ShowTitle
        {
            get { return (bool)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        public static readonly DependencyProperty ShowMaxProperty;

        public bool ShowMax
        {
            get { return (bool)GetValue(ShowMaxProperty); }
            set { SetValue(ShowMaxProperty, value); }
        }

        /// <summary>
        /// 当前设备配置
        /// </summary>
        public DevMess CurMess { get { return CSysMess.CurMess; } }

        /// <summary>
        /// 当前设备的输入通道
        /// </summary>
        public static string InChannel { get { return GainControl.SelectedInChannel; } }

        /// <summary>
        /// 当前设备的输出通道
        /// </summary>
        public static string OutChannel { get { return GainControl.SelectedOutChannel; } }

        /// <summary>
        /// 当前设备信息
        /// </summary>
        public DataRow CurRow { get { return CSysMess.CurDevRow; } }

        public FrmBase()
        {

            // The handlers are virtual, so derived forms receive these events by overriding them.
            // MainWindow.UpdateDeviceInfo is routed to the same handler as a device change.
            CSysMess.CurDeviceChanged += OnDeviceChanged;
            GainControl.InChannelChanged += OnInChannelChanged;
            GainControl.OutChannelChanged += OnOutChannelChanged;
            MainWindow.UpdateDeviceInfo += OnDeviceChanged;
            // The lambda calls the virtual SetLanguage, so a subclass override is used.
            CSysMess.CurLanguageChanged += () => SetLanguage();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Applies language texts once the template exists, in addition to on every
            // CurLanguageChanged event.
            SetLanguage();
        }


        protected virtual void OnOutChannelChanged() { }

        protected virtual void OnInChannelChanged() { }

        protected virtual void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            // Does nothing when no device is current.
            if (CSysMess.CurMess != null)
            {
                // If the selected input key is missing from the new device, its first input
                // becomes selected. First throws when the list is empty, so every device needs at
                // least one input name and one output name.
                if (!CSysMess.CurMess.InputNames.ContainsKey(InChannel))
                {
                    GainControl.SetSelectedGainControl("In", CSysMess.CurMess.InputNames.First().Key);
                }
                if (!CSysMess.CurMess.OutputNames.ContainsKey(OutChannel))
                {
                    GainControl.SetSelectedGainControl("Out", CSysMess.CurMess.OutputNames.First().Key);
                }
            }
        }

        #region implement ILanguage interface
        /// <summary>
        /// Both ILanguage members pass this form to AppCommon, which looks up the text.
        /// </summary>
        public virtual void SetLanguage()
        {
            AppCommon.SetLanguage(this);
        }

        public virtual string GetText(string key)
        {
            return AppCommon.GetText(this, key);
        }
        #endregion
    }
}
