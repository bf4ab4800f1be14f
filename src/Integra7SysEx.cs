/*
 * Talks SysEx over winmm: it frames DT1 writes and RQ1 requests with a 7-bit checksum and sends
 * them on a Midi Out handle the caller owns. It also keeps its own Midi In handle with eight
 * queued 512-byte buffers. A request stores the expected address and size, sends RQ1 and blocks on
 * an event. Meanwhile the winmm callback thread passes each received buffer through OnInput and
 * OnSysEx, which append matching DT1 data and set the event. OpenInput must succeed before Request
 * can work, and CloseInput or Dispose releases the handle and buffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace MidiControl
{
    /// <summary>
    /// The SysEx link to the Integra-7: builds DT1 / RQ1 messages, sends them as long messages on
    /// the Midi Out port, and reads the DT1 answers from its own Midi In port.
    /// </summary>
    public class Integra7SysEx : IDisposable
    {
        private const int BufferCount = 8, BufferSize = 512;

        /// <summary>The SysEx device byte: the unit's Device ID minus 1, 0x10 for Device ID 17.</summary>
        public byte DeviceId = 0x10;
        public string InputDeviceName { get; private set; }
        public bool IsInputOpen { get { return inHandle != IntPtr.Zero; } }

        public static byte[] StudioSetCommonAddress { get { return Integra7Link.StudioSetCommon; } }
        public static byte[] SetupStudioSetAddress { get { return Integra7Link.SetupStudioSet; } }
        public static byte[] StudioSetPartAddress(int part) { return Integra7Link.StudioSetPart(part); }

        private IntPtr inHandle = IntPtr.Zero;
        private readonly List<IntPtr> headers = new List<IntPtr>();
        /// <summary>
        /// Held in a field so the delegate passed to winmm stays reachable and isn't collected
        /// while the driver can still call it.
        /// </summary>
        private MidiDeviceAbstract.MidiInLongProc callback;
        /// <summary>
        /// Set before the input is stopped, so the callback ignores the buffers handed back during
        /// the reset.
        /// </summary>
        private volatile bool closing;
        // One request at a time; the callback fills 'reply' while a request waits on 'replied'.
        private readonly object requestLock = new object();
        private readonly object replyLock = new object();
        private readonly ManualResetEvent replied = new ManualResetEvent(false);
        private byte[] expectedAddress;
        private int expectedSize;
        private List<byte> reply;

        public static List<string> GetInputDeviceNames()
        {
            List<string> inNames = new List<string>(), outNames = new List<string>();
            Utilities.GetMidiDevices(inNames, outNames);
            return inNames;
        }

        /// <summary>Opens the named Midi In port for SysEx; null, or the error to show.</summary>
        public string OpenInput(string name)
        {
            CloseInput();
            int id = GetInputDeviceNames().IndexOf(name);
            if (id < 0) return "Midi In device " + name + " not found.";
            callback = OnInput;
            IntPtr h = IntPtr.Zero;
            var result = MidiDeviceAbstract.midiInOpenLong(ref h, (uint)id, callback, IntPtr.Zero,
                MidiDeviceAbstract.MidiCallbackFlags.Function);
            if (result != MidiDeviceAbstract.MMResult.NoError) return "Could not open Midi In device " + name + " (" + result + ").";
            closing = false;
            // Each buffer is a header plus a 512-byte data block in unmanaged memory, prepared and
            // queued with the driver before recording starts; the header pointers are kept so they
            // can be freed later.
            for (int i = 0; i < BufferCount; i++)
            {
                IntPtr hdr = Marshal.AllocHGlobal(HeaderSize);
                Marshal.StructureToPtr(new MidiDeviceAbstract.MidiHdr { lpData = Marshal.AllocHGlobal(BufferSize), dwBufferLength = BufferSize, dwReserved = new IntPtr[8] }, hdr, false);
                MidiDeviceAbstract.midiInPrepareHeader(h, hdr, (uint)HeaderSize);
                MidiDeviceAbstract.midiInAddBuffer(h, hdr, (uint)HeaderSize);
                headers.Add(hdr);
            }
            inHandle = h;
            MidiDeviceAbstract.midiInStart(h);
            InputDeviceName = name;
            return null;
        }

        public void CloseInput()
        {
            if (inHandle == IntPtr.Zero) return;
            IntPtr h = inHandle;
            closing = true;
            inHandle = IntPtr.Zero;
            // Stop and reset hand the queued buffers back to the application, which has to happen
            // before the headers can be unprepared and their memory freed.
            MidiDeviceAbstract.midiInStop(h);
            MidiDeviceAbstract.midiInReset(h);
            foreach (IntPtr hdr in headers)
            {
                MidiDeviceAbstract.midiInUnprepareHeader(h, hdr, (uint)HeaderSize);
                // The data block's pointer is read back from the header before the header itself
                // is freed.
                Marshal.FreeHGlobal(ReadHeader(hdr).lpData);
                Marshal.FreeHGlobal(hdr);
            }
            headers.Clear();
            MidiDeviceAbstract.midiInClose(h);
            InputDeviceName = null;
        }

        public void Dispose()
        {
            CloseInput();
        }

        private static int HeaderSize { get { return Marshal.SizeOf(typeof(MidiDeviceAbstract.MidiHdr)); } }

        private static MidiDeviceAbstract.MidiHdr ReadHeader(IntPtr hdr)
        {
            return (MidiDeviceAbstract.MidiHdr)Marshal.PtrToStructure(hdr, typeof(MidiDeviceAbstract.MidiHdr));
        }

        private static byte Checksum(IEnumerable<byte> bytes)
        {
            // Takes the sum of the bytes mod 128 and subtracts it from 128, with 128 mapped to 0.
            // For example, address 18 00 20 00 and data 01 sum to 57, giving 71 (0x47).
            return (byte)((128 - bytes.Sum(b => (int)b) % 128) % 128);
        }

        private byte[] Build(byte command, byte[] address, byte[] body)
        {
            // Seven header bytes ending in the command byte, then the address and body, then a
            // checksum over the address and body only, then F7.
            List<byte> m = new List<byte> { 0xF0, 0x41, DeviceId, 0x00, 0x00, 0x64, command };
            m.AddRange(address);
            m.AddRange(body);
            m.Add(Checksum(address.Concat(body)));
            m.Add(0xF7);
            return m.ToArray();
        }

        public byte[] BuildDT1(byte[] address, byte[] data)
        {
            return Build(0x12, address, data);
        }

        private byte[] BuildRQ1(byte[] address, int size)
        {
            // The size goes in four 7-bit bytes, most significant first: 200 becomes 00 00 01 48.
            return Build(0x11, address, new byte[] { (byte)((size >> 21) & 0x7F), (byte)((size >> 14) & 0x7F), (byte)((size >> 7) & 0x7F), (byte)(size & 0x7F) });
        }

        /// <summary>The expansion load command: the four slot codes at 0F 00 30 00.</summary>
        public byte[] BuildLoadExpansions(int a, int b, int c, int d)
        {
            // Command 0x11 to the fixed address, with the four codes as the body; the cast keeps
            // only the low byte of each int.
            return new byte[] { 0xF0, 0x41, DeviceId, 0x00, 0x00, 0x64, 0x11, 0x0F, 0x00, 0x30, 0x00, (byte)a, (byte)b, (byte)c, (byte)d, 0xF7 };
        }

        /// <summary>Sends one SysEx message on an open Midi Out handle; null, or the error.</summary>
        public static string SendLong(IntPtr outHandle, byte[] message)
        {
            // The message is copied to unmanaged memory because the driver reads it there; both
            // blocks are freed in finally on every path.
            IntPtr data = Marshal.AllocHGlobal(message.Length);
            IntPtr hdr = Marshal.AllocHGlobal(HeaderSize);
            try
            {
                Marshal.Copy(message, 0, data, message.Length);
                Marshal.StructureToPtr(new MidiDeviceAbstract.MidiHdr { lpData = data, dwBufferLength = (uint)message.Length, dwBytesRecorded = (uint)message.Length, dwReserved = new IntPtr[8] }, hdr, false);
                var result = MidiDeviceAbstract.midiOutPrepareHeader(outHandle, hdr, (uint)HeaderSize);
                if (result != MidiDeviceAbstract.MMResult.NoError) return "SysEx send failed (" + result + ").";
                result = MidiDeviceAbstract.midiOutLongMsg(outHandle, hdr, (uint)HeaderSize);
                // The driver owns the buffer until it marks it done.
                for (int wait = 0; result == MidiDeviceAbstract.MMResult.NoError && (ReadHeader(hdr).dwFlags & MidiDeviceAbstract.MHDR_DONE) == 0 && wait < 1000; wait++)
                    Thread.Sleep(1);
                // Reached once the DONE flag is seen, after about 1000 one-millisecond waits, or
                // straight away if the send was refused.
                MidiDeviceAbstract.midiOutUnprepareHeader(outHandle, hdr, (uint)HeaderSize);
                return result == MidiDeviceAbstract.MMResult.NoError ? null : "SysEx send failed (" + result + ").";
            }
            finally
            {
                Marshal.FreeHGlobal(hdr);
                Marshal.FreeHGlobal(data);
            }
        }

        /// <summary>
        /// Sends RQ1 for 'size' bytes at 'address' and waits for the DT1 answer on the open Midi In
        /// port. Returns the data, or null with the error.
        /// </summary>
        public byte[] Request(IntPtr outHandle, byte[] address, int size, int timeoutMs, out string error)
        {
            // Serialises whole requests so two callers can't overwrite each other's expected
            // address or reply.
            lock (requestLock)
            {
                if (!IsInputOpen) { error = "No Midi In device is open."; return null; }
                lock (replyLock)
                {
                    expectedAddress = address;
                    expectedSize = size;
                    reply = new List<byte>();
                    // The event is reset before the RQ1 goes out, so a signal left over from an
                    // earlier request can't end this wait.
                    replied.Reset();
                }
                error = SendLong(outHandle, BuildRQ1(address, size));
                bool answered = error == null && replied.WaitOne(timeoutMs);
                lock (replyLock)
                {
                    byte[] data = answered ? reply.Take(size).ToArray() : null;
                    // Cleared under the lock so OnSysEx drops DT1 pieces that arrive late.
                    expectedAddress = null;
                    if (error == null && !answered)
                        error = "No reply from the Integra-7 (Device ID " + (DeviceId + 1) + ").";
                    return data;
                }
            }
        }

        private void OnInput(IntPtr handle, uint msgType, IntPtr instance, IntPtr param1, IntPtr param2)
        {
            // Runs on the driver's callback thread. Only completed long messages are handled, and
            // none once closing is set.
            if (msgType != (uint)MidiDeviceAbstract.MidiMsgTypes.MM_MIM_LONGDATA || closing) return;
            MidiDeviceAbstract.MidiHdr hdr = ReadHeader(param1);
            byte[] m = new byte[hdr.dwBytesRecorded];
            Marshal.Copy(hdr.lpData, m, 0, m.Length);
            // The bytes are copied out first, and then the buffer is queued again so the driver
            // can refill it.
            MidiDeviceAbstract.midiInAddBuffer(handle, param1, (uint)HeaderSize);
            OnSysEx(m);
        }

        // A DT1 from this device ID, with a good checksum, for the address still expected.
        private void OnSysEx(byte[] m)
        {
            // 14 bytes is the smallest DT1: 7 header bytes, 4 address bytes, one data byte, the
            // checksum and F7.
            if (m.Length < 14 || m[0] != 0xF0 || m[1] != 0x41 || m[2] != DeviceId || m[3] != 0 || m[4] != 0 || m[5] != 0x64 || m[6] != 0x12 || m[m.Length - 1] != 0xF7)
                return;
            // The checksum covers the bytes from the address up to but not including the checksum
            // byte: m.Length - 9 bytes starting at index 7.
            if (Checksum(m.Skip(7).Take(m.Length - 9)) != m[m.Length - 2]) return;
            lock (replyLock)
            {
                // A piece must carry the address that Integra7Link.Offset derives from the
                // expected start and the byte count already gathered; any other piece is dropped.
                if (expectedAddress == null || !m.Skip(7).Take(4).SequenceEqual(Integra7Link.Offset(expectedAddress, reply.Count))) return;
                reply.AddRange(m.Skip(11).Take(m.Length - 13));
                // The event is set once the reply holds at least the requested size, so an answer
                // split over several DT1 messages is gathered before the wait ends.
                if (reply.Count >= expectedSize) replied.Set();
            }
        }

        /// <summary>
        /// Where the name of part 'part' (0-15)'s temporary tone starts, by its bank MSB, and the
        /// name's length; null where the bank has no temporary tone.
        /// </summary>
        public static byte[] TemporaryToneNameAddress(int part, int msb, out int length)
        {
            length = 12;
            byte[] offset;
            switch (msb)
            {
                // MSBs not listed give null with length 0; MSB 88 is the only one with a 16-byte
                // name.
                case 87: case 121: offset = new byte[] { 0x00, 0x00, 0x00 }; break;
                case 95: offset = new byte[] { 0x01, 0x00, 0x00 }; break;
                case 89: offset = new byte[] { 0x02, 0x00, 0x00 }; break;
                case 88: offset = new byte[] { 0x03, 0x00, 0x00 }; length = 16; break;
                case 86: case 120: offset = new byte[] { 0x10, 0x00, 0x00 }; break;
                default: length = 0; return null;
            }
            // The first byte steps up from 0x19 once every four parts, and the second byte adds
            // 0x20 per part within that group, plus the bank's offset; part 5 with MSB 95 gives 1A
            // 21 00 00.
            return new byte[] { (byte)(0x19 + part / 4), (byte)((part % 4) * 0x20 + offset[0]), offset[1], offset[2] };
        }
    }
}
