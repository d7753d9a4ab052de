using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel;
using System.Windows.Input;

namespace WpfApp.Operation
{
    /// <summary>
    /// 键盘操作类
    /// </summary>
    public static class KeyboardOpr
    {
        /// <summary>
        /// Keys sent with the extended-key flag (value 1). They share scan codes with keypad or
        /// left-hand keys, so a key left out of this list reaches the target as that other key.
        /// </summary>
        private static readonly Key[] ExtendedKeys = 
        { 
            Key.RightAlt,     Key.RightCtrl,   Key.NumLock, 
            Key.Insert,       Key.Delete,      Key.Home,
            Key.End,          Key.Prior,       Key.Next,        
            Key.Up,           Key.Down,        Key.Left,
            Key.Right,        Key.Apps,        Key.RWin,
            Key.LWin 
        };

        /// <summary>
        /// Press key down
        /// </summary>
        /// <param name="key"></param>
        public static void Press(Key key)
        {
            SendKeyboardInput(key, true);
        }

        /// <summary>
        /// Release key up
        /// </summary>
        /// <param name="key"></param>
        public static void Release(Key key)
        {
            SendKeyboardInput(key, false);
        }

        public static void Reset()
        {
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                // Only keys currently reported down are released, so keys already up get no extra
                // key-up. Key.None is skipped because it is not a real key.
                if (k != Key.None && (Keyboard.GetKeyStates(k) & KeyStates.Down) > 0)
                   Release(k);
            }
        }

        /// <summary>
        /// Simulates a key-press of a key with no modifier keys.
        /// </summary>
        /// <param name="key">The key to simulate.</param>
        public static void Type(Key key)
        {
            Press(key);
            Release(key);
        }

        /// <summary>
        /// Simulates a key-press of the specified characters.
        /// </summary>
        /// <param name="text">The characters to simulate</param>
        public static void Type(string text)
        {

            // VkKeyScan puts the virtual key in the low byte and the modifier state in the high
            // byte. For example, 'A' gives 0x0141: bit 0x0100 means Shift and 0x41 is the key.
            // Only Shift is applied; other modifier bits are dropped.
            foreach (char ch in text)
            {
                // Translate the character into a virtual key
                var virtualKey = NativeMethods.VkKeyScan(ch);
                // Check if the shift-key is pressed
                bool shift = (virtualKey & 0x0100) == 0x0100;
                // Strip it from virtual key
                Key key = KeyInterop.KeyFromVirtualKey(virtualKey & 0xFF);
                if (shift)
                    // Type the key with shift down
                    Type(key, Key.LeftShift);
                else
                    //Type the key with no modifiers
                    Type(key);
            }
        }

        /// <summary>
        /// Types a chord - i.e. multiple keys at the same time.
        /// </summary>
        /// <param name="key">The key to simulate.</param>
        /// <param name="modifierKeys">Modifier keys.</param>
        private static void Type(Key key, params Key[] modifierKeys)
        {
            // Press modifier keys in order
            foreach (Key modifierKey in modifierKeys)
                Press(modifierKey);
            // Press the key
            Type(key);
            // Release modifier keys in reverse order
            foreach (Key modifierKey in modifierKeys.Reverse())
                Release(modifierKey);
        }

        
        /// <summary>
        /// Simulates a key press or release using SendInput.
        /// </summary>
        /// <param name="key">The key to simulate.</param>
        /// <param name="press"><c>true</c> to simulate a key press, <c>false</c> to simulate a key release.</param>
        [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
        static void SendKeyboardInput(Key key, bool press)
        {
            PermissionSet ps = new PermissionSet(PermissionState.Unrestricted);
            ps.Demand();

            // Simulate a key press
            NativeMethods.INPUT input = new NativeMethods.INPUT();
            input.type = 1;// NativeMethods.INPUT_KEYBOARD
            input.union.keyboardInput.wVk = (short)KeyInterop.VirtualKeyFromKey(key);
            // Retrieve the scan code
            input.union.keyboardInput.wScan =
                (short)NativeMethods.MapVirtualKey(input.union.keyboardInput.wVk, 0 /*MAPVK_VK_TO_VSC*/);
            // Flag values: 8 is scan code, 2 is key up, 1 is extended. With the scan-code flag
            // set, the receiver reads wScan instead of wVk. When no scan code maps, wScan is 0 and
            // the virtual key is sent instead.
            int dwFlags = 0;
            // KEYEVENTF_SCANCODE is used in conjunction with wScan
            if (input.union.keyboardInput.wScan > 0)
                dwFlags |= 8;// NativeMethods.KEYEVENTF_SCANCODE;
            // and release the key on demand
            if (!press)
                dwFlags |= 2;// NativeMethods.KEYEVENTF_KEYUP;
            // Is it extended code?
            if (ExtendedKeys.Contains(key))
                dwFlags |= 1;
            input.union.keyboardInput.dwFlags = dwFlags;
            // A time of 0 lets the system stamp the event itself.
            input.union.keyboardInput.time = 0;
            input.union.keyboardInput.dwExtraInfo = new IntPtr(0);
            // Send it off!
            if (NativeMethods.SendInput(1, ref input, Marshal.SizeOf(input)) == 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }
}
