// Stand-in for Melanchall.DryWetMidi (not served by the package registry): a MIDI file read with
// NAudio.Midi into tracks of channel events, with the file's tempo map.
using System;
using System.Collections.Generic;
using System.Linq;
using Melanchall.DryWetMidi.Common;

namespace Melanchall.DryWetMidi.Core
{
    public abstract class MidiEvent
    {
        internal long Time;   // absolute, in ticks
    }

    /// <summary>A channel message: its command nibble (0x80-0xE0), channel and data bytes.</summary>
    public class ChannelEvent : MidiEvent
    {
        public FourBitNumber Channel { get; set; }
        internal int Command;
        internal SevenBitNumber Data1, Data2;

        internal ChannelEvent With(int command, FourBitNumber channel, SevenBitNumber data1, SevenBitNumber data2)
        {
            ChannelEvent e = command == 0xC0 ? new ProgramChangeEvent() : new ChannelEvent();
            e.Time = Time;
            e.Command = command;
            e.Channel = channel;
            e.Data1 = data1;
            e.Data2 = data2;
            return e;
        }

        internal int ShortMessage { get { return Command | Channel | (Data1 << 8) | (Data2 << 16); } }
    }

    public sealed class ProgramChangeEvent : ChannelEvent { }

    public sealed class TrackChunk
    {
        public List<MidiEvent> Events { get; } = new List<MidiEvent>();
    }

    public sealed class MidiFile
    {
        internal readonly List<TrackChunk> Chunks = new List<TrackChunk>();
        internal int TicksPerQuarterNote;
        // (tick, microseconds per quarter note), in tick order
        internal readonly List<Tuple<long, int>> Tempo = new List<Tuple<long, int>>();

        public static MidiFile Read(string filePath)
        {
            NAudio.Midi.MidiFile source = new NAudio.Midi.MidiFile(filePath, false);
            MidiFile file = new MidiFile { TicksPerQuarterNote = source.DeltaTicksPerQuarterNote };
            for (int t = 0; t < source.Tracks; t++)
            {
                TrackChunk chunk = new TrackChunk();
                foreach (NAudio.Midi.MidiEvent e in source.Events[t])
                {
                    NAudio.Midi.TempoEvent tempo = e as NAudio.Midi.TempoEvent;
                    if (tempo != null) file.Tempo.Add(Tuple.Create(e.AbsoluteTime, tempo.MicrosecondsPerQuarterNote));
                    // Keeps only channel messages; DryWetMidi's Read also keeps meta and system
                    // exclusive events in the track, where this stub only records tempos on the
                    // side.
                    int message = (int)e.CommandCode < 0xF0 ? e.GetAsShortMessage() : 0;
                    if (message == 0) continue;
                    // Only program changes get a type of their own here; DryWetMidi gives note on,
                    // note off, control change and the other channel messages each their own
                    // class.
                    ChannelEvent c = (message & 0xF0) == 0xC0 ? new ProgramChangeEvent() : new ChannelEvent();
                    c.Time = e.AbsoluteTime;
                    c.Command = message & 0xF0;
                    c.Channel = (FourBitNumber)(byte)(message & 0x0F);
                    c.Data1 = (SevenBitNumber)(byte)(message >> 8);
                    c.Data2 = (SevenBitNumber)(byte)(message >> 16);
                    chunk.Events.Add(c);
                }
                file.Chunks.Add(chunk);
            }
            file.Tempo.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            return file;
        }

        /// <summary>The time of a tick from the start, following the tempo changes (120 bpm before the first).</summary>
        internal TimeSpan TimeOf(long tick)
        {
            double micros = 0;
            long at = 0;
            int perQuarter = 500000;
            foreach (var change in Tempo.Where(c => c.Item1 < tick))
            {
                micros += (double)(change.Item1 - at) * perQuarter / TicksPerQuarterNote;
                at = change.Item1;
                perQuarter = change.Item2;
            }
            micros += (double)(tick - at) * perQuarter / TicksPerQuarterNote;
            return TimeSpan.FromTicks((long)(micros * 10));
        }
    }

    public static class TrackChunkUtilities
    {
        public static IEnumerable<TrackChunk> GetTrackChunks(this MidiFile file)
        {
            return file.Chunks;
        }
    }
}
