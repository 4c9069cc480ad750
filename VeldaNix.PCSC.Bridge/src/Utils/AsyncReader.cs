/*
 * Runs a loop of overlapped reads on a device handle and passes each received frame to
 * DataReceived subscribers. The constructor binds the handle to the thread pool and issues the
 * first ReadFile. When a read completes, ReadCompletionCallback records the byte count through
 * WriteBuffer, and OnDataReceived checks the frame with filter_read_data and raises DataReceived.
 * The callback then blocks until GoToNextRead is called before issuing the next read, so reads
 * alternate with the caller's replies. A read error closes the handle and raises OffReceived,
 * while Dispose cancels pending I/O and releases a blocked callback so the loop ends.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using VeldaNix.LibCs;
using Microsoft.Win32.SafeHandles;


namespace VeldaNix.PCSC.Bridge.Utils
{
    class AsyncReader : IDisposable
    {
        private readonly Logger logger;

        public event EventHandler DataReceived;
        public event EventHandler OffReceived;
        /// <summary>
        /// Auto-reset, so each GoToNextRead lets one waiting callback start one more read; a Set
        /// with no waiter is kept until the next wait.
        /// </summary>
        AutoResetEvent writeEventDone = new AutoResetEvent(false);

        private SafeFileHandle m_StreamHandle;
        /// <summary>
        /// Receives each read whole, with m_Length holding how many bytes the current read filled;
        /// the array is also the lock object shared by WriteBuffer and OnDataReceived.
        /// </summary>
        private byte[] m_Buffer = new byte[65564];
        private int m_Length;
        private byte[] previousBuffer; // Add to clean the communication
        private bool disposed = false;


        public AsyncReader(string deviceFriendlyName, SafeFileHandle streamHandle, Logger parentLogger = null)
        {
            this.logger = new Logger(parentLogger, this, deviceFriendlyName);
            this.logger.level = Library.Debug ? Logger.Level.Debug : Logger.Level.Warning;

            m_StreamHandle = streamHandle;
            // Binding makes completions of reads on this handle run ReadCompletionCallback on a
            // thread-pool I/O thread. The first read starts before the constructor returns, and a
            // frame that arrives while no DataReceived handler is attached is not delivered.
            ThreadPool.BindHandle(m_StreamHandle);
            DoReadOperation();
        }


        //Faire en sorte que les lecture attende les écriture
        public void GoToNextRead()
        {
            if (Library.Debug)
            {
                logger.debug("(go to next read)");
            }
            // After Dispose the event may be disposed and null, so the disposed flag guards both
            // Set and WaitOne.
            if (!disposed)
                writeEventDone.Set();
        }

        private void WaitEndOfWrite()
        {
            if (Library.Debug)
            {
                logger.debug("(wait end of write)");
            }
            if (!disposed)
                writeEventDone.WaitOne();
        }

        private unsafe void DoReadOperation()
        {
            // Pack binds ReadCompletionCallback to this operation and pins m_Buffer until
            // Overlapped.Free runs in the callback, so the buffer stays in place while the driver
            // fills it.
            Overlapped overLapped = new Overlapped();
            NativeOverlapped* readOp;

            //Construction de l'appel de fonction non bloquante
            readOp = overLapped.Pack(ReadCompletionCallback, m_Buffer);

            bool retVal;
            fixed (byte* bindingsForPinningLocal = m_Buffer)
            {
                //Lecture sur le fichier
                System.Threading.Thread.Sleep(1);
                logger.debug("(start reading)");
                // The whole 65564-byte buffer is offered each time; because the read is
                // overlapped, the byte count comes back in the callback rather than through the
                // length pointer.
                retVal = UnsafeNativeMethods.ReadFile(m_StreamHandle, bindingsForPinningLocal, (uint)m_Buffer.Length, IntPtr.Zero, readOp);
            }
            if (!retVal)
            {
                int iError = Marshal.GetLastWin32Error();
                // Any other immediate failure is passed straight to the callback with zero bytes,
                // which frees the overlapped, closes the handle and raises OffReceived.
                if (iError != 997) // 997 = IO PENDING ne doit pas être affiché comme une erreur
                    ReadCompletionCallback((uint)iError, 0, readOp);
            }
        }

        /// <summary>
        /// Records the byte count of one completed read, delivers it through OnDataReceived and
        /// resets m_Length, so each read is handled alone and never appended to the previous one.
        /// </summary>
        protected void WriteBuffer(int count)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("WriteBuffer");
            }
            if (count > m_Buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "Adding more data than can be written");
            }
            lock (m_Buffer)
            {
                m_Length += count;
            }
            OnDataReceived(); // Send the byte receive
            m_Length = 0; // Clear the buffer
        }

        protected void ReadCompletionError()
        {
            if (!disposed && (OffReceived != null))
            {
                // Raised with a null sender once the handle has been closed after a read error.
                OffReceived(null, new EventArgs());
            }
        }

        //IOCompletionCallback fonction appelée à la fin de readFile dans DoReadOperation
        unsafe private void ReadCompletionCallback(uint errorCode, uint numBytes, NativeOverlapped* nativeOverlapped)
        {
            try
            {
                // A zero-byte success is only logged, and since the restart below requires
                // numBytes above zero, it also ends the read loop.
                if (errorCode == 0)
                {
                    // Process reads
                    if (numBytes > 0)
                    {
                        WriteBuffer((int)numBytes);
                    }
                    else
                    {
                        logger.debug("(read completion) no data");
                    }
                }
                else
                {
                    switch (errorCode)
                    {
                        // Both groups close the handle and raise OffReceived; they differ only in
                        // whether the code is logged as an error or as fatal.
                        case 6:
                        case 21:
                        case 109:
                        case 995:
                            m_StreamHandle.Close();
                            logger.error("(read completion) close after error {0}", errorCode);
                            this.ReadCompletionError();
                            break;
                        default:
                            m_StreamHandle.Close();
                            logger.fatal("(read completion) unexpected error {0}", errorCode);
                            this.ReadCompletionError();
                            break;
                    }
                }
            }

            finally
            {
                // Freed even when WriteBuffer or a handler throws, so the native overlapped is
                // released on every path; it must not be used after this.
                Overlapped.Free(nativeOverlapped);
            }

            // Only a read that delivered data starts another one, and only after GoToNextRead or
            // Dispose releases the wait.
            if ((errorCode == 0) && (numBytes > 0))
            {
                // nature de la destruction du thread de lecture
                WaitEndOfWrite();
                if (!disposed)
                    DoReadOperation();
            }
        }


        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!disposed)
                {
                    // Cancelling makes a pending read complete with an abort error, which then
                    // goes through the error path of ReadCompletionCallback.
                    try { UnsafeNativeMethods.CancelIoEx(m_StreamHandle, System.IntPtr.Zero); }
                    catch { }
                    if (writeEventDone != null)
                    {
                        // Releases a read thread that waits for the end of a write: it reads no more
                        disposed = true;
                        writeEventDone.Set();
                        writeEventDone.Dispose();
                        writeEventDone = null;
                    }
                    m_StreamHandle.Close();
                }
                // Set again so that a second Dispose does nothing, even when the event is already
                // gone.
                disposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }



        /// <summary>
        /// Runs on the I/O thread that completed the read; exceptions from filtering or handlers
        /// are caught and logged, so they never escape into the completion callback.
        /// </summary>
        public void OnDataReceived()
        {
            byte[] cmde = null;
            try
            {
                if (DataReceived != null)
                {
                    bool bResult = true;
                    lock (m_Buffer) // Le buffer peut se lire et s'ecrire en même temps
                    {
                        if (m_Buffer.Length == 0)
                        {
                            bResult = false;
                        }
                        // 0 means no frame was found and the data is dropped; 1 is an exact frame;
                        // 2 means more bytes than the header announces, and that data is still
                        // delivered whole.
                        switch (filter_read_data(ref cmde))
                        {
                            case 0:
                                logger.trace("(received, invalid buffer, discarding it)");
                                logger.debug(BinConvert.ToHex(m_Buffer));
                                bResult = false;
                                // Nothing goes to the driver side, so nothing else lets the next read start
                                GoToNextRead();
                                break;
                            case 1:
                                break;
                            case 2:
                                break;
                        }
                    }

                    //Eviter de traiter deux fois la même apdu de réponse
                    if (bResult)
                    {
                        // previousBuffer keeps a copy of each delivered frame; both branches
                        // deliver cmde in the same way and differ only in the trace text.
                        if (previousBuffer == null)
                        {
                            previousBuffer = new byte[cmde.Length];
                            Array.Copy(cmde, 0, previousBuffer, 0, cmde.Length);
                            if (Library.Debug)
                            {
                                logger.trace("(received, first complete buffer)");
                                logger.debug(BinConvert.ToHex(cmde));
                            }

                            // The frame array itself is the sender, so handlers cast sender to
                            // byte[] to read it.
                            this.DataReceived(cmde, new EventArgs());
                        }
                        else
                        {
                            previousBuffer = new byte[cmde.Length];
                            Array.Copy(cmde, 0, previousBuffer, 0, cmde.Length);
                            if (Library.Debug)
                            {
                                logger.trace("(received, next complete buffer)");
                                logger.debug(BinConvert.ToHex(cmde));
                            }

                            this.DataReceived(cmde, new EventArgs());
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                logger.error("Exception in DataReceived: {0}", ex.Message);
            }

        }

        /// <summary>
        /// Copies the received bytes, finds the first byte from a fixed set of start values and
        /// checks the frame length in the header that follows; cmde keeps any bytes before the
        /// start byte, so callers receive them too.
        /// </summary>
        protected int filter_read_data(ref Byte[] cmde)
        {
            int i;

            cmde = new Byte[m_Length];
            Array.Copy(m_Buffer, 0, cmde, 0, m_Length);

            // search start byte
            i = 0;
            while (i < cmde.Length)
            {
                if ((cmde[i] == 0x6B) || (cmde[i] == 0x65) || (cmde[i] == 0x63) || (cmde[i] == 0x62) || (cmde[i] == 0x6F) || (cmde[i] == 0x09) || (cmde[i] == 0x06))
                {
                    break;
                }
                i++;
            }

            if (i >= cmde.Length)
            {
                logger.error("Garbage {0}", BinConvert.ToHex(cmde, 10));
                return 0;
            }

            // Needs at least five bytes from the start byte, the start plus four length bytes; a
            // shorter read returns 0.
            if (cmde.Length > (4 + i))
            {
                // The length is little-endian in bytes i+1 to i+4, with the highest byte masked by
                // 0x4F; with i = 2 and bytes 05 00 00 00 there, len is 5 and the 10-byte header
                // makes the frame 15 bytes from i.
                Int32 len = (cmde[4 + i] & 0x4F);

                len *= 256;
                len += cmde[3 + i];
                len *= 256;
                len += cmde[2 + i];
                len *= 256;
                len += cmde[1 + i];

                // Continuing that example, 14 bytes from i return 0, exactly 15 return 1, and 18
                // return 2.
                if ((cmde.Length - i) < (10 + len))
                {
                    logger.error("Under {0}", BinConvert.ToHex(cmde, 10));
                    return 0;
                }

                if ((cmde.Length - i) != (10 + len))
                {
                    logger.error("Over {0}", BinConvert.ToHex(cmde, 10));
                    return 2;
                }
                return 1;
            }

            return 0;
        }
    }
}
