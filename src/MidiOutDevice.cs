/*
 * Opens a Windows MIDI output port with no callback, sends packed short messages through it and
 * closes it.
 */
using System;
using System.Collections.Generic;

namespace MidiControl
{
    public class MidiOutDevice : MidiDeviceAbstract
    {
        /// <summary>
        /// Static lists shared by all output ports; each successful open appends its handle and
        /// device id at the same position, and closing leaves them in place.
        /// </summary>
        private static List<IntPtr> outHandle = new List<IntPtr>();
        private static List<String> outDeviceID = new List<String>();


        public bool MidiOutOpen()
        {
            // On failure nothing is added to the shared lists and the result is printed.
            MMResult result = midiOutOpen(ref handle, deviceId, IntPtr.Zero, 0, MidiCallbackFlags.NoCallBack);
            if (result == MMResult.NoError)
            {
                outHandle.Add(handle);
                outDeviceID.Add(deviceId.ToString());
                Console.WriteLine("MidiOut opened handle=" + handle.ToString() + ", deviceID=" + deviceId.ToString());
                return true;
            }
            else
            {
                Console.WriteLine("The MIDI OUT device open failed: result=" + result.ToString());
                return false;
            }
        }

        public bool MidiOutClose()
        {
            MMResult result = midiOutClose(handle);
            Console.WriteLine("The MIDI OUT device closed: result=" + result.ToString());

            // True only when the driver reports no error.
            if (result == MMResult.NoError) return true;
            return false;
        }

        /// <summary>
        /// Sends any packed short message, not only controllers. See encodeMidiMessage for the
        /// layout. Returns false when the port refused it.
        /// </summary>
        public bool SendCCMsg(uint msg)
        {
            MMResult result = midiOutShortMsg(this.handle, msg);
            return result == MMResult.NoError;
        }
    }
}
