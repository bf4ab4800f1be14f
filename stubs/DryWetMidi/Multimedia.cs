// Stand-in for Melanchall.DryWetMidi (not served by the package registry): plays a MIDI file's
// events at their times to a winmm Out port (NAudio.Midi's MidiOut), each channel event through
// EventCallback and each note through NoteCallback.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Melanchall.DryWetMidi.Common;
using Melanchall.DryWetMidi.Core;
using Melanchall.DryWetMidi.Interaction;

namespace Melanchall.DryWetMidi.Multimedia
{
    public delegate MidiEvent EventCallback(MidiEvent rawEvent, long rawTime, TimeSpan playbackTime);
    public delegate NotePlaybackData NoteCallback(NotePlaybackData rawNoteData, long rawTime, long rawLength, TimeSpan playbackTime);

    public sealed class NotePlaybackData
    {
        public NotePlaybackData(SevenBitNumber noteNumber, SevenBitNumber velocity, SevenBitNumber offVelocity, FourBitNumber channel)
        {
            NoteNumber = noteNumber;
            Velocity = velocity;
            OffVelocity = offVelocity;
            Channel = channel;
        }
        public SevenBitNumber NoteNumber { get; }
        public SevenBitNumber Velocity { get; }
        public SevenBitNumber OffVelocity { get; }
        public FourBitNumber Channel { get; }
    }

    public sealed class OutputDevice : IDisposable
    {
        internal readonly NAudio.Midi.MidiOut Port;
        private OutputDevice(NAudio.Midi.MidiOut port) { Port = port; }

        public static OutputDevice GetByName(string name)
        {
            for (int i = 0; i < NAudio.Midi.MidiOut.NumberOfDevices; i++)
                if (NAudio.Midi.MidiOut.DeviceInfo(i).ProductName == name)
                    return new OutputDevice(new NAudio.Midi.MidiOut(i));
            throw new ArgumentException("There is no MIDI output device named '" + name + "'.");
        }

        public void Dispose() { Port.Dispose(); }
    }

    public sealed class Playback : IDisposable
    {
        public EventCallback EventCallback { get; set; }
        public NoteCallback NoteCallback { get; set; }
        public bool IsRunning { get { return thread != null && thread.IsAlive && !stopRequested; } }

        private readonly MidiFile file;
        private readonly OutputDevice device;
        private readonly Stopwatch clock = new Stopwatch();
        private Thread thread;
        private volatile bool stopRequested;

        internal Playback(MidiFile file, OutputDevice device)
        {
            this.file = file;
            this.device = device;
        }

        public void Start()
        {
            if (IsRunning) return;
            stopRequested = false;
            // Always plays from the start; DryWetMidi's Start after Stop goes on from where
            // playback stopped.
            clock.Restart();
            thread = new Thread(Play) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            // Notes still sounding are left sounding, whereas DryWetMidi's Playback by default
            // sends their note-offs on Stop.
            stopRequested = true;
            clock.Stop();
        }

        public TTimeSpan GetCurrentTime<TTimeSpan>() where TTimeSpan : class
        {
            return (TTimeSpan)(object)new MetricTimeSpan(clock.Elapsed);
        }

        public void Dispose() { Stop(); }

        private static bool IsNoteOff(ChannelEvent e) { return e.Command == 0x80 || (e.Command == 0x90 && e.Data2 == 0); }

        private void Play()
        {
            List<ChannelEvent> events = file.Chunks.SelectMany(c => c.Events).OfType<ChannelEvent>().OrderBy(e => e.Time).ToList();
            // Each note-off follows what NoteCallback made of its note-on.
            var playing = new Dictionary<int, NotePlaybackData>();
            foreach (ChannelEvent raw in events)
            {
                TimeSpan at = file.TimeOf(raw.Time);
                while (!stopRequested && clock.Elapsed < at) Thread.Sleep(Math.Max(1, Math.Min(20, (int)(at - clock.Elapsed).TotalMilliseconds)));
                if (stopRequested) break;
                int key = raw.Channel << 7 | raw.Data1;
                ChannelEvent e = raw.With(raw.Command, raw.Channel, raw.Data1, raw.Data2);
                if (raw.Command == 0x90 && !IsNoteOff(raw))
                {
                    NotePlaybackData note = new NotePlaybackData(raw.Data1, raw.Data2, (SevenBitNumber)0, raw.Channel);
                    if (NoteCallback != null)
                    {
                        ChannelEvent off = events.FirstOrDefault(o => o.Time >= raw.Time && o != raw && IsNoteOff(o) && o.Channel == raw.Channel && o.Data1 == raw.Data1);
                        // A null from NoteCallback plays the note unchanged here; in DryWetMidi a
                        // null result means the note is not played.
                        note = NoteCallback(note, raw.Time, off == null ? 0 : off.Time - raw.Time, at) ?? note;
                    }
                    playing[key] = note;
                    e = raw.With(0x90, note.Channel, note.NoteNumber, note.Velocity);
                }
                else if (IsNoteOff(raw) && playing.TryGetValue(key, out NotePlaybackData on))
                {
                    playing.Remove(key);
                    e = raw.With(raw.Command, on.Channel, on.NoteNumber, raw.Data2);
                }
                ChannelEvent sent = (EventCallback == null ? e : EventCallback(e, raw.Time, at)) as ChannelEvent;
                if (sent != null) device.Port.Send(sent.ShortMessage);
            }
            stopRequested = true;
            clock.Stop();
        }
    }

    public static class PlaybackUtilities
    {
        public static Playback GetPlayback(this MidiFile file, OutputDevice outputDevice)
        {
            return new Playback(file, outputDevice);
        }
    }
}
