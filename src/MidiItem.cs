/*
 * Holds one MIDI command entry: a device, type, channel, bank bytes, two parameters, a description
 * and a SysEx string, all set once by the constructor.
 */
using System;

namespace MidiControl
{
    public class MidiItem
    {
        /// <summary>
        /// The required and optional marks are comments only; the constructor takes every field and
        /// checks none.
        /// </summary>
        public /*required*/ int index;
        public /*required*/ String device;
        public /*optional*/ int msb;
        public /*optional*/ int lsb;
        public /*required*/ String type;
        public /*optional*/ int channel;
        public /*required*/ int parm1;
        public /*optional*/ int parm2;
        public /*required*/ String description;
        public /*required*/ String sysex;

        public MidiItem(int index, String device, int msb, int lsb, String type, int channel, int parm1, int parm2, String description, String sysex)
        {
            this.index = index;
            this.device = device;
            this.msb = msb;
            this.lsb = lsb;
            this.type = type;
            this.channel = channel;
            this.parm1 = parm1;
            this.parm2 = parm2;
            this.description = description;
            this.sysex = sysex;
        }

    }
}
