/*
 * Tests saving and loading a ReaderEventList as text, one JSON line per event, and the pairing
 * that loading sets up between a command and its reply. Load writes the given lines to a temp file
 * and loads them into a list that already holds one event.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Type = SCardSniffer2.ReaderEvent.ReaderEventType;

namespace SCardSniffer2.Tests
{
    public class ReaderEventListTests
    {
        static string Line(Type type, string data)
        {
            // Each line is one serialized event with a fixed delta of 12345 ticks.
            return new ReaderEvent() { Type = type, Data = data, Delta = TimeSpan.FromTicks(12345) }.ToJSON();
        }

        static ReaderEventList Load(params string[] lines)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, lines);
                ReaderEventList list = new ReaderEventList();
                // This extra event is absent from the loaded list in the pairing test, which shows
                // that loading replaces what the list held.
                list.Add(new ReaderEvent());
                list.LoadFromFile(file);
                return list;
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ASavedCaptureReopensWithItsValues()
        {
            string file = Path.GetTempFileName();
            try
            {
                ReaderEventList saved = new ReaderEventList();
                saved.Add(new ReaderEvent() { Type = Type.CardInsert, Data = "3B00", Delta = TimeSpan.FromTicks(98765) });
                saved.Add(new ReaderEvent() { Type = Type.PowerOff, Delta = TimeSpan.Zero });
                saved.SaveToFile(file);

                // Two events give two lines, and the reopened events must serialize to the same
                // JSON, so type, data and delta survive, including PowerOff with no data set.
                Assert.Equal(2, File.ReadAllLines(file).Length);
                ReaderEventList opened = new ReaderEventList();
                opened.LoadFromFile(file);
                Assert.Equal(saved.Events.Select(e => e.ToJSON()), opened.Events.Select(e => e.ToJSON()));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void OnlyACommandAndTheVeryNextReplyArePaired()
        {
            // Eleven lines give ten events, because the line that is not JSON is skipped without
            // breaking the pair around it. 00 pairs with 9000 and 01 with 02. 03 is followed by an
            // escape, 04 by a transfer reply, 06 has no command before it, and 07 is followed by a
            // transfer reply, so every event from 03 on stays unpaired.
            ReaderEventList list = Load(
                Line(Type.XfrToCard, "00"), "not json {", Line(Type.XfrFromCard, "9000"),
                Line(Type.EscToReader, "01"), Line(Type.EscFromReader, "02"),
                Line(Type.XfrToCard, "03"), Line(Type.EscToReader, "04"), Line(Type.XfrFromCard, "05"),
                Line(Type.XfrFromCard, "06"), Line(Type.EscToReader, "07"), Line(Type.XfrFromCard, "08"));
            ReaderEvent[] e = list.Events.ToArray();

            Assert.Equal(new[] { "00", "9000", "01", "02", "03", "04", "05", "06", "07", "08" }, e.Select(x => x.Data));
            Assert.Same(e[1], e[0].RelatedReaderEvent);
            Assert.Same(e[0], e[1].RelatedReaderEvent);
            Assert.Same(e[3], e[2].RelatedReaderEvent);
            Assert.Same(e[2], e[3].RelatedReaderEvent);
            Assert.All(e.Skip(4), x => Assert.Null(x.RelatedReaderEvent));
        }
    }
}
