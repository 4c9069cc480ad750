using Newtonsoft.Json;
using VeldaNix.LibCs;
using System;
using System.Collections.Generic;
using System.IO;

namespace SCardSniffer2
{
    /// <summary>
    /// One recorded reader event; Delta and Type are stored with Data in each saved line,
    /// RelatedReaderEvent is rebuilt on load.
    /// </summary>
    public class ReaderEvent
    {
        public TimeSpan Delta;

        public enum ReaderEventType
        {
            /// <summary>
            /// Undefined or unknown event
            /// </summary>
            Undefined,
            /// <summary>
            /// Some user has attached a reader (i.e. the has made it available)
            /// </summary>
            ReaderAttach,
            /// <summary>
            /// Some user has detached a reader (i.e. the is not available 
            /// anymore, but it may be attached again if the user plugged the
            /// reader onto the computer)
            /// </summary>
            ReaderDetach,
            /// <summary>
            /// Some card was inserted in the reader
            /// </summary>
            CardInsert,
            /// <summary>
            /// Some card was ejected from the reader
            /// </summary>
            CardEject,
            /// <summary>
            /// The driver has powered on the card
            /// </summary>
            PowerOn,
            /// <summary>
            /// The driver has powered off the card
            /// </summary>
            PowerOff,
            /// <summary>
            /// The driver has sent a Transmit control to the reader, i.e. a
            /// command to the smartcard
            /// </summary>
            XfrToCard,
            /// <summary>
            /// The driver has received a Transmit control from the reader,
            /// i.e. a reply from the smartcard
            /// </summary>
            XfrFromCard,
            /// <summary>
            /// The driver has sent a Control command to the reader. This
            /// command may be IOCTL_SMARTCARD_POWER, IOCTL_SMARTCARD_SWALLOW,
            /// IOCTL_SMARTCARD_EJECT, IOCTL_SMARTCARD_CONF_DEVICE, etc.
            /// </summary>
            EscToReader,
            /// <summary>
            /// The driver has received a Control response or a status from the
            /// reader
            /// </summary>
            EscFromReader,
        }

        public ReaderEventType Type;

        public string Data;

        /// <summary>
        /// Excluded from JSON because the two paired events point at each other, which would loop
        /// when serialized.
        /// </summary>
        [JsonIgnore]
        public ReaderEvent RelatedReaderEvent;

        public string ToJSON()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// Returns null instead of throwing on malformed JSON, so one bad line only drops that
        /// event.
        /// </summary>
        public static ReaderEvent FromJSON(string json)
        {
            ReaderEvent ev;

            try
            {
                ev = JsonConvert.DeserializeObject<ReaderEvent>(json);
            }
            catch
            {
                Logger.Warning("{0} is not a valid event", json);
                ev = null;
            }

            return ev;
        }

        public delegate void ReaderEventPusher(ReaderEvent readerEvent);
    }

    public class ReaderEventList
    {
        private List<ReaderEvent> content = new List<ReaderEvent>();

        public List<ReaderEvent> Events {
            get
            {
                return this.content;
            }
        }

        public void Add(ReaderEvent readerEvent)
        {
            this.content.Add(readerEvent);
        }

        /// <summary>
        /// One JSON object per line, with no indentation, so LoadFromFile can parse the file line
        /// by line.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            List<string> strings = new List<string>();

            foreach (ReaderEvent readerEvent in this.content)
                strings.Add(readerEvent.ToJSON());

            Logger.Trace("Writing {0}", fileName);

            File.WriteAllLines(fileName, strings);
        }

        public void LoadFromFile(string fileName)
        {
            Logger.Trace("Loading {0}", fileName);

            // Loading replaces the current list rather than appending to it.
            this.content.Clear();

            // Holds the last valid event read; unparseable lines are skipped and do not break the
            // chain, so a reply after a bad line still pairs with the command before it.
            ReaderEvent relatedReaderEvent = null;

            foreach (string line in File.ReadAllLines(fileName))
            {
                Logger.Debug("\t{0}", line);
                ReaderEvent ev = ReaderEvent.FromJSON(line);

                if (ev != null)
                {
                    // Pairing only looks one event back: a command is linked to a reply only when
                    // the reply is the very next valid line. Given XfrToCard, EscToReader,
                    // XfrFromCard, nothing is paired.
                    if (relatedReaderEvent != null)
                    {
                        if ((relatedReaderEvent.Type == ReaderEvent.ReaderEventType.XfrToCard) && (ev.Type == ReaderEvent.ReaderEventType.XfrFromCard))
                        {
                            // Links are set in both directions so either event of a pair can reach
                            // the other.
                            ev.RelatedReaderEvent = relatedReaderEvent;
                            relatedReaderEvent.RelatedReaderEvent = ev;
                        }
                        else if ((relatedReaderEvent.Type == ReaderEvent.ReaderEventType.EscToReader) && (ev.Type == ReaderEvent.ReaderEventType.EscFromReader))
                        {
                            ev.RelatedReaderEvent = relatedReaderEvent;
                            relatedReaderEvent.RelatedReaderEvent = ev;
                        }
                    }

                    this.content.Add(ev);
                    // Every event becomes the candidate, replies included, so a second XfrFromCard
                    // in a row is never paired with the first.
                    relatedReaderEvent = ev;
                }
            }

            Logger.Trace("{0} event(s) loaded", this.content.Count);
        }
    }
}
