using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Interop;

namespace PDFConverter.Helper.UACDropHelp
{
    /// <summary>
    /// Lets an elevated window take files dropped from a non-elevated Explorer. Windows' message
    /// filter (UIPI) blocks OLE drag-drop and the drop messages from lower-integrity processes, so
    /// the window lets WM_DROPFILES and the two messages it rides on through, registers itself as
    /// a WM_DROPFILES target and reads the paths from the drop handle in its message hook.
    /// Set HwndSource once the window has a handle, then AddHook; DragDrop is raised after
    /// DropFilePaths has been filled.
    /// </summary>
    public class ElevatedFileDroper
    {
        private const int WM_DROPFILES = 0x0233;
        private const int WM_COPYDATA = 0x004A;
        private const int WM_COPYGLOBALDATA = 0x0049;
        private const uint MSGFLT_ALLOW = 1;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ChangeWindowMessageFilterEx(IntPtr hWnd, uint msg, uint action, IntPtr changeFilterStruct);

        [DllImport("shell32.dll")]
        private static extern void DragAcceptFiles(IntPtr hWnd, bool fAccept);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint DragQueryFile(IntPtr hDrop, uint iFile, StringBuilder lpszFile, uint cch);

        [DllImport("shell32.dll")]
        private static extern void DragFinish(IntPtr hDrop);

        private bool _hooked;

        /// <summary>The window's source; its handle is the drop target.</summary>
        public HwndSource HwndSource { get; set; }

        /// <summary>The paths of the last drop.</summary>
        public string[] DropFilePaths { get; private set; } = new string[0];

        public event EventHandler DragDrop;

        public void AddHook()
        {
            if (_hooked || HwndSource == null)
            {
                return;
            }
            var hwnd = HwndSource.Handle;
            ChangeWindowMessageFilterEx(hwnd, WM_DROPFILES, MSGFLT_ALLOW, IntPtr.Zero);
            ChangeWindowMessageFilterEx(hwnd, WM_COPYDATA, MSGFLT_ALLOW, IntPtr.Zero);
            ChangeWindowMessageFilterEx(hwnd, WM_COPYGLOBALDATA, MSGFLT_ALLOW, IntPtr.Zero);
            DragAcceptFiles(hwnd, true);
            HwndSource.AddHook(WndProc);
            _hooked = true;
        }

        public void RemoveHook()
        {
            if (!_hooked || HwndSource == null)
            {
                return;
            }
            HwndSource.RemoveHook(WndProc);
            if (!HwndSource.IsDisposed)
            {
                DragAcceptFiles(HwndSource.Handle, false);
            }
            _hooked = false;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_DROPFILES)
            {
                return IntPtr.Zero;
            }
            var hDrop = wParam;
            try
            {
                // Index 0xFFFFFFFF asks for the number of files; each path is then read into a
                // buffer of its own length plus the terminator.
                var count = DragQueryFile(hDrop, 0xFFFFFFFF, null, 0);
                var paths = new string[count];
                for (uint i = 0; i < count; i++)
                {
                    var length = DragQueryFile(hDrop, i, null, 0);
                    var buffer = new StringBuilder((int)length + 1);
                    DragQueryFile(hDrop, i, buffer, length + 1);
                    paths[i] = buffer.ToString();
                }
                DropFilePaths = paths;
            }
            finally
            {
                DragFinish(hDrop);
            }
            handled = true;
            if (DropFilePaths.Length > 0)
            {
                DragDrop?.Invoke(this, EventArgs.Empty);
            }
            return IntPtr.Zero;
        }
    }
}
