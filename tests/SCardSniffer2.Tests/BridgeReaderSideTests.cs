/*
 * Tests BridgeReaderSide by starting it on a fresh pipe name for a reader and recording, under a
 * lock, each ReaderEvent its callback reports, compared as "Type Data" strings. The third test
 * plays the far end of the pipe itself. It writes framed messages, reads each reply with
 * BridgeDriverSide.ReadMessage and checks that the reply echoes the sequence byte.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using VeldaNix.PCSC.Bridge;
using Xunit;
using static SCardSniffer2.Tests.Helpers;

namespace SCardSniffer2.Tests
{
    public class BridgeReaderSideTests
    {
        readonly List<ReaderEvent> events = new List<ReaderEvent>();

        string[] Events()
        {
            lock (events)
                return events.Select(e => e.Type + (e.Data != null ? " " + e.Data : "")).ToArray();
        }

        BridgeReaderSide Start(string pipeName, string reader)
        {
            BridgeReaderSide side = new BridgeReaderSide(pipeName, reader, e => { lock (events) events.Add(e); });
            side.Start();
            return side;
        }

        /// <summary>
        /// Frame layout: type in byte 0, data length in bytes 1 to 4 (machine byte order), sequence
        /// in byte 6, data from byte 10, and all other header bytes zero. For example, "00B0000002"
        /// gives 5 data bytes in a 15-byte message with length bytes 05 00 00 00.
        /// </summary>
        static byte[] Exchange(NamedPipeServerStream pipe, byte type, byte sequence, string data = "")
        {
            // Decodes two hex digits per byte; an odd trailing digit is dropped.
            byte[] bytes = Enumerable.Range(0, data.Length / 2).Select(i => Convert.ToByte(data.Substring(2 * i, 2), 16)).ToArray();
            byte[] command = new byte[10 + bytes.Length];
            command[0] = type;
            BitConverter.GetBytes(bytes.Length).CopyTo(command, 1);
            command[6] = sequence;
            bytes.CopyTo(command, 10);
            pipe.Write(command, 0, command.Length);
            byte[] answer = BridgeDriverSide.ReadMessage(pipe);
            Assert.Equal(sequence, answer[6]);
            return answer;
        }

        static string Hex(byte[] bytes, int offset)
        {
            return string.Concat(bytes.Skip(offset).Select(b => b.ToString("X2")));
        }

        [Fact]
        public void WatchingGivesAttachAndInsertWithTheAtr()
        {
            using (BridgeReaderSide side = Start(Guid.NewGuid().ToString("N"), CardReader))
            {
                // Waits up to 5 s for the first two events, so the check below does not race the
                // reader side's thread.
                Assert.True(SpinWait.SpinUntil(() => Events().Length >= 2, 5000));
                Assert.Equal(new[] { "ReaderAttach", "CardInsert " + CardAtr }, Events());
            }
        }

        [Fact]
        public void AnUnknownReaderGivesNoEvent()
        {
            using (BridgeReaderSide side = Start(Guid.NewGuid().ToString("N"), "No such reader"))
                Thread.Sleep(1000);
            Assert.Empty(Events());
        }

        [Fact]
        public void CommandsFromTheDriverSideReachTheCard()
        {
            string pipeName = Guid.NewGuid().ToString("N");
            using (NamedPipeServerStream pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut))
            using (BridgeReaderSide side = Start(pipeName, CardReader))
            {
                // Blocks until the reader side has opened its end of the pipe; the exchanges below
                // need that connection.
                pipe.WaitForConnection();

                byte[] answer = Exchange(pipe, 0x6F, 1, "00B0000002");
                Assert.Equal(new byte[] { 0x80, 0x41, 0xFE }, new[] { answer[0], answer[7], answer[8] });

                answer = Exchange(pipe, 0x62, 2);
                // Header of the 0x62 reply: type 0x80 and a length of 4, which matches the 4-byte
                // CardAtr that follows from byte 10.
                Assert.Equal("80" + "04000000", Hex(answer, 0).Substring(0, 10));
                Assert.Equal(CardAtr, Hex(answer, 10));
                Assert.Equal(0, answer[7]);

                answer = Exchange(pipe, 0x6F, 3, "00A4040002A0B100");
                Assert.Equal("A0B19000", Hex(answer, 10));

                answer = Exchange(pipe, 0x63, 4);
                Assert.Equal(new byte[] { 0x81, 0x01, 0x00 }, new[] { answer[0], answer[7], answer[8] });

                answer = Exchange(pipe, 0x61, 5);
                Assert.Equal(new byte[] { 0x81, 0x41, 0x00 }, new[] { answer[0], answer[7], answer[8] });

                // Attach and insert events are filtered out. In order, 0x6F gave XfrToCard, 0x62
                // gave PowerOn and 0x63 gave PowerOff. 0x61 gave no event, and only the second
                // transfer got an XfrFromCard.
                Assert.Equal(new[] { "XfrToCard 00B0000002", "PowerOn " + CardAtr, "XfrToCard 00A4040002A0B100", "XfrFromCard A0B19000", "PowerOff" },
                    Events().Where(e => !e.StartsWith("Reader") && !e.StartsWith("Card")));
                ReaderEvent reply;
                lock (events)
                    reply = events.Single(e => e.Type == ReaderEvent.ReaderEventType.XfrFromCard);
                // The reply and its command point at each other through RelatedReaderEvent.
                Assert.Equal("00A4040002A0B100", reply.RelatedReaderEvent.Data);
                Assert.Same(reply, reply.RelatedReaderEvent.RelatedReaderEvent);
            }
        }
    }
}
