/*
 * Holds process-wide MIDI state in static fields: the last received message, which setMidi fills
 * and initMidi clears, a first-in-first-out log of text lines, and device-name and listener lists
 * that are stored only on their first call. encodeMidiMessage goes the other way, packing a
 * command name and values into the short-message word that MidiOutDevice.SendCCMsg sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidiControl
{
    internal static class MidiDeviceImpl
    {
        /// <summary>
        /// Set true by setMidi, back to false only by initMidi.
        /// </summary>
        public static bool midiReceived = false;
        public static string cmd;
        /// <summary>
        /// Channel as handed to setMidi; MidiInDevice passes it one-based.
        /// </summary>
        public static uint channel, data1, data2;

        private static List<String> midiInDevices;
        private static List<String> midiOutDevices;
        public static List<MidiItem> cmdListener;
        public static List<String> log;

        public static void initMidi()
        {
            midiReceived = false;
            cmd = "";
            channel = 0;
            data1 = 0;
            data2 = 0;
        }

        public static void setMidi(String c, uint ch, uint d1, uint d2)
        {
            midiReceived = true;
            cmd = c;
            channel = ch;
            data1 = d1;
            data2 = d2;
        }

        public static void addLog(String s)
        {
            if (log == null) log = new List<string>();
            // Empty strings are dropped, so they never count toward getLogCount.
            if (!s.Equals("")) log.Add(s);
        }

        public static int getLogCount()
        {
            if (log == null) return 0;
            return log.Count();
        }

        /// <summary>
        /// Removes and returns the oldest line; call it only after getLogCount reports more than
        /// zero, since it indexes the list directly.
        /// </summary>
        public static String getLog()
        {
            String x = log[0];
            log.RemoveAt(0);
            return x;
        }

        public static void setMidiDeviceNames(List<String> inList, List<String> outList)
        {
            // Only do this once
            if (midiInDevices == null)
                midiInDevices = new List<String>(inList);
            if (midiOutDevices == null)
                midiOutDevices = new List<String>(outList);
        }

        /// <summary>
        /// Only the first list is copied; later calls keep that copy and just print its entries to
        /// the console.
        /// </summary>
        public static void setMidiListener(List<MidiItem> list)
        {
            // Only do this once
            if (cmdListener == null)
                cmdListener = new List<MidiItem>(list);

            // CHECK IF IT IS COPIED
            for (int i = 0; i < cmdListener.Count; i++)
            {
                MidiItem m = cmdListener[i];
                Console.WriteLine("Listener: " + m.device + ", " + m.description);
            }

        }

        /// <summary>
        /// Packs the status in the low byte, data1 in bits 8 to 15 and data2 in bits 16 to 23, so
        /// CC on channel 0 with data1 7 and data2 100 gives 0x6407B0. The channel is added, not
        /// masked, so it must be 0 to 15; an unmatched command returns 0.
        /// </summary>
        public static uint encodeMidiMessage(String cmd, uint channel, uint data1, uint data2)
        {
            uint msg = 0x00000000;
            if (cmd.Equals("PC"))
            {
                //0000 pppp 0000 0000 0000 cccc 1100 0000
                uint c = channel;
                uint d1 = data1;

                // A program change carries one data byte, so data2 is ignored and bits 16 to 23
                // stay zero.
                uint d2 = 0x00;

                msg = (d2 << 16);
                msg += (d1 << 8);
                msg += 0x00c0 + c;
            }
            else if (cmd.Equals("NT-ON"))
            {
                //0000 vvvv 0000 0nnn 0nnn cccc 1001 0000
                uint c = channel;
                uint d1 = data1;
                uint d2 = data2;

                msg = (d2 << 16);
                msg += (d1 << 8);
                msg += 0x90 + c;
            }
            else if (cmd.Equals("NT-OFF"))
            {
                //0000 vvvv 0000 0nnn 0nnn cccc 1000 0000
                uint c = channel;
                uint d1 = data1;
                uint d2 = data2;

                msg = (d2 << 16);
                msg += (d1 << 8);
                msg += 0x80 + c;
            }
            else if (cmd.Equals("CC"))
            {
                uint c = channel;
                uint d1 = data1;
                uint d2 = data2;

                msg = (d2 << 16);
                msg += (d1 << 8);
                msg += 0xb0 + c;
            }
            return msg;
        }
    }

}
