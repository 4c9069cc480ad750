// Stand-in for the maker's VeldaNix.PCSC library, which can't be had: SCARD hands on to PC/SC lite
// (libpcsclite.so.1), the APDU classes parse ISO 7816-4 for real. Only the members that SCardSniffer2 calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using VeldaNix.LibCs;

namespace VeldaNix.PCSC
{
    public static class SCARD
    {
        const string Lib = "libpcsclite.so.1";

        public const uint SCOPE_SYSTEM = 2;
        public const uint SHARE_SHARED = 2;
        public const uint PROTOCOL_T0 = 1, PROTOCOL_T1 = 2;
        public const uint UNPOWER_CARD = 2;
        public const uint INFINITE = 0xFFFFFFFF;
        public const uint S_SUCCESS = 0, E_CANCELLED = 0x80100002;
        public const uint STATE_CHANGED = 0x0002, STATE_UNKNOWN = 0x0004, STATE_UNAVAILABLE = 0x0008, STATE_EMPTY = 0x0010,
            STATE_PRESENT = 0x0020, STATE_ATRMATCH = 0x0040, STATE_EXCLUSIVE = 0x0080, STATE_INUSE = 0x0100, STATE_MUTE = 0x0200, STATE_UNPOWERED = 0x0400;
        /// <summary>The pseudo reader whose state changes when a reader comes or goes.</summary>
        public const string PnPNotification = @"\\?PnP?\Notification";

        /// <summary>Logs each failing PC/SC call.</summary>
        public static bool UseLogger = false;

        /// <summary>One reader's state, as SCardGetStatusChange reads and writes it.</summary>
        public class ReaderState
        {
            public string Reader;
            public uint CurrentState;
            public uint EventState;
            public byte[] Atr = new byte[0];
        }

        // PC/SC lite's DWORD and LONG are C longs: pointer-sized on Linux, hence IntPtr.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct SCARD_READERSTATE
        {
            public string szReader;
            public IntPtr pvUserData;
            public IntPtr dwCurrentState;
            public IntPtr dwEventState;
            public IntPtr cbAtr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
            public byte[] rgbAtr;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct SCARD_IO_REQUEST
        {
            public IntPtr dwProtocol;
            public IntPtr cbPciLength;
        }

        [DllImport(Lib)] static extern IntPtr SCardEstablishContext(IntPtr dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);
        [DllImport(Lib)] static extern IntPtr SCardReleaseContext(IntPtr hContext);
        [DllImport(Lib)] static extern IntPtr SCardListReaders(IntPtr hContext, string mszGroups, byte[] mszReaders, ref IntPtr pcchReaders);
        [DllImport(Lib)] static extern IntPtr SCardGetStatusChange(IntPtr hContext, IntPtr dwTimeout, [In, Out] SCARD_READERSTATE[] rgReaderStates, IntPtr cReaders);
        [DllImport(Lib)] static extern IntPtr SCardCancel(IntPtr hContext);
        [DllImport(Lib)] static extern IntPtr SCardConnect(IntPtr hContext, string szReader, IntPtr dwShareMode, IntPtr dwPreferredProtocols, out IntPtr phCard, out IntPtr pdwActiveProtocol);
        [DllImport(Lib)] static extern IntPtr SCardDisconnect(IntPtr hCard, IntPtr dwDisposition);
        [DllImport(Lib)] static extern IntPtr SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, IntPtr cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref IntPtr pcbRecvLength);
        [DllImport(Lib)] static extern IntPtr SCardControl(IntPtr hCard, IntPtr dwControlCode, byte[] pbSendBuffer, IntPtr cbSendLength, byte[] pbRecvBuffer, IntPtr cbRecvLength, out IntPtr lpBytesReturned);

        static IntPtr Dword(uint value)
        {
            return new IntPtr((long)value);
        }

        static uint Result(string function, IntPtr rc)
        {
            uint result = (uint)rc.ToInt64();
            if (UseLogger && (result != S_SUCCESS))
                Logger.Debug("SCARD: {0} failed, error {1:X08}", function, result);
            return result;
        }

        /// <summary>PC/SC lite's control codes: SCARD_CTL_CODE(code).</summary>
        public static uint CTL_CODE(uint code)
        {
            return 0x42000000 + code;
        }

        public static uint EstablishContext(out IntPtr hContext)
        {
            return Result("SCardEstablishContext", SCardEstablishContext(Dword(SCOPE_SYSTEM), IntPtr.Zero, IntPtr.Zero, out hContext));
        }

        public static uint ReleaseContext(IntPtr hContext)
        {
            return Result("SCardReleaseContext", SCardReleaseContext(hContext));
        }

        public static uint Cancel(IntPtr hContext)
        {
            return Result("SCardCancel", SCardCancel(hContext));
        }

        /// <summary>The names of the readers that PC/SC knows; empty when there are none or no service.</summary>
        public static string[] ListReaders()
        {
            IntPtr hContext;
            if (EstablishContext(out hContext) != S_SUCCESS)
                return new string[0];
            try
            {
                IntPtr length = IntPtr.Zero;
                if (Result("SCardListReaders", SCardListReaders(hContext, null, null, ref length)) != S_SUCCESS)
                    return new string[0];
                byte[] buffer = new byte[length.ToInt64()];
                if (Result("SCardListReaders", SCardListReaders(hContext, null, buffer, ref length)) != S_SUCCESS)
                    return new string[0];
                return Encoding.UTF8.GetString(buffer).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            }
            finally
            {
                ReleaseContext(hContext);
            }
        }

        /// <summary>
        /// Reader name -> device instance id. PC/SC lite has no device instance ids: the reader's name
        /// stands in for it.
        /// </summary>
        public static Dictionary<string, string> ListReadersWithInstanceId()
        {
            return ListReaders().ToDictionary(reader => reader, reader => reader);
        }

        public static string ReaderStatusToString(uint state)
        {
            var names = new Dictionary<uint, string> {
                { STATE_UNKNOWN, "Unknown" }, { STATE_UNAVAILABLE, "Unavailable" }, { STATE_EMPTY, "Empty" },
                { STATE_PRESENT, "Card present" }, { STATE_ATRMATCH, "ATR match" }, { STATE_EXCLUSIVE, "Exclusive" },
                { STATE_INUSE, "In use" }, { STATE_MUTE, "Mute" }, { STATE_UNPOWERED, "Unpowered" } };
            return string.Join(", ", names.Where(n => (state & n.Key) != 0).Select(n => n.Value));
        }

        public static uint GetStatusChange(IntPtr hContext, uint timeout, ReaderState[] states)
        {
            SCARD_READERSTATE[] native = states.Select(s => new SCARD_READERSTATE { szReader = s.Reader, dwCurrentState = Dword(s.CurrentState), rgbAtr = new byte[33] }).ToArray();
            uint result = Result("SCardGetStatusChange", SCardGetStatusChange(hContext, Dword(timeout), native, new IntPtr(native.Length)));
            for (int i = 0; (result == S_SUCCESS) && (i < states.Length); i++)
            {
                states[i].EventState = (uint)native[i].dwEventState.ToInt64();
                states[i].Atr = native[i].rgbAtr.Take((int)native[i].cbAtr.ToInt64()).ToArray();
            }
            return result;
        }

        public static uint Connect(IntPtr hContext, string reader, uint shareMode, uint preferredProtocols, out IntPtr hCard, out uint activeProtocol)
        {
            IntPtr protocol;
            uint result = Result("SCardConnect", SCardConnect(hContext, reader, Dword(shareMode), Dword(preferredProtocols), out hCard, out protocol));
            activeProtocol = (uint)protocol.ToInt64();
            return result;
        }

        public static uint Disconnect(IntPtr hCard, uint disposition)
        {
            return Result("SCardDisconnect", SCardDisconnect(hCard, Dword(disposition)));
        }

        public static uint Transmit(IntPtr hCard, uint protocol, byte[] command, out byte[] response)
        {
            SCARD_IO_REQUEST pci = new SCARD_IO_REQUEST { dwProtocol = Dword(protocol), cbPciLength = new IntPtr(Marshal.SizeOf(typeof(SCARD_IO_REQUEST))) };
            byte[] buffer = new byte[65538];
            IntPtr length = new IntPtr(buffer.Length);
            uint result = Result("SCardTransmit", SCardTransmit(hCard, ref pci, command, new IntPtr(command.Length), IntPtr.Zero, buffer, ref length));
            response = buffer.Take(result == S_SUCCESS ? (int)length.ToInt64() : 0).ToArray();
            return result;
        }

        public static uint Control(IntPtr hCard, uint controlCode, byte[] command, out byte[] response)
        {
            byte[] buffer = new byte[65538];
            IntPtr length;
            uint result = Result("SCardControl", SCardControl(hCard, Dword(controlCode), command, new IntPtr(command.Length), buffer, new IntPtr(buffer.Length), out length));
            response = buffer.Take(result == S_SUCCESS ? (int)length.ToInt64() : 0).ToArray();
            return result;
        }
    }

    /// <summary>A buffer of bytes read from hexadecimal text (spaces allowed).</summary>
    public class CardBuffer
    {
        protected readonly byte[] bytes;

        public CardBuffer(string hex)
        {
            bytes = BinConvert.FromHex(new string(hex.Where(c => !char.IsWhiteSpace(c)).ToArray()));
        }

        public string AsString(string separator)
        {
            return string.Join(separator, bytes.Select(b => b.ToString("X2")));
        }

        protected byte[] Slice(int offset, int length)
        {
            return bytes.Skip(offset).Take(length).ToArray();
        }
    }

    /// <summary>A command APDU, cases 1 to 4, short and extended (ISO 7816-4).</summary>
    public class CAPDU : CardBuffer
    {
        public byte CLA { get; private set; }
        public byte INS { get; private set; }
        public byte P1 { get; private set; }
        public byte P2 { get; private set; }
        public bool HasLc { get; private set; }
        public bool HasLe { get; private set; }
        public bool Extended { get; private set; }
        public byte Lc { get; private set; }
        public byte Le { get; private set; }
        public ushort LcEx { get; private set; }
        public ushort LeEx { get; private set; }
        public byte[] DataBytes { get; private set; }
        /// <summary>False when the length bytes don't fit the command's size.</summary>
        public bool IsoValid { get; private set; }

        public CAPDU(string hex) : base(hex)
        {
            int n = bytes.Length;
            DataBytes = new byte[0];
            if (n < 4)
                return;
            CLA = bytes[0]; INS = bytes[1]; P1 = bytes[2]; P2 = bytes[3];

            if (n == 4)
            {
                IsoValid = true;                                      // case 1
            }
            else if (n == 5)
            {
                HasLe = true; Le = bytes[4]; IsoValid = true;        // case 2 short
            }
            else if (bytes[4] != 0)
            {
                int lc = bytes[4];                                    // cases 3 and 4 short
                if ((n != 5 + lc) && (n != 6 + lc))
                    return;
                HasLc = true; Lc = bytes[4]; DataBytes = Slice(5, lc);
                if (n == 6 + lc) { HasLe = true; Le = bytes[n - 1]; }
                IsoValid = true;
            }
            else if (n == 7)
            {
                Extended = true; HasLe = true; LeEx = (ushort)(bytes[5] << 8 | bytes[6]); IsoValid = true;    // case 2 extended
            }
            else if (n > 7)
            {
                int lc = bytes[5] << 8 | bytes[6];                    // cases 3 and 4 extended
                if ((lc == 0) || ((n != 7 + lc) && (n != 9 + lc)))
                    return;
                Extended = true; HasLc = true; LcEx = (ushort)lc; DataBytes = Slice(7, lc);
                if (n == 9 + lc) { HasLe = true; LeEx = (ushort)(bytes[n - 2] << 8 | bytes[n - 1]); }
                IsoValid = true;
            }
        }
    }

    /// <summary>A response APDU: data then the two status bytes.</summary>
    public class RAPDU : CardBuffer
    {
        public byte[] DataBytes { get; private set; }
        public ushort SW { get; private set; }
        public bool IsoValid { get; private set; }

        public RAPDU(string hex) : base(hex)
        {
            IsoValid = bytes.Length >= 2;
            DataBytes = IsoValid ? Slice(0, bytes.Length - 2) : new byte[0];
            SW = IsoValid ? (ushort)(bytes[bytes.Length - 2] << 8 | bytes[bytes.Length - 1]) : (ushort)0;
        }
    }
}

namespace VeldaNix.PCSC.Forms
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>Lists the PC/SC readers and lets the user pick one.</summary>
    public class ReaderSelectForm : Form
    {
        public class Settings
        {
            public bool DontOfferToRemember;
            public string LastReaderName;
            /// <summary>Readers whose name starts with this are not offered.</summary>
            public string DiscardReaderName;
        }

        readonly ListBox readers = new ListBox { Location = new Point(12, 12), Size = new Size(356, 140) };

        public string SelectedReader { get; private set; }

        public ReaderSelectForm(Settings settings)
        {
            Text = "Select reader";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(380, 200);

            foreach (string reader in SCARD.ListReaders())
                if (string.IsNullOrEmpty(settings.DiscardReaderName) || !reader.StartsWith(settings.DiscardReaderName))
                    readers.Items.Add(reader);
            if (readers.Items.Contains(settings.LastReaderName ?? ""))
                readers.SelectedItem = settings.LastReaderName;

            Button ok = new Button { Text = "OK", Location = new Point(212, 164) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 164) };
            // With no reader chosen, OK does nothing.
            ok.Click += delegate
            {
                if (readers.SelectedItem == null)
                    return;
                SelectedReader = (string)readers.SelectedItem;
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { readers, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
