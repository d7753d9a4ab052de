/*
 * Shows a modal progress window above the main window, with Value, Total, Text and Cancelable as
 * dependency properties for the XAML to bind to, and keeps Percent in step with Value and Total.
 * Showing it raises the shared FrmWinBase.WindowCount and reveals the main window's borderMask.
 * Closing lowers that count and hides the mask once no counted dialog is left, so it shares one
 * counter with the FrmWinBase dialogs. The close button raises Canceled before closing, and
 * OnClosed then drops all Canceled subscribers. Two static reflection helpers read or remove the
 * delegates attached to a named event of any object.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Reflection;
using WpfApp.Operation;
using WpfApp.Control;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// 通讯进度条窗口
    /// </summary>
    public partial class FrmProgress : Window
    {
        public static readonly DependencyProperty ValueProperty = ControlExtend.RegisterProperty("Value", typeof(double), typeof(FrmProgress), 0.0);
        public static readonly DependencyProperty PercentProperty = ControlExtend.RegisterProperty("Percent", typeof(double), typeof(FrmProgress), 0.0);
        /// <summary>
        /// Total defaults to 100, so Percent starts as Value divided by 100.
        /// </summary>
        public static readonly DependencyProperty TotalProperty = ControlExtend.RegisterProperty("Total", typeof(double), typeof(FrmProgress), 100.0);
        public static readonly DependencyProperty TextProperty = ControlExtend.RegisterProperty("Text", typeof(string), typeof(FrmProgress), AppCommon.GetText("Progress", "pgsLoading"));
        public static readonly DependencyProperty CancelableProperty = ControlExtend.RegisterProperty("Cancelable", typeof(bool), typeof(FrmProgress), false);
        public bool Cancelable { get { return (bool)GetValue(CancelableProperty); } set { SetValue(CancelableProperty, value); } }
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public double Total { get { return (double)GetValue(TotalProperty); } set { SetValue(TotalProperty, value); } }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double Percent { get { return (double)GetValue(PercentProperty); } set { SetValue(PercentProperty, value); } }
        public static readonly DependencyProperty ContentWidthProperty = ControlExtend.RegisterProperty("ContentWidth", typeof(double), typeof(FrmInputText), 100d);
        public static readonly DependencyProperty ContentHeightProperty = ControlExtend.RegisterProperty("ContentHeight", typeof(double), typeof(FrmInputText), 100d);
        public double ContentWidth { get { return (double)GetValue(ContentWidthProperty); } set { SetValue(ContentWidthProperty, value); } }
        public double ContentHeight { get { return (double)GetValue(ContentHeightProperty); } set { SetValue(ContentHeightProperty, value); } }

        /// <summary>
        /// Recomputes Percent whenever Value or Total changes, as a fraction rather than a 0–100
        /// number: Value 25 with Total 100 gives 0.25. When Total is 0 the division is skipped and
        /// Percent keeps its previous value.
        /// </summary>
        protected override void  OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "Value" || e.Property.Name == "Total")
            {
                if (Total != 0) Percent = Value / Total;
            }
        }

        /// <summary>
        /// 取消表达事件
        /// </summary>
        public event Action Canceled;

        public FrmProgress()
        {
            InitializeComponent();
            Owner = MainWindow.Form;
            // ContentWidth and ContentHeight keep the XAML size from construction. Each time the
            // window becomes visible, it is resized to that base size times the main window's
            // WidthScale (for example 400 × 1.5 = 600), so showing it again does not compound the
            // scale. Both dimensions use the same factor.
            ContentWidth = Width; ContentHeight = Height;
            IsVisibleChanged += (s1, e1) =>
            {
                if (Visibility == Visibility.Visible)
                {
                    this.Width = MainWindow.Form.WidthScale * ContentWidth;
                    this.Height = MainWindow.Form.WidthScale * ContentHeight;
                }
            };
        }

        /// <summary>
        /// This hides Window.ShowDialog rather than overriding it, so only calls made through a
        /// FrmProgress reference raise the shared counter and show the mask. The count is raised
        /// before the blocking base call.
        /// </summary>
        public new bool? ShowDialog()
        {
            ++FrmWinBase.WindowCount;
            MainWindow.Form.borderMask.Visibility = Visibility.Visible;
            return base.ShowDialog();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers run before Close while the window is still open; OnClosed clears them
            // afterwards.
            if (Canceled != null) Canceled();
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The count is lowered on every close, including a window not opened through this
            // ShowDialog, so it is clamped at zero.
            --FrmWinBase.WindowCount;
            if (FrmWinBase.WindowCount < 0) FrmWinBase.WindowCount = 0;
            if (FrmWinBase.WindowCount == 0) MainWindow.Form.borderMask.Visibility = Visibility.Hidden;
            // Dropping all subscribers means a closed window neither keeps their targets
            // referenced nor raises to them again.
            Canceled = null;
        }

        /// <summary>
        /// 获取指定事件的所有附加方法
        /// </summary>
        /// <typeparam name="T">被获取的对象的类型</typeparam>
        /// <param name="obj">被获取的对象</param>
        /// <param name="eventName">事件名称</param>
        /// <returns>返回一个表示此事件所有附加方法列表的数组</returns>
        public static Delegate[] GetInvocationList<T>(T obj, string eventName) where T : class
        {
            // Returns null for a null object, an empty name, or an event not found on the runtime
            // type. It first looks for a backing field with the event's own name, as a field-like
            // event has. Otherwise it looks for a key field named "Event" plus the name or
            // "EVENT_" plus the upper-cased name, and uses that key to index the object's Events
            // list. IgnoreCase, Static and NonPublic let private or static fields match in any
            // case.
            if (obj == null || string.IsNullOrEmpty(eventName))
            {
                //do nothing
            }
            else
            {
                EventInfo eventInfo = obj.GetType().GetEvent(eventName);
                if (eventInfo == null)
                {
                    //do nothing
                }
                else
                {
                    Delegate d = null;
                    // Fields are looked up on the declaring type, because GetField on a derived
                    // type does not return a base class's private fields.
                    FieldInfo fieldInfo = eventInfo.DeclaringType.GetField(eventName, BINDINGFLAGS);
                    if (fieldInfo != null)
                    {
                        // A field-like event with no subscribers holds null, which is returned as
                        // null rather than as an empty array.
                        d = (Delegate)fieldInfo.GetValue(obj);
                        return d == null ? null : d.GetInvocationList();
                    }
                    else
                    {
                        fieldInfo = eventInfo.DeclaringType.GetField("Event" + eventName, BINDINGFLAGS);
                        if (fieldInfo == null)
                        {
                            fieldInfo = eventInfo.DeclaringType.GetField("EVENT_" + eventName.ToUpper(), BINDINGFLAGS);
                        }
                        if (fieldInfo == null)
                        {
                            //do nothing
                        }
                        else
                        {
                            PropertyInfo propertyInfo = obj.GetType().GetProperty("Events", BINDINGFLAGS);
                            EventHandlerList eventHandlerList = (EventHandlerList)propertyInfo.GetValue(obj, null);
                            // The key field's value, static or instance, is the lookup key into
                            // the EventHandlerList.
                            d = eventHandlerList[fieldInfo.GetValue(obj)];
                            return d == null ? null : d.GetInvocationList();
                        }
                    }
                }
            }
            return null;
        }
        const BindingFlags BINDINGFLAGS = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// 清除事件上附加的全部委托
        /// </summary>
        /// <typeparam name="T">被获取的对象的类型</typeparam>
        /// <param name="obj">被获取的对象</param>
        /// <param name="eventName">事件名称</param>
        public static void ClearInvocationList<T>(T obj, string eventName) where T : class
        {
            // Each delegate is removed through the event's own remove accessor; nothing happens
            // when GetInvocationList returns null.
            Delegate[] ds = GetInvocationList<T>(obj, eventName);
            if (ds == null)
            {
                //do nothing
            }
            else
            {
                EventInfo ei = obj.GetType().GetEvent(eventName);
                foreach (Delegate d in ds)
                {
                    ei.RemoveEventHandler(obj, d);
                }
            }
        }
    }
}
