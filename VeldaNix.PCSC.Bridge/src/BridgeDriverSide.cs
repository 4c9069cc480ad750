/*
 * Relays CCID commands between one installed virtual reader driver instance and a reader side over
 * a named pipe. Start runs Run on a background thread, which creates the pipe server, looks the
 * instance up in the registry through DriverAccess, opens the driver's reader interface and waits
 * for the reader side to connect; only then are the AsyncReader and AsyncWriter created and their
 * events hooked. Each command then reaches OnCommand, is written to the pipe, and the framed
 * answer read back is handed to the writer before the next read is asked for. ReadMessage is
 * static because the reader side reads the same framing with it.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

using VeldaNix.LibCs;
using VeldaNix.PCSC.Bridge.Driver;
using VeldaNix.PCSC.Bridge.Utils;


namespace VeldaNix.PCSC.Bridge
{
    /// <summary>
    /// The virtual reader instance's side of the bridge: every CCID command the driver sends goes
    /// through the pipe to the reader side, and the answer that comes back goes to the driver.
    /// </summary>
    public class BridgeDriverSide : IDisposable
    {
        /// <summary>
        /// GUID_DEVINTERFACE_SMARTCARD_READER
        /// </summary>
        private const string ReaderInterfaceClass = "{50dd5230-ba8a-11d1-bf5d-0000f805f530}";

        /// <summary>
        /// Instance logger; Run, OnCommand and OnOff write through it, and its lines are prefixed
        /// with the class's full name.
        /// </summary>
        private readonly Logger logger = new Logger(typeof(BridgeDriverSide).FullName);
        private readonly string pipeName;
        private readonly int instanceNumber;

        /// <summary>
        /// Stays null until Run reaches its first line, and reader and writer stay null until the
        /// connection is made, so Stop checks each one.
        /// </summary>
        private NamedPipeServerStream pipe;
        private SafeFileHandle hInterface;
        private AsyncReader reader;
        private AsyncWriter writer;

        public BridgeDriverSide(string pipeName, int instanceNumber)
        {
            this.pipeName = pipeName;
            this.instanceNumber = instanceNumber;
        }

        /// <summary>
        /// Reads one CCID message: a 10-byte header whose bytes 1 to 4 give the length of the data
        /// that follows (little-endian). null when the stream has ended.
        /// </summary>
        public static byte[] ReadMessage(Stream stream)
        {
            byte[] header = new byte[10];
            if (!ReadFully(stream, header, 0, header.Length))
                return null;
            // The header is copied into the start of the full message. For example, header bytes 1
            // to 4 of 05 00 00 00 give a 15-byte message: 10 header bytes and 5 data bytes.
            byte[] message = new byte[header.Length + BitConverter.ToInt32(header, 1)];
            Array.Copy(header, message, header.Length);
            // A stream that ends partway through the data also gives null, and the bytes already
            // read are dropped.
            return ReadFully(stream, message, header.Length, message.Length - header.Length) ? message : null;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                // Read may return fewer bytes than asked for, so the loop advances until count
                // reaches zero. A return of 0 means the stream has ended.
                int read = stream.Read(buffer, offset, count);
                if (read <= 0)
                    return false;
                offset += read;
                count -= read;
            }
            return true;
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true, Name = "BridgeDriverSide" }.Start();
        }

        private void Run()
        {
            try
            {
                // Only one instance of the server is allowed, so only one reader side can be
                // connected at a time.
                pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

                DriverAccess driver = DriverAccess.GetDriver(instanceNumber, DriverAccess.AccessModeE.READ);
                if (driver == null)
                    throw new InvalidOperationException("the instance is not installed");

                // For instance 2 installed by DriverInstaller, this gives
                // \\?\ROOT#VELDANIXPCSCBRIDGE#0002#{50dd5230-ba8a-11d1-bf5d-0000f805f530}.
                string interfaceName = @"\\?\" + driver.InstanceName + "#" + ReaderInterfaceClass;
                NativeMethods.SECURITY_ATTRIBUTES attributes = new NativeMethods.SECURITY_ATTRIBUTES();
                if (!Win32.CreateInterfaceEx(interfaceName, out hInterface, ref attributes, NativeMethods.FileAttributes.FILE_FLAG_OVERLAPPED))
                    throw new IOException("failed to open " + interfaceName);

                logger.info("Waiting for the reader side on pipe {0}", pipeName);
                // This blocks the thread. Because the reader and writer are created only
                // afterwards, no command is taken from the driver before the reader side is there
                // to answer it.
                pipe.WaitForConnection();

                string name = "instance " + instanceNumber;
                writer = new AsyncWriter(name, hInterface, true, logger);
                reader = new AsyncReader(name, hInterface, logger);
                reader.DataReceived += OnCommand;
                reader.OffReceived += OnOff;
            }
            catch (Exception e)
            {
                logger.error("Cannot open driver instance {0}: {1}: {2}", instanceNumber, e.GetType().Name, e.Message);
                // If the interface was already opened, hInterface stays open here until Stop
                // closes it.
                if (pipe != null)
                    pipe.Dispose();
            }
        }

        /// <summary>
        /// A command from the driver: relayed to the reader side, its answer written back
        /// </summary>
        private void OnCommand(object sender, EventArgs e)
        {
            // The AsyncReader passes the command bytes as the event's sender.
            byte[] command = (byte[])sender;
            try
            {
                pipe.Write(command, 0, command.Length);
                // This blocks until the reader side replies. A closed pipe gives null, and then
                // nothing goes back to the driver for this command.
                byte[] answer = ReadMessage(pipe);
                if (answer != null)
                    writer.OnDataToWrite(answer, 0, answer.Length);
            }
            catch (Exception ex)
            {
                logger.error("Relay failed: {0}", ex.Message);
            }
            // This is called after a failure too, so the next command is still read.
            reader.GoToNextRead();
        }

        private void OnOff(object sender, EventArgs e)
        {
            logger.info("The driver has closed instance {0}", instanceNumber);
            // Closing the pipe ends the reader side's ReadMessage loop on its end.
            pipe.Dispose();
        }

        public void Stop()
        {
            // Each member is checked for null because Run may have stopped before creating it.
            if (reader != null)
                reader.Dispose();
            if (writer != null)
                writer.Dispose();
            if (hInterface != null)
                hInterface.Close();
            if (pipe != null)
                pipe.Dispose();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
