/*
 * Declares Win32 imports for memory status and window handling, plus InternalMemoryStatus, which
 * takes a memory snapshot once at construction. The snapshot comes from GlobalMemoryStatusEx when
 * the OS major version is 5 or higher and that call succeeds. Otherwise it comes from the older
 * GlobalMemoryStatus, whose pointer-sized fields are widened into the same 64-bit structure. The
 * properties only read that stored snapshot; Logger.SystemInfo uses the two physical-memory
 * values.
 */
using System;
using System.Runtime.InteropServices;

namespace NorvaLia
{
    //===============================================================================
    /// <summary>
    /// Provides native methods returning system memory status.
    /// </summary>
    public class NativeMethods
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so its members are used
        /// statically.
        /// </summary>
        private NativeMethods () { }

        //struct for holding system memory data
        [StructLayout (LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MEMORYSTATUS
        {
            /// <summary>
            /// The size fields are UIntPtr so the layout follows the process bitness: 4 bytes each
            /// in a 32-bit process and 8 in a 64-bit one.
            /// </summary>
            public uint dwLength;
            public uint dwMemoryLoad;
            public UIntPtr dwTotalPhys;
            public UIntPtr dwAvailPhys;
            public UIntPtr dwTotalPageFile;
            public UIntPtr dwAvailPageFile;
            public UIntPtr dwTotalVirtual;
            public UIntPtr dwAvailVirtual;
        }
        //external kernel32.dll methods for the structs
        [DllImport ( "kernel32.dll")]
        public static extern void GlobalMemoryStatus(ref MEMORYSTATUS meminfo);

        /// <summary>
        /// Fixed 64-bit fields; with two 4-byte fields and seven 8-byte ones, the struct is 64
        /// bytes.
        /// </summary>
        [StructLayout (LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public UInt32 dwMemoryLoad;
            public UInt64 ullTotalPhys;
            public UInt64 ullAvailPhys;
            public UInt64 ullTotalPageFile;
            public UInt64 ullAvailPageFile;
            public UInt64 ullTotalVirtual;
            public UInt64 ullAvailVirtual;
            public UInt64 ullAvailExtendedVirtual;

            /// <summary>
            /// GlobalMemoryStatusEx expects dwLength to hold the struct size before the call, so
            /// Init must run first.
            /// </summary>
            public void Init ()
            {
                dwLength = (uint) Marshal.SizeOf (typeof (MEMORYSTATUSEX));
            }
        }

        [DllImport ("Kernel32.dll")]
        [return: MarshalAs (UnmanagedType.Bool)]
        public static extern bool GlobalMemoryStatusEx ([In, Out] ref MEMORYSTATUSEX lpBuffer);

        [DllImport ("user32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr FindWindow (string lpClassName, string lpWindowName);

        /// <summary>
        /// The top-level window of the class as an owner for Show, or null when there is none.
        /// </summary>
        public static System.Windows.Forms.IWin32Window FindWindow (string className)
        {
            // A null window name matches any title, so the first top-level window found for the
            // class is used.
            IntPtr hWnd = FindWindow (className, null);
            return hWnd == IntPtr.Zero ? null : new WindowHandle (hWnd);
        }

        /// <summary>
        /// Minimal wrapper that exposes a raw handle through IWin32Window.
        /// </summary>
        class WindowHandle : System.Windows.Forms.IWin32Window
        {
            public WindowHandle (IntPtr hWnd) { Handle = hWnd; }
            public IntPtr Handle { get; private set; }
        }

        [DllImport ("user32.dll")]
        [return: MarshalAs (UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow (IntPtr hWnd);

        [DllImport ("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage (IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport ("user32.dll")]
        public static extern IntPtr GetParent (IntPtr hWnd);

        [DllImport ("user32.dll")]
        public static extern IntPtr GetOpenClipboardWindow ();

        [DllImport ("user32.dll")]
        public static extern uint GetWindowThreadProcessId (IntPtr hWnd, out int lpdwProcessId);

        [DllImport ("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateWindowEx (uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle,
            int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

    }

    //========================================================================================
    /// <summary>
    /// Handle System memory. http://stackoverflow.com/questions/105031/how-do-you-get-total-amount-of-ram-the-computer-has
    /// </summary>
    internal class InternalMemoryStatus
    {
        NativeMethods.MEMORYSTATUSEX m_MemStatEx;

        //.........................................................................................
        public InternalMemoryStatus ()
        {
            // OS versions below 5 skip the extended call and go straight to the fallback.
            bool OK = System.Environment.OSVersion.Version.Major >= 5;
            m_MemStatEx = new NativeMethods.MEMORYSTATUSEX ();
            if (OK)
            {
                m_MemStatEx.Init ();
                // A failed extended call also falls back to the older call.
                if (!NativeMethods.GlobalMemoryStatusEx (ref m_MemStatEx))
                    OK = false;
            }
            if (!OK)
            {
                // Only the six size fields are copied; dwMemoryLoad and ullAvailExtendedVirtual
                // keep their earlier values, which are zero unless the extended call wrote them.
                NativeMethods.MEMORYSTATUS memstat = new NativeMethods.MEMORYSTATUS ();
                NativeMethods.GlobalMemoryStatus (ref memstat);
                m_MemStatEx.ullTotalPhys = memstat.dwTotalPhys.ToUInt64 ();
                m_MemStatEx.ullAvailPhys = memstat.dwAvailPhys.ToUInt64 ();
                m_MemStatEx.ullTotalPageFile = memstat.dwTotalPageFile.ToUInt64 ();
                m_MemStatEx.ullAvailPageFile = memstat.dwAvailPageFile.ToUInt64 ();
                m_MemStatEx.ullTotalVirtual = memstat.dwTotalVirtual.ToUInt64 ();
                m_MemStatEx.ullAvailVirtual = memstat.dwAvailVirtual.ToUInt64 ();
            }
        }

        //.........................................................................................
        internal UInt64 AvailablePhysicalMemory
        {
            // Returns the value captured at construction; create a new instance to get current
            // figures.
            get
            {
                return m_MemStatEx.ullAvailPhys;
            }
        }

        //.........................................................................................
        internal UInt64 AvailableVirtualMemory
        {
            get
            {
                return m_MemStatEx.ullAvailVirtual;
            }
        }

        //.........................................................................................
        internal UInt64 TotalPhysicalMemory
        {
            get
            {
                return m_MemStatEx.ullTotalPhys;
            }
        }

        //.........................................................................................
        internal UInt64 TotalVirtualMemory
        {
            get
            {
                return m_MemStatEx.ullTotalVirtual;
            }
        }
    }
}
