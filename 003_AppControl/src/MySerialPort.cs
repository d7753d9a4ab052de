/*
 * Before the standard SerialPort disposal, MySerialPort disposes SerialPort's private internal
 * stream itself and discards any exception that throws.
 */
using System.IO;
using System.IO.Ports;
using System.Reflection;

namespace AppControl
{
    /// <summary>
    ///解决标准<see cref="SerialPort"/>关闭发生异常的问题
    /// </summary>
    public class MySerialPort:SerialPort
    {
        public MySerialPort()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Reads SerialPort's non-public instance field internalSerialStream by reflection; it
            // is null when no stream is held.
            Stream serialStream = (Stream)typeof(SerialPort).GetField("internalSerialStream", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
            if (serialStream != null)
            {
                // Any exception from closing the stream is swallowed, so base.Dispose always runs
                // afterwards.
                try
                {
                    serialStream.Dispose();
                }
                catch
                {
                }
            }
            base.Dispose(disposing);
        }
    }
}
