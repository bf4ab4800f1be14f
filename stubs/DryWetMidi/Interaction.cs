// Stand-in for Melanchall.DryWetMidi (not served by the package registry): metric time.
using System;
using System.Linq;
using Melanchall.DryWetMidi.Core;

namespace Melanchall.DryWetMidi.Interaction
{
    public sealed class MetricTimeSpan
    {
        private readonly TimeSpan value;
        public MetricTimeSpan(TimeSpan value) { this.value = value; }
        public static implicit operator TimeSpan(MetricTimeSpan time) { return time.value; }
    }

    public static class TimedObjectUtilities
    {
        /// <summary>The time of the file's last event (only MetricTimeSpan is offered).</summary>
        public static TTimeSpan GetDuration<TTimeSpan>(this MidiFile file) where TTimeSpan : class
        {
            long last = file.Chunks.SelectMany(c => c.Events).Select(e => e.Time).DefaultIfEmpty(0).Max();
            return (TTimeSpan)(object)new MetricTimeSpan(file.TimeOf(last));
        }
    }
}
