/*
 * Declares the user32 calls and interop structs for reading and moving the cursor and for
 * synthesizing key and mouse events through SendInput. INPUT is a type tag followed by INPUTUNION,
 * whose mouse and keyboard members overlap at offset 0, so one struct carries either kind of
 * event, and the member that is filled must match type.
 */
using System;
using System.Runtime.InteropServices;

namespace WpfApp.Operation
{
    /// <summary>
    /// user32 键盘/鼠标输入
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern short VkKeyScan(char ch);

        [DllImport("user32.dll")]
        internal static extern int MapVirtualKey(int wCode, int wMapType);

        /// <summary>
        /// Takes a single INPUT by ref, so nInputs must be 1. cbSize must equal
        /// Marshal.SizeOf(typeof(INPUT)) or the call fails. SetLastError lets
        /// Marshal.GetLastWin32Error explain a 0 return.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern uint SendInput(uint nInputs, ref INPUT pInputs, int cbSize);

        [DllImport("user32.dll")]
        internal static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        internal static extern bool SetCursorPos(int x, int y);

        [StructLayout(LayoutKind.Sequential)]
        internal struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct INPUT
        {
            public int type;
            public INPUTUNION union;
        }

        /// <summary>
        /// 鼠标项最大, 决定 INPUT 的大小
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct INPUTUNION
        {
            [FieldOffset(0)]
            public MOUSEINPUT mouseInput;
            [FieldOffset(0)]
            public KEYBDINPUT keyboardInput;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int mouseData;
            public int dwFlags;
            public int time;
            /// <summary>
            /// IntPtr makes the layout depend on the process: in 64-bit the union starts at offset
            /// 8 and INPUT is 40 bytes, in 32-bit it starts at 4 and INPUT is 28 bytes.
            /// </summary>
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct KEYBDINPUT
        {
            public short wVk;
            public short wScan;
            public int dwFlags;
            public int time;
            public IntPtr dwExtraInfo;
        }
    }
}
