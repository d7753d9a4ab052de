/*
 * Simulates mouse input and reads or moves the cursor through Win32 calls in NativeMethods.
 * Positions are screen pixels.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace WpfApp.Operation
{
    /// <summary>
    /// 鼠标操作类
    /// </summary>
    public static class MouseOpr
    {
        /// <summary>
        /// 在当前位置模拟一次点击(按下并松开)
        /// </summary>
        public static void Click(MouseButton button)
        {
            int down = 0x0002, up = 0x0004;//MOUSEEVENTF_LEFTDOWN/LEFTUP
            // Right and middle buttons use their own pair of down and up flags, and any other
            // button falls back to the left pair.
            if (button == MouseButton.Right) { down = 0x0008; up = 0x0010; }
            else if (button == MouseButton.Middle) { down = 0x0020; up = 0x0040; }
            // Down and up are sent as two separate SendInput calls.
            SendMouseInput(down);
            SendMouseInput(up);
        }

        /// <summary>
        /// 屏幕坐标(像素)
        /// </summary>
        public static System.Drawing.Point GetCursorPos()
        {
            NativeMethods.POINT pt;
            NativeMethods.GetCursorPos(out pt);
            return new System.Drawing.Point(pt.X, pt.Y);
        }

        public static System.Windows.Point GetCursorWpfPos()
        {
            System.Drawing.Point pt = GetCursorPos();
            // The pixel values are copied as they are, so the result is in screen pixels, not WPF
            // device-independent units.
            return new System.Windows.Point(pt.X, pt.Y);
        }

        public static void MoveTo(System.Drawing.Point point)
        {
            NativeMethods.SetCursorPos(point.X, point.Y);
        }

        private static void SendMouseInput(int flags)
        {
            NativeMethods.INPUT input = new NativeMethods.INPUT();
            input.type = 0;// INPUT_MOUSE
            // No move flag is set and dx and dy stay 0, so the event happens where the cursor
            // already is.
            input.union.mouseInput.dwFlags = flags;
            // SendInput returns the number of events inserted, so 0 means it failed and the last
            // Win32 error is thrown.
            if (NativeMethods.SendInput(1, ref input, Marshal.SizeOf(input)) == 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }
}
