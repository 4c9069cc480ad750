/*
 * Declares the kernel32 imports and flag values used to open the driver's device interface by path
 * and to run overlapped reads, writes and IOCTLs on it. NativeMethods holds the structure and
 * enums, and the other two classes hold the imports. ReadFile, WriteFile and DeviceIoControl take
 * raw byte and NativeOverlapped pointers, so callers need unsafe code and must keep buffers pinned
 * until each overlapped operation completes.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;


namespace VeldaNix.PCSC.Bridge.Utils
{
    /// <summary>
    /// kernel32 types used to reach the driver's interface
    /// </summary>
    static class NativeMethods
    {
        /// <summary>
        /// Sequential layout keeps the fields in the order of the Win32 SECURITY_ATTRIBUTES
        /// structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public int bInheritHandle;
        }

        [Flags]
        public enum FileAttributes : uint
        {
            FILE_ATTRIBUTE_NORMAL = 0x00000080,
            /// <summary>
            /// With this flag, reads, writes and IOCTLs on the handle become asynchronous and each
            /// needs a NativeOverlapped.
            /// </summary>
            FILE_FLAG_OVERLAPPED = 0x40000000
        }

        [Flags]
        public enum FileAccess : uint
        {
            GENERIC_WRITE = 0x40000000,
            /// <summary>
            /// 0x80000000 fits only because the enum's underlying type is uint.
            /// </summary>
            GENERIC_READ = 0x80000000
        }

        [Flags]
        public enum FileShare : uint
        {
            /// <summary>
            /// A share mode of zero makes the open exclusive, so other opens of the device fail
            /// while the handle is held.
            /// </summary>
            FILE_SHARE_NONE = 0x00000000
        }

        public enum CreationDisposition : uint
        {
            /// <summary>
            /// The open fails when the device path does not exist, instead of creating anything.
            /// </summary>
            OPEN_EXISTING = 3
        }

        public enum ERRORS : uint
        {
            INVALID_PARAMETER = 87
        }
    }

    static class SafeNativeMethods
    {
        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();
    }

    static class UnsafeNativeMethods
    {
        /// <summary>
        /// CharSet.Unicode selects CreateFileW, which accepts the \\?\ device paths built in
        /// BridgeDriverSide.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateFile(string lpFileName, NativeMethods.FileAccess dwDesiredAccess, NativeMethods.FileShare dwShareMode,
            ref NativeMethods.SECURITY_ATTRIBUTES lpSecurityAttributes, NativeMethods.CreationDisposition dwCreationDisposition,
            NativeMethods.FileAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// The byte-count parameter is an IntPtr so it can be IntPtr.Zero, which Win32 allows when
        /// an overlapped structure is passed.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern unsafe bool ReadFile(SafeFileHandle hFile, byte* lpBuffer, uint nNumberOfBytesToRead, IntPtr lpNumberOfBytesRead, NativeOverlapped* lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern unsafe bool WriteFile(SafeFileHandle hFile, byte* lpBuffer, uint nNumberOfBytesToWrite, IntPtr lpNumberOfBytesWritten, NativeOverlapped* lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern unsafe bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, byte* lpInBuffer, uint nInBufferSize,
            byte* lpOutBuffer, uint nOutBufferSize, IntPtr lpBytesReturned, NativeOverlapped* lpOverlapped);

        /// <summary>
        /// With IntPtr.Zero as lpOverlapped, every pending I/O that this process issued on the
        /// handle is cancelled.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CancelIoEx(SafeFileHandle hFile, IntPtr lpOverlapped);

        [DllImport("kernel32.dll")]
        public static extern void SetLastError(uint dwErrCode);

        /// <summary>
        /// CTL_CODE(FILE_DEVICE_SMARTCARD, function, METHOD_BUFFERED, FILE_ANY_ACCESS)
        /// </summary>
        public static uint Code(uint function)
        {
            const uint FILE_DEVICE_SMARTCARD = 0x31;
            // METHOD_BUFFERED and FILE_ANY_ACCESS are both zero, so only the device type and
            // function remain. For function 3500: 0x31 << 16 is 0x310000 and 3500 << 2 is 0x36B0,
            // giving 0x3136B0.
            return (FILE_DEVICE_SMARTCARD << 16) | (function << 2);
        }
    }
}
