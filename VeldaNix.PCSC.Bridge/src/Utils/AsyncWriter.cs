/*
 * Sends data to a device handle one overlapped operation at a time, using WriteFile or
 * DeviceIoControl as chosen at construction. OnDataToWrite waits on m_Flushed until the previous
 * operation has completed, copies the data into the shared buffer and calls DoWriteOperation,
 * which resets m_Flushed and issues the call. The matching completion callback logs the result,
 * clears Length on success or on a closing error, and sets m_Flushed again in its finally block.
 * Dispose cancels outstanding I/O, waits for that completion, then closes the handle and drops the
 * buffer, which marks the object disposed.
 */
using System;
using System.Threading;
using Microsoft.Win32.SafeHandles;

using VeldaNix.LibCs;


namespace VeldaNix.PCSC.Bridge.Utils
{
    // Utility methods for async Deviceiocontrol.
    class AsyncWriter : IDisposable
    {
        Logger logger;

        /// <summary>
        /// Both properties expose the single write buffer and its pending length; Buffer returns
        /// the same array that serves as the lock object.
        /// </summary>
        protected byte[] Buffer { get { return m_Buffer; } }
        protected int Length { get { return m_Length; } set { m_Length = value; } }

        /// <summary>
        /// Starts signalled, meaning no write is in flight; it is reset when an operation is issued
        /// and set by its completion callback.
        /// </summary>
        private ManualResetEvent m_Flushed = new ManualResetEvent(true);
        private SafeFileHandle m_StreamHandle;
        private byte[] m_Buffer = new byte[65564];
        private int m_Length;
        /// <summary>
        /// Selects both the call used for sending and the completion callback that handles it.
        /// </summary>
        private bool m_DeviceIOControl;

        public AsyncWriter(string deviceFriendlyName, SafeFileHandle streamHandle, bool deviceIoControl, Logger parentLogger = null)
        {
            this.logger = new Logger(parentLogger, this, deviceFriendlyName);
            this.logger.level = Library.Debug ? Logger.Level.Debug : Logger.Level.Warning;

            m_StreamHandle = streamHandle;
            // Only DeviceIoControl mode binds the handle to the thread pool in this constructor.
            if (deviceIoControl)
                ThreadPool.BindHandle(m_StreamHandle);

            m_DeviceIOControl = deviceIoControl;
        }

        //waits with WaitOne until the previous write has completed
        public void OnDataToWrite(byte[] buffer, int offset, int count)
        {
            // On a closed handle the data is dropped and Length cleared, with no error returned to
            // the caller.
            if (!m_StreamHandle.IsClosed)
            {
                lock (Buffer) // on peut lire en même temps qu'écrire
                {
                    m_Flushed.WaitOne(); // The buffer is not filled again while the driver still reads it
                    // count must fit the 65564-byte buffer, otherwise Array.Copy throws before
                    // anything is sent.
                    Array.Copy(buffer, offset, m_Buffer, 0, count);
                    this.Length = count;
                    // DoWriteOperation takes the same lock again, which Monitor allows on the same
                    // thread, so the copy and the issue happen under one hold.
                    DoWriteOperation();
                }
            }
            else
            {
                this.Length = 0;
            }
        }

        public unsafe void DoWriteOperation()
        {
            bool retVal;

            NativeOverlapped* writeOp;
            //The mutex verify if there is a read operation between NativeOverlapped initialisation and ReadFile
            lock (m_Buffer)
            {
                // Returning before Reset keeps m_Flushed signalled, so an empty request never
                // blocks the next writer.
                if (this.Length == 0) return; // Since the task is async. This can maybe be done after m_Flushed.WaitOne();
                m_Flushed.Reset(); // Set again once the write has completed
                // Pack pins m_Buffer for the driver and binds the completion callback; the two
                // branches differ only in which callback they bind.
                if (m_DeviceIOControl)
                {
                    Overlapped ovl = new Overlapped();
                    //Créer une tache asynchrone de DeviceIoControl;
                    writeOp = ovl.Pack(DeviceIoCompletionCallback, m_Buffer);
                }
                else
                {
                    Overlapped ovl = new Overlapped();
                    //Créer une tache asynchrone de writefile;
                    writeOp = ovl.Pack(WriteCompletionCallback, m_Buffer);
                }

                fixed (byte* bindingsForPinningLocal = m_Buffer)
                {
                    if (m_DeviceIOControl)
                    {
                        // The data goes in as the input buffer, with no output buffer, under the
                        // control code built by UnsafeNativeMethods.Code.
                        uint IOCTL_SEND_TO_DRIVER = UnsafeNativeMethods.Code(3499);
                        retVal = UnsafeNativeMethods.DeviceIoControl(
                          m_StreamHandle, IOCTL_SEND_TO_DRIVER,
                          bindingsForPinningLocal, (uint)this.Length,
                          null, 0, IntPtr.Zero, writeOp);
                    }
                    else
                    {
                        retVal = UnsafeNativeMethods.WriteFile(m_StreamHandle, bindingsForPinningLocal, (uint)this.Length, IntPtr.Zero, writeOp);
                    }
                }
            }
            if (!retVal)
            {
                int iError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                if (iError != 997) // 997 = IO PENDING ne doit pas être affiché comme une erreur
                {
                    // Other immediate failures run the matching callback directly with zero bytes,
                    // so m_Flushed is set and the overlapped freed just as for an asynchronous
                    // completion.
                    if (m_DeviceIOControl)
                    {
                        DeviceIoCompletionCallback((uint)iError, 0, writeOp);
                    }
                    else
                    {
                        WriteCompletionCallback((uint)iError, 0, writeOp);
                    }
                }
            }
        }

        //IOCompletionCallback fonction appelée à la fin de WriteFile dans DoWriteOperation
        unsafe private void WriteCompletionCallback(uint errorCode, uint numBytes, NativeOverlapped* nativeOverlapped)
        {
            try
            {
                // Process write
                if (errorCode == 0)
                {
                    // Success only logs the sent bytes and clears Length; a zero-byte success
                    // leaves Length unchanged.
                    if (numBytes > 0)
                    {
                        byte[] cmde = new byte[numBytes];
                        Array.Copy(Buffer, 0, cmde, 0, numBytes);
                        logger.debug("(sent to driver) {0}", BinConvert.ToHex(cmde));
                        this.Length = 0;
                    }
                }
                else
                {
                    // For these codes the handle is closed and Length cleared; any other error is
                    // only logged, and Length keeps the unsent count.
                    if (errorCode == 109 ||
                       errorCode == 6 ||
                       errorCode == 995 //The I/O operation has been aborted because of either a thread exit or an application request.
                       )
                    {
                        m_StreamHandle.Close();
                        this.Length = 0;
                        m_Flushed.Set();
                        logger.trace("(write completion) close after error {0}", errorCode);
                    }
                    else
                    {
                        logger.error("(write completion) error {0}", errorCode);
                    }
                }
            }
            finally
            {
                // Setting m_Flushed in finally releases the next OnDataToWrite or Dispose,
                // whatever happened above.
                Overlapped.Free(nativeOverlapped);
                m_Flushed.Set();
            }
        }

        //IOCompletionCallback fonction appelée à la fin de DeviceIoControl dans DoWriteOperation
        unsafe private void DeviceIoCompletionCallback(uint errorCode, uint numBytes, NativeOverlapped* nativeOverlapped)
        {
            try
            {
                // Process write DeviceIOControl
                if (errorCode == 0)
                {
                    if (numBytes > 0)
                    {
                        byte[] cmde = new byte[numBytes];
                        Int32 len = 0;
                        Array.Copy(Buffer, 0, cmde, 0, numBytes);
                        // len is the size the completed data should have, byte 9 plus 18; numBytes
                        // 20 with byte 9 equal to 2 gives len 20, which passes the check below.
                        // With 10 bytes or fewer, len stays 0 and the check passes.
                        if (numBytes > 10)
                        {
                            len = cmde[9];
                            len += 18;
                        }
                        if (numBytes >= len)
                        {
                            logger.debug("(device io completion) {0}", BinConvert.ToHex(cmde));
                            // The first eight bytes must equal a fixed value, and then bytes 8 to
                            // 15 must equal one of two accepted values; Length is cleared in both
                            // inner branches but left as it was when the first value differs.
                            Int64 retval = BitConverter.ToInt64(cmde, 0);
                            if (retval == 2147451728)
                            {
                                retval = BitConverter.ToInt64(cmde, 8);
                                if (retval == 592 || retval == 336)
                                {
                                    this.Length = 0;
                                    if (numBytes > len)
                                        logger.debug("(device io completion) length of buffer is {0}, header says {1}", numBytes, len);
                                }
                                else
                                {
                                    this.Length = 0;
                                    logger.debug("(device io completion) invalid header {0}", BinConvert.ToHex(cmde, 8, 8));
                                }
                            }
                            else
                            {
                                logger.debug("(device io completion) error code {0}", BinConvert.ToHex(cmde, 8));
                            }
                        }
                        else
                        {
                            logger.debug("(device io completion) error numbytes less {0}", BinConvert.ToHex(cmde));
                        }
                        m_Flushed.Set();
                    }
                }
                else
                {
                    if (errorCode == 109 ||
                       errorCode == 6 ||
                       errorCode == 995 //The I/O operation has been aborted because of either a thread exit or an application request.
                       )
                    {
                        logger.trace("(device io completion) close after error {0}", errorCode);
                        m_StreamHandle.Close();
                        this.Length = 0;
                        m_Flushed.Set();
                    }
                    else
                    {
                        logger.error("(device io completion) error {0}", errorCode);
                    }
                }
            }
            finally
            {
                Overlapped.Free(nativeOverlapped);
                m_Flushed.Set();
            }
        }

        /// <summary>
        /// Only the disposing path releases anything; a false argument cancels and closes nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                //For some reason, DeviceIOControl still process a read even if the communication break
                try { UnsafeNativeMethods.CancelIoEx(m_StreamHandle, System.IntPtr.Zero); }
                catch { }
                m_Flushed.WaitOne(); // The cancelled write has come back, so no callback sets the event after this
                m_Flushed.Dispose();
                m_StreamHandle.Close();
                // A null buffer is what IsDisposed tests, so it is set last, and a second Dispose
                // then skips everything.
                m_Buffer = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected bool IsDisposed
        {
            get { return m_Buffer == null; }
        }
    }
}
