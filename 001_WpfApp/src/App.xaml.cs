/*
 * Runs once at application start and prepares shared state before any window opens. It records the
 * program directory and copies version data from the product's App.config entry into CSysMess. It
 * then loads the device tables and the system settings, and only after that creates and shows the
 * main window.
 */
using System;
using System.Windows;
using DevOperate;
using WpfApp.Operation;

namespace WpfApp
{
    /// <summary>
    /// App.xaml 的交互逻辑: 程序启动
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 程序目录, 以 "\" 结尾
        /// </summary>
        public static string StartupPath { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // BaseDirectory ends with a backslash. StartupPath keeps it, and InitiSystemSet gets
            // the path with the backslash trimmed off.
            StartupPath = AppDomain.CurrentDomain.BaseDirectory;
            //产品配置(App.config 的 Name), 版本显示于关于/设备管理
            AppCfg cfg = AppCfg.GetAppConfig(AppCommon.ProName);
            CSysMess.Ver = cfg.Ver;
            CSysMess.VerDate = cfg.VerDate;
            CSysMess.IsNetEdition = cfg.Networkedition;
            //设备型号表, 数据库及语言文字
            CSysMess.LoadTables();
            //系统设置(语言, 端口)
            AppCommon.InitiSystemSet(StartupPath.TrimEnd('\\'));

            MainWindow frm = new MainWindow();
            // Application.MainWindow is set before Show, so the application treats this window as
            // its main window.
            this.MainWindow = frm;
            frm.Show();
        }
    }
}
