using System;
using System.Runtime.InteropServices;

namespace Utility
{
    /// <summary>
    /// The user32 calls and types of the WM_COPYDATA exchange with the desktop program.
    /// </summary>
    public class Win32API
    {
        public const int WM_COPYDATA = 0x004A;

        // lpData points to cbData bytes that the receiver copies before SendMessage returns
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SendMessage", SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
    }
}
