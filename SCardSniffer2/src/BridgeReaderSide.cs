using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Threading;

using VeldaNix.LibCs;
using VeldaNix.PCSC;
using VeldaNix.PCSC.Bridge;

namespace SCardSniffer2
{
	/// <summary>
	/// The real reader's side of the bridge: watches the chosen reader and answers the CCID commands
	/// that the driver side sends through the pipe, pushing a ReaderEvent for each thing that happens.
	/// </summary>
	public class BridgeReaderSide : IDisposable
	{
		#region CCID ------
		const byte IccPowerOn = 0x62, IccPowerOff = 0x63, GetSlotStatus = 0x65, Escape = 0x6B, XfrBlock = 0x6F;
		const byte DataBlock = 0x80, SlotStatus = 0x81, EscapeAnswer = 0x83;
		// bmICCStatus, and bmCommandStatus "failed" with its bError
		const byte IccActive = 0, IccInactive = 1, IccAbsent = 2, CommandFailed = 0x40;
		const byte ErrorCommandNotSupported = 0x00, ErrorIccMute = 0xFE;
		const uint UnsupportedFeature = 0x80100022;
		const uint IoctlCcidEscape = 3500;
		#endregion ------

		readonly string pipeName;
		readonly string readerName;
		readonly ReaderEvent.ReaderEventPusher pusher;

		readonly Stopwatch clock = new Stopwatch();
		TimeSpan lastEventTime;

		volatile bool running;
		volatile bool cardPresent;
		IntPtr watchContext, cardContext, hCard;
		uint protocol;
		NamedPipeClientStream pipe;

		public BridgeReaderSide(string pipeName, string readerName, ReaderEvent.ReaderEventPusher pusher)
		{
			this.pipeName = pipeName;
			this.readerName = readerName;
			this.pusher = pusher;
		}

		public void Start()
		{
			running = true;
			clock.Start();
			// One context a thread: PC/SC lite holds a context while it waits for a status change.
			SCARD.EstablishContext(out watchContext);
			SCARD.EstablishContext(out cardContext);
			new Thread(Watch) { IsBackground = true, Name = "BridgeReaderSide watch" }.Start();
			new Thread(Serve) { IsBackground = true, Name = "BridgeReaderSide pipe" }.Start();
		}

		/// <summary>
		/// Ends both loops: the status wait is cancelled and the pipe closed; each thread then releases
		/// what it holds, the card included.
		/// </summary>
		public void Stop()
		{
			running = false;
			SCARD.Cancel(watchContext);
			NamedPipeClientStream current = pipe;
			if (current != null)
				current.Dispose();
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>
		/// A reply is linked to the command it answers, both ways, before it is pushed.
		/// </summary>
		private ReaderEvent Push(ReaderEvent.ReaderEventType type, byte[] data, ReaderEvent command = null)
		{
			// The lock keeps the two threads' events in the order of their Delta.
			lock (clock)
			{
				if (!running)
					return null;
				TimeSpan now = clock.Elapsed;
				ReaderEvent ev = new ReaderEvent() { Type = type, Data = (data != null) ? BinConvert.ToHex(data) : null, Delta = now - lastEventTime, RelatedReaderEvent = command };
				if (command != null)
					command.RelatedReaderEvent = ev;
				pusher(ev);
				lastEventTime = now;
				return ev;
			}
		}

		#region Reader and card changes ------
		private void Watch()
		{
			SCARD.ReaderState[] states = {
				new SCARD.ReaderState() { Reader = readerName },
				new SCARD.ReaderState() { Reader = SCARD.PnPNotification }
			};
			bool readerPresent = false;

			while (running)
			{
				uint rc = SCARD.GetStatusChange(watchContext, SCARD.INFINITE, states);
				if (!running)
					break;
				if (rc != SCARD.S_SUCCESS)
				{
					Logger.Warning("Watching {0} failed, error {1:X08}", readerName, rc);
					Thread.Sleep(1000);
					continue;
				}

				uint state = states[0].EventState;
				bool present = (state & (SCARD.STATE_UNKNOWN | SCARD.STATE_UNAVAILABLE)) == 0;
				bool card = present && ((state & SCARD.STATE_PRESENT) != 0);

				if (present && !readerPresent)
					Push(ReaderEvent.ReaderEventType.ReaderAttach, null);
				if (card && !cardPresent)
					Push(ReaderEvent.ReaderEventType.CardInsert, states[0].Atr);
				if (!card && cardPresent)
					Push(ReaderEvent.ReaderEventType.CardEject, null);
				if (!present && readerPresent)
					Push(ReaderEvent.ReaderEventType.ReaderDetach, null);

				readerPresent = present;
				cardPresent = card;
				foreach (SCARD.ReaderState s in states)
					s.CurrentState = s.EventState & ~SCARD.STATE_CHANGED;
			}

			SCARD.ReleaseContext(watchContext);
		}
		#endregion ------

		#region Commands from the driver side ------
		private void Serve()
		{
			while (running)
			{
				try
				{
					pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
					// Times out while the driver side is not there
					pipe.Connect(50);
					Logger.Info("Connected to the driver side on {0}", pipeName);

					byte[] command;
					while ((command = BridgeDriverSide.ReadMessage(pipe)) != null)
					{
						byte[] answer = Answer(command);
						pipe.Write(answer, 0, answer.Length);
					}
					Logger.Info("The driver side has closed {0}", pipeName);
				}
				catch (TimeoutException)
				{
					Thread.Sleep(200);
				}
				catch (Exception e)
				{
					if (running)
						Logger.Warning("Pipe {0}: {1}", pipeName, e.Message);
				}
				finally
				{
					pipe.Dispose();
				}
			}

			PowerOff();
			SCARD.ReleaseContext(cardContext);
		}

		private byte[] Answer(byte[] command)
		{
			byte[] data = command.Skip(10).ToArray();
			byte[] response = null;
			uint rc;
			ReaderEvent sent;

			switch (command[0])
			{
				case IccPowerOn:
					rc = PowerOn(out response);
					if (rc == SCARD.S_SUCCESS)
						Push(ReaderEvent.ReaderEventType.PowerOn, response);
					return Reply(command, DataBlock, rc, response, ErrorIccMute);

				case IccPowerOff:
					PowerOff();
					Push(ReaderEvent.ReaderEventType.PowerOff, null);
					return Reply(command, SlotStatus, SCARD.S_SUCCESS, null, 0);

				case XfrBlock:
					sent = Push(ReaderEvent.ReaderEventType.XfrToCard, data);
					rc = SCARD.Transmit(hCard, protocol, data, out response);
					if (rc == SCARD.S_SUCCESS)
						Push(ReaderEvent.ReaderEventType.XfrFromCard, response, sent);
					return Reply(command, DataBlock, rc, response, ErrorIccMute);

				case Escape:
					sent = Push(ReaderEvent.ReaderEventType.EscToReader, data);
					rc = SCARD.Control(hCard, SCARD.CTL_CODE(IoctlCcidEscape), data, out response);
					if (rc == SCARD.S_SUCCESS)
						Push(ReaderEvent.ReaderEventType.EscFromReader, response, sent);
					return Reply(command, EscapeAnswer, rc, response, ErrorIccMute);

				case GetSlotStatus:
					return Reply(command, SlotStatus, SCARD.S_SUCCESS, null, 0);

				default:
					return Reply(command, SlotStatus, UnsupportedFeature, null, ErrorCommandNotSupported);
			}
		}

		private uint PowerOn(out byte[] atr)
		{
			atr = null;
			if (hCard == IntPtr.Zero)
			{
				uint rc = SCARD.Connect(cardContext, readerName, SCARD.SHARE_SHARED, SCARD.PROTOCOL_T0 | SCARD.PROTOCOL_T1, out hCard, out protocol);
				if (rc != SCARD.S_SUCCESS)
				{
					hCard = IntPtr.Zero;
					return rc;
				}
			}
			SCARD.ReaderState[] state = { new SCARD.ReaderState() { Reader = readerName } };
			uint result = SCARD.GetStatusChange(cardContext, 0, state);
			atr = state[0].Atr;
			return result;
		}

		private void PowerOff()
		{
			if (hCard != IntPtr.Zero)
				SCARD.Disconnect(hCard, SCARD.UNPOWER_CARD);
			hCard = IntPtr.Zero;
		}

		/// <summary>
		/// A RDR_to_PC message: same slot and sequence as the command, the card's state, and on a
		/// PC/SC failure the "failed" status with the given error and no data.
		/// </summary>
		private byte[] Reply(byte[] command, byte type, uint rc, byte[] data, byte error)
		{
			bool failed = (rc != SCARD.S_SUCCESS);
			if (failed || (data == null))
				data = new byte[0];

			byte[] reply = new byte[10 + data.Length];
			reply[0] = type;
			BitConverter.GetBytes(data.Length).CopyTo(reply, 1);
			reply[5] = command[5];
			reply[6] = command[6];
			byte icc = (hCard != IntPtr.Zero) ? IccActive : (cardPresent ? IccInactive : IccAbsent);
			reply[7] = (byte)(icc | (failed ? CommandFailed : 0));
			reply[8] = failed ? error : (byte)0;
			data.CopyTo(reply, 10);
			return reply;
		}
		#endregion ------
	}
}
