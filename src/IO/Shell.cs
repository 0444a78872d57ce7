/*
 * Sends a file or folder to the Recycle Bin through the Windows shell's SHFileOperation, with no
 * dialogs.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.IO
{
    /// <summary>
    /// A collection of Shell functions such as Send To Recycle bin
    /// </summary>
    public class Shell
    {
        #region Structs
        /// <summary>
        /// Field order and types mirror the native SHFILEOPSTRUCT; CharSet.Auto marshals the
        /// strings as Unicode to match the wide entry point chosen by the DllImport.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public int wFunc;
            public string pFrom;
            public string pTo;
            public short fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }
        #endregion

        #region Methods
        public static bool DeleteToTrash(string path)
        {
            SHFILEOPSTRUCT fileop = new SHFILEOPSTRUCT();
            // pFrom is a list ended by two nulls: the appended '\0' plus the terminator the
            // marshaller adds supplies them.
            fileop.pFrom = path + '\0';
            // FOF_ALLOWUNDO is what sends the file to the Recycle Bin instead of erasing it; the
            // other flags suppress progress, error and confirmation dialogs.
            fileop.fFlags = FOF_SILENT | FOF_NOERRORUI | FOF_ALLOWUNDO | FOF_NOCONFIRMATION;
            fileop.wFunc = FO_DELETE;
            return 0 == SHFileOperation(ref fileop);
        }
        #endregion

        #region PInvoke Externals
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern int SHFileOperation(ref SHFILEOPSTRUCT fileOp);
        #endregion

        #region Constants
        const int FO_DELETE = 3;
        const int FOF_SILENT = 4;
        const int FOF_NOERRORUI = 1024;
        const int FOF_ALLOWUNDO = 64;
        const int FOF_NOCONFIRMATION = 16;
        #endregion
    }
}
