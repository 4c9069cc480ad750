/*
 * Holds Win32 helpers: converting Win32 error codes to HRESULT values, and opening an existing
 * device interface for exclusive read and write, optionally overlapped.
 */
using System;
using Microsoft.Win32.SafeHandles;

using VeldaNix.LibCs;

namespace VeldaNix.PCSC.Bridge.Utils
{
    static class Win32
    {
        #region Constant and struct definitions

        /// <summary>
        /// Zero and negative values pass through unchanged; a positive code keeps its low 16 bits
        /// under 0x80070000, so 5 becomes 0x80070005, which is a negative int.
        /// </summary>
        public static int HResultFromWin32(int win32)
        {
            if (win32 <= 0)
                return win32;
            return (int)(0x80070000 + (win32 & 0xFFFF));
        }

        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        #endregion

        public static bool CreateInterfaceEx(string interfaceName, out SafeFileHandle hInterfacePipe, ref NativeMethods.SECURITY_ATTRIBUTES lpPipeAttributes, NativeMethods.FileAttributes dwMode)
        {
            // Only the overlapped flag is supported
            if ((dwMode & ~NativeMethods.FileAttributes.FILE_FLAG_OVERLAPPED) != 0)
            {
                // Any mode bit other than the overlapped flag is refused before opening: the
                // handle wraps a zero pointer, and the last error reads INVALID_PARAMETER.
                hInterfacePipe = new SafeFileHandle(IntPtr.Zero, true);
                UnsafeNativeMethods.SetLastError((uint)NativeMethods.ERRORS.INVALID_PARAMETER);
                return false;
            }
            // FILE_SHARE_NONE opens the interface exclusively, so another open of the same name
            // fails while this handle is open.
            hInterfacePipe = UnsafeNativeMethods.CreateFile(interfaceName,
                NativeMethods.FileAccess.GENERIC_WRITE | NativeMethods.FileAccess.GENERIC_READ,
                NativeMethods.FileShare.FILE_SHARE_NONE,
                ref lpPipeAttributes,
                NativeMethods.CreationDisposition.OPEN_EXISTING,
                NativeMethods.FileAttributes.FILE_ATTRIBUTE_NORMAL | dwMode,
                IntPtr.Zero);

            // On failure, the invalid handle is still handed back through the out parameter along
            // with false.
            if (hInterfacePipe.IsInvalid)
            {
                Logger.Fatal("Failed to open pipe {0}, error {1}", interfaceName, SafeNativeMethods.GetLastError());
                return false;
            }
            return true;
        }

    }
}
