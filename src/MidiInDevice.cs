/*
 * Opens a Windows MIDI input port through the base class and has the driver call MidiInMsgHandler
 * for each event. Data events are decoded from the packed short message into a command name,
 * zero-based channel and two data bytes; each one is written to the shared log in MidiDeviceImpl
 * and stored there as the last message with a one-based channel. Opening resets that shared state
 * first, and the device name is looked up again from the system list on every message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MidiControl
{
    /// <summary>
    /// Signature the driver callback must match; param1 carries the packed short message for data
    /// events.
    /// </summary>
    public delegate void MidiInProc(IntPtr handle, UInt32 msgType, UInt32 instance, UInt32 param1, UInt32 param2);


    public class MidiInDevice : MidiDeviceAbstract
    {
        /// <summary>
        /// Shared by every instance: when false, debugConsole prints nothing.
        /// </summary>
        public static Boolean debug = true;

        /// <summary>
        /// Kept in a field so the delegate stays reachable for as long as the driver holds a
        /// pointer to it.
        /// </summary>
        public MidiInProc midiInCallback;

        /// <summary>
        /// Stays -1 until an open succeeds. Each port keeps its own, so parseMidiReceived names the
        /// device that this port opened.
        /// </summary>
        private int deviceID = -1;
        /// <summary>
        /// Static, so all input ports share these lists; parseMidiReceived refills them on each
        /// message.
        /// </summary>
        private static List<String> midiInDevices = new List<String>();
        private static List<String> midiOutDevices = new List<String>();

        public bool MidiInOpen()
        {
            // Clears the shared last-message state before the port can deliver anything.
            MidiDeviceImpl.initMidi();

            midiInCallback = this.MidiInMsgHandler;
            // deviceId is also passed as the callback's instance value.
            MMResult result = midiInOpen(ref handle, deviceId, midiInCallback, deviceId, MidiCallbackFlags.Function | MidiCallbackFlags.MidiIoStatus);
            if (result == MMResult.NoError)
            {
                debugConsole("MidiIn opened handle=" + handle.ToString() + ", deviceID=" + deviceId.ToString());
                deviceID = (int)deviceId;
                return true;
            }
            return false;
        }

        public bool MidiInClose()
        {
            MMResult result = midiInClose(handle);
            debugConsole("The MIDI IN device closed: result=" + result.ToString());

            if (result == MMResult.NoError) return true;
            return false;
        }

        public void MidiInMsgHandler(IntPtr handle, UInt32 msgType, UInt32 instance, UInt32 param1, UInt32 param2)
        {
            // Only data events reach the decoder; open, close, error and any other type just
            // print.
            switch ((MidiMsgTypes)msgType) 
            {
                case MidiMsgTypes.MM_MIM_ERROR:
                    debugConsole("Callback: A MIDI error was received.");
                    break;
                case MidiMsgTypes.MM_MIM_OPEN:
                    debugConsole("Callback: The MIDI IN device is opened.");
                    break;
                case MidiMsgTypes.MM_MIM_CLOSE:
                    debugConsole("Callback: The MIDI IN device is closed.");
                    break;
                case MidiMsgTypes.MM_MIM_DATA:
                    parseMidiReceived(handle, param1, param2);
                    break;
                default:
                    debugConsole("Callback: An unidentified message was received.");
                    break;
            }
        }


        private void parseMidiReceived(IntPtr handle, uint param1, uint param2)
        {
            // Get the midi device names from the system configuration
            Utilities.GetMidiDevices(midiInDevices, midiOutDevices);

            // Automatically select the (single) device being used.
            deviceName = midiInDevices[deviceID];

            // Get status bit decoded, convert to PC, CC, and NT values
            String cmd = "";
            uint c = 0;
            uint d1=0;
            uint d2=0;

            // On a little-endian machine the low byte comes first: for param1 0x6407B2, a[0] is
            // 0xB2 (status), a[1] is 0x07 and a[2] is 0x64.
            byte[] a = BitConverter.GetBytes(param1);
            byte cv = (byte)(a[0] >> 4);
            // Shifting left then right inside a byte clears the high nibble: 0xB2 becomes 0x20 and
            // then 0x02, channel 2.
            byte chv = a[0];
            chv <<= 4;
            chv >>= 4;
            c = chv;
            if (cv.Equals(0xb))
            {
                cmd = "CC";
                d1 = a[1];
                d2 = a[2];
                String s = "Midi Received CC: device=" + deviceName + " command=" + cmd + ", channel=" + c.ToString() + ", data1=" + d1.ToString() + ", data2=" + d2.ToString();
                MidiDeviceImpl.addLog(s);
                // The log line shows the zero-based channel while the stored channel is one-based,
                // so channel 2 is stored as 3.
                MidiDeviceImpl.setMidi(cmd, c+1, d1, d2);
                debugConsole(s);
            }
            else if (cv.Equals(0xc))
            {
                cmd = "PC";
                d1 = a[1];
                // A program change has one data byte, so data2 is forced to 0.
                d2 = 0x00;
                String s = "Midi Received PC: device=" + deviceName + " command=" + cmd + ", channel=" + c.ToString() + ", data1=" + d1.ToString() + ", data2=" + d2.ToString();
                MidiDeviceImpl.addLog(s);
                MidiDeviceImpl.setMidi(cmd, c+1, d1, d2);
                debugConsole(s);
            }
            else if (cv.Equals(0x9))
            {
                cmd = "NTON";
                d1 = a[1];
                d2 = a[2];
                String s = "Midi Received NTON: device=" + deviceName + " command=" + cmd + ", channel=" + c.ToString() + ", data1=" + d1.ToString() + ", data2=" + d2.ToString();
                MidiDeviceImpl.addLog(s);
                MidiDeviceImpl.setMidi(cmd, c+1, d1, d2);
                debugConsole(s);
            }
            else if (cv.Equals(0x8))
            {
                cmd = "NTOFF";
                d1 = a[1];
                d2 = a[2];
                String s = "Midi Received NTOFF: device=" + deviceName + " command=" + cmd + ", channel=" + c.ToString() + ", data1=" + d1.ToString() + ", data2=" + d2.ToString();
                MidiDeviceImpl.addLog(s);
                MidiDeviceImpl.setMidi(cmd, c+1, d1, d2);
                debugConsole(s);
            }
            else debugConsole("Midi received, but not recognized. (Must be PC, CC, or NT. SysEx not yet implemented)");
        }

        public void debugConsole(String s)
        {
            if (debug) Console.WriteLine(s);
        }
    }
}
