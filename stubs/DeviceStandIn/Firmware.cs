// Device stand-in, firmware update (the device side of FirmwareUpdate.UsbUpdateFrm in 001): takes
// the start / data / end frames (DevOperate.CFunIndex.PL_FUN_FIRMWARE_*), checks each against what
// it has received so far and answers with a status word (0 = taken). Options on the stand-in's
// command line: --flash BYTES (size of its flash, default 1 MB), --fwfile PATH (where a complete,
// verified image is written).
using System;
using System.IO;
using DevOperate;

namespace DeviceStandIn
{
    public static class Firmware
    {
        /// <summary>Status words: 0 taken; the others name what was wrong.</summary>
        public const uint Ok = 0, BadSize = 1, NotStarted = 2, BadPart = 3, BadLength = 4, BadImage = 5;

        static readonly uint flash = 1024 * 1024;
        static readonly string saveTo;

        static uint size, checkSum, parts, next;
        static MemoryStream image;

        static Firmware()
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--flash")
                    flash = uint.Parse(args[i + 1]);
                else if (args[i] == "--fwfile")
                    saveTo = args[i + 1];
            }
        }

        /// <summary>
        /// start: [size][checksum][parts]; data: [part no][length][256 bytes]; end: as start.
        /// </summary>
        public static uint Receive(CFunIndex fun, byte[] d)
        {
            switch (fun)
            {
                case CFunIndex.PL_FUN_FIRMWARE_START:
                    image = null;
                    if (d.Length < 12)
                        return BadLength;
                    size = BitConverter.ToUInt32(d, 0);
                    checkSum = BitConverter.ToUInt32(d, 4);
                    parts = BitConverter.ToUInt32(d, 8);
                    if (size == 0 || size > flash)
                        return BadSize;
                    image = new MemoryStream();
                    next = 0;
                    return Ok;
                case CFunIndex.PL_FUN_FIRMWARE_DATA:
                    if (image == null)
                        return NotStarted;
                    if (d.Length < 8 || BitConverter.ToUInt32(d, 0) != next)
                        return BadPart;
                    uint length = BitConverter.ToUInt32(d, 4);
                    if (length == 0 || 8 + length > d.Length || image.Length + length > size)
                        return BadLength;
                    image.Write(d, 8, (int)length);
                    next++;
                    return Ok;
                default:
                    if (image == null)
                        return NotStarted;
                    byte[] bin = image.ToArray();
                    image = null;
                    uint sum = 0;
                    foreach (byte b in bin)
                        sum += b;
                    if (d.Length < 12 || BitConverter.ToUInt32(d, 0) != size || BitConverter.ToUInt32(d, 8) != parts
                        || bin.Length != size || next != parts || sum != checkSum || BitConverter.ToUInt32(d, 4) != checkSum)
                        return BadImage;
                    if (saveTo != null)
                        File.WriteAllBytes(saveTo, bin);
                    return Ok;
            }
        }
    }
}
