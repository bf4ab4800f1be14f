/*
 * Declares the winmm entry points, enums and structures the MIDI ports use, plus the handle,
 * device number and name each port carries. ConfigMidiDevices asks winmm how many input and output
 * devices exist and makes a port object for each one whose caps can be read. The long-message
 * declarations at the end serve Integra7SysEx, which opens an input with a callback, queues
 * MidiHdr buffers and sends SysEx through midiOutLongMsg.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace MidiControl
{
    /// <summary>
    /// Base of the MIDI In and Out ports: the winmm handle, device number and name, and the winmm
    /// calls the ports use.
    /// </summary>
    public abstract class MidiDeviceAbstract
    {
        public IntPtr handle;
        public uint deviceId;
        public String deviceName;

        /// <summary>
        /// Clears both lists and fills them with one port per winmm device, numbered in order and
        /// named from the device's caps.
        /// </summary>
        public static void ConfigMidiDevices(ArrayList inDevices, ArrayList outDevices)
        {
            inDevices.Clear();
            outDevices.Clear();
            uint inCount = midiInGetNumDevs();
            for (uint i = 0; i < inCount; i++)
            {
                MidiInCaps caps = new MidiInCaps();
                // A device whose caps call fails is skipped, but the next one keeps its own winmm
                // number, so a port's deviceId can differ from its position in the list.
                if (midiInGetDevCaps((UIntPtr)i, ref caps, (uint)Marshal.SizeOf(caps)) == MMResult.NoError)
                    inDevices.Add(new MidiInDevice { deviceId = i, deviceName = caps.szPname });
            }
            uint outCount = midiOutGetNumDevs();
            for (uint i = 0; i < outCount; i++)
            {
                MidiOutCaps caps = new MidiOutCaps();
                if (midiOutGetDevCaps((UIntPtr)i, ref caps, (uint)Marshal.SizeOf(caps)) == MMResult.NoError)
                    outDevices.Add(new MidiOutDevice { deviceId = i, deviceName = caps.szPname });
            }
        }

        /// <summary>
        /// Values follow the winmm result codes, so a returned uint converts straight to a name;
        /// Unprepared and StillPlaying are the MIDI-specific codes 64 and 65.
        /// </summary>
        public enum MMResult : uint
        {
            NoError = 0, Error = 1, BadDeviceId = 2, NotEnabled = 3, Allocated = 4, InvalidHandle = 5,
            NoDriver = 6, NoMem = 7, InvalidFlag = 10, InvalidParam = 11, StillPlaying = 65, Unprepared = 64
        }

        [Flags]
        public enum MidiCallbackFlags : uint
        {
            NoCallBack = 0x00000,
            MidiIoStatus = 0x00020,
            /// <summary>
            /// Tells midiInOpen that the callback argument is a function pointer;
            /// Integra7SysEx.OpenInput passes this flag.
            /// </summary>
            Function = 0x30000
        }

        public enum MidiMsgTypes : uint
        {
            /// <summary>
            /// The message numbers winmm passes to a callback; Integra7SysEx acts only on
            /// MM_MIM_LONGDATA.
            /// </summary>
            MM_MIM_OPEN = 0x3C1, MM_MIM_CLOSE = 0x3C2, MM_MIM_DATA = 0x3C3, MM_MIM_LONGDATA = 0x3C4,
            MM_MIM_ERROR = 0x3C5, MM_MIM_LONGERROR = 0x3C6, MM_MOM_OPEN = 0x3C7, MM_MOM_CLOSE = 0x3C8, MM_MOM_DONE = 0x3C9
        }

        /// <summary>
        /// Field order, sizes and the 32-character ANSI name must match winmm's input caps
        /// structure, since its size is passed in from Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        protected struct MidiInCaps
        {
            public ushort wMid;
            public ushort wPid;
            public uint vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
            public uint dwSupport;
        }

        /// <summary>
        /// The same rule holds for the output caps, which add technology, voice, note and
        /// channel-mask fields before dwSupport.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        protected struct MidiOutCaps
        {
            public ushort wMid;
            public ushort wPid;
            public uint vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
            public ushort wTechnology;
            public ushort wVoices;
            public ushort wNotes;
            public ushort wChannelMask;
            public uint dwSupport;
        }

        [DllImport("winmm.dll")]
        protected static extern uint midiInGetNumDevs();
        [DllImport("winmm.dll", CharSet = CharSet.Ansi)]
        protected static extern MMResult midiInGetDevCaps(UIntPtr deviceId, ref MidiInCaps caps, uint size);
        [DllImport("winmm.dll")]
        protected static extern MMResult midiInOpen(ref IntPtr handle, uint deviceId, MidiInProc proc, uint instance, MidiCallbackFlags flags);
        [DllImport("winmm.dll")]
        protected internal static extern MMResult midiInClose(IntPtr handle);

        [DllImport("winmm.dll")]
        protected static extern uint midiOutGetNumDevs();
        [DllImport("winmm.dll", CharSet = CharSet.Ansi)]
        protected static extern MMResult midiOutGetDevCaps(UIntPtr deviceId, ref MidiOutCaps caps, uint size);
        /// <summary>
        /// The callback is a plain pointer here, so a caller can pass IntPtr.Zero together with
        /// NoCallBack.
        /// </summary>
        [DllImport("winmm.dll")]
        protected static extern MMResult midiOutOpen(ref IntPtr handle, uint deviceId, IntPtr proc, uint instance, MidiCallbackFlags flags);
        [DllImport("winmm.dll")]
        protected static extern MMResult midiOutClose(IntPtr handle);
        [DllImport("winmm.dll")]
        protected static extern MMResult midiOutShortMsg(IntPtr handle, uint message);

        // The long (SysEx) messages, used by Integra7SysEx.
        internal delegate void MidiInLongProc(IntPtr handle, uint msgType, IntPtr instance, IntPtr param1, IntPtr param2);

        /// <summary>
        /// Must match winmm's MIDIHDR. The pointer-sized fields make its size follow the process's
        /// pointer width, which is why callers size it with Marshal.SizeOf. The dwReserved array
        /// has to be given 8 entries before marshalling, as the callers do.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MidiHdr
        {
            public IntPtr lpData;
            public uint dwBufferLength;
            public uint dwBytesRecorded;
            public IntPtr dwUser;
            public uint dwFlags;
            public IntPtr lpNext;
            public IntPtr reserved;
            public uint dwOffset;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public IntPtr[] dwReserved;
        }
        /// <summary>
        /// The dwFlags bit the driver sets once it has finished with a buffer; SendLong polls it.
        /// </summary>
        internal const uint MHDR_DONE = 1;

        /// <summary>
        /// A second import of midiInOpen, whose callback type is the long-message delegate and
        /// whose instance argument is pointer-sized.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "midiInOpen")]
        internal static extern MMResult midiInOpenLong(ref IntPtr handle, uint deviceId, MidiInLongProc proc, IntPtr instance, MidiCallbackFlags flags);
        [DllImport("winmm.dll")]
        internal static extern MMResult midiInPrepareHeader(IntPtr handle, IntPtr header, uint size);
        [DllImport("winmm.dll")]
        internal static extern MMResult midiInUnprepareHeader(IntPtr handle, IntPtr header, uint size);
        [DllImport("winmm.dll")]
        internal static extern MMResult midiInAddBuffer(IntPtr handle, IntPtr header, uint size);
        [DllImport("winmm.dll")]
        internal static extern MMResult midiInStart(IntPtr handle);
        [DllImport("winmm.dll")]
        internal static extern MMResult midiInStop(IntPtr handle);
        [DllImport("winmm.dll")]
        internal static extern MMResult midiInReset(IntPtr handle);
        /// <summary>
        /// Out headers must be prepared before midiOutLongMsg and unprepared after the driver is
        /// done with them, before their memory is freed.
        /// </summary>
        [DllImport("winmm.dll")]
        internal static extern MMResult midiOutPrepareHeader(IntPtr handle, IntPtr header, uint size);
        [DllImport("winmm.dll")]
        internal static extern MMResult midiOutUnprepareHeader(IntPtr handle, IntPtr header, uint size);
        [DllImport("winmm.dll")]
        internal static extern MMResult midiOutLongMsg(IntPtr handle, IntPtr header, uint size);
    }
}
