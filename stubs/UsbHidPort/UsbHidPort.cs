// Stand-in for the outside USB HID library (UsbHidPort / SpecifiedDevice) that UsbControl uses.
// There is no USB device here: the "device" is stubs/DeviceStandIn, reached over a loopback TCP
// socket on UsbHidPort.StandInPort. Written data go out as 64-byte reports (zero padded), and
// every 64-byte report the stand-in sends back is raised as DataRecieved.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Net.Alrovan;

namespace JalriMex
{
    public class UsbHidPort
    {
        /// <summary>Loopback port of the device stand-in (a setting).</summary>
        public static int StandInPort = 47100;
        public const int ReportSize = 64;

        public int VendorId { get; set; }
        public int ProductId { get; set; }
        public int PreferredInterface { get; set; }
        public SpecifiedDevice SpecifiedDevice { get; private set; }

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;

        /// <summary>Opens the device if the stand-in answers; SpecifiedDevice is null otherwise.</summary>
        public void CheckDevicePresent()
        {
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(IPAddress.Loopback, StandInPort);
                client.NoDelay = true;
                SpecifiedDevice = new SpecifiedDevice(client);
            }
            catch (SocketException)
            {
                client.Close();
                SpecifiedDevice = null;
            }
        }
    }

    public class SpecifiedDevice : IDisposable
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        bool disposed;

        public event DataRecievedEventHandler DataRecieved;
        public event EventHandler OnDeviceRemoved;

        internal SpecifiedDevice(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
            Thread reader = new Thread(Read);
            reader.IsBackground = true;
            reader.Start();
        }

        public void WriteData(byte[] data)
        {
            for (int i = 0; i < data.Length; i += UsbHidPort.ReportSize)
            {
                byte[] report = new byte[UsbHidPort.ReportSize];
                Array.Copy(data, i, report, 0, Math.Min(UsbHidPort.ReportSize, data.Length - i));
                stream.Write(report, 0, report.Length);
            }
        }

        void Read()
        {
            try
            {
                while (true)
                {
                    byte[] report = new byte[UsbHidPort.ReportSize];
                    int got = 0;
                    while (got < report.Length)
                    {
                        int n = stream.Read(report, got, report.Length - got);
                        if (n <= 0)
                            throw new System.IO.IOException("device closed");
                        got += n;
                    }
                    if (DataRecieved != null)
                        DataRecieved(this, new DataRecievedEventArgs(report));
                }
            }
            catch (Exception)
            {
                if (!disposed && OnDeviceRemoved != null)
                    OnDeviceRemoved(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            disposed = true;
            client.Close();
        }
    }
}

namespace Net.Alrovan
{
    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);

    public class DataRecievedEventArgs : EventArgs
    {
        public byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }
}
