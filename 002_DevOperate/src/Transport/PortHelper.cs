/*
 * Keeps one shared serial port. OpenComPort replaces it after closing the old one, always with no
 * parity and one stop bit. Failures are logged to the DBConnecting log: opening then returns
 * false, closing just continues.
 */
using System;
using System.IO.Ports;
using AppHelper;
using AppControl;

namespace DevOperate
{
    /// <summary>
    /// 串口管理：DataSend 通过 ComPort 收发数据帧
    /// </summary>
    public class PortHelper
    {
        /// <summary>
        /// 当前串口（未打开时 IsOpen 为 false）
        /// </summary>
        public static MySerialPort ComPort = new MySerialPort();

        /// <summary>
        /// 打开串口，成功返回 true
        /// </summary>
        public static bool OpenComPort(string portName, int baudRate, int dataBits)
        {
            try
            {
                // Closing first releases the port before the new object opens it, which matters
                // when reopening the same port name.
                CloseComPort();
                ComPort = new MySerialPort();
                ComPort.PortName = portName;
                ComPort.BaudRate = baudRate;
                ComPort.DataBits = dataBits;
                ComPort.Parity = Parity.None;
                ComPort.StopBits = StopBits.One;
                ComPort.Open();
                // If Open throws, ComPort still holds the new unopened object, so later IsOpen
                // checks see false.
                return ComPort.IsOpen;
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, err);
                return false;
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public static void CloseComPort()
        {
            try
            {
                if (ComPort.IsOpen)
                    ComPort.Close();
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }
    }
}
