using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MidiControl
{
    // A round knob drawn by itself. The arc runs from CenterValue (or from Minimum with
    // ArcFromMinimum) to the value. Dragging up/right raises it, down/left lowers it; a
    // double-click goes back to the centre.
    public class MixerKnob : MixerControl
    {
        public int CenterValue = 64;
        public bool ArcFromMinimum;
        private Point dragStart;
        private int dragStartValue;

        public MixerKnob() : base(64) { }

        protected override int ResetValue { get { return CenterValue; } }

        /// <summary>Pan text: 64 "C", below it "L n", above it "R n".</summary>
        public static string PanText(int value)
        {
            return value == 64 ? "C" : value < 64 ? "L" + (64 - value) : "R" + (value - 64);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Enabled || e.Button != MouseButtons.Left) return;
            dragging = true;
            dragStart = e.Location;
            dragStartValue = value;
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging) SetByUser(dragStartValue + (e.X - dragStart.X) + (dragStart.Y - e.Y));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int size = Math.Min(Width, Height) - 6;
            Rectangle r = new Rectangle((Width - size) / 2, (Height - size) / 2, size, size);
            // 270 degrees of travel, from the lower left (135) clockwise to the lower right.
            Func<int, float> angle = v => 135f + 270f * (v - Minimum) / Math.Max(1, Maximum - Minimum);
            using (Pen track = new Pen(Color.FromArgb(70, 74, 84), 3))
                g.DrawArc(track, r, 135, 270);
            float from = angle(ArcFromMinimum ? Minimum : CenterValue), to = angle(value);
            using (Pen arc = new Pen(Enabled ? Color.FromArgb(90, 170, 255) : Color.Gray, 3))
                if (to != from) g.DrawArc(arc, r, Math.Min(from, to), Math.Abs(to - from));
            Rectangle inner = Rectangle.Inflate(r, -5, -5);
            using (SolidBrush body = new SolidBrush(Color.FromArgb(30, 32, 36)))
                g.FillEllipse(body, inner);
            double rad = angle(value) * Math.PI / 180;
            PointF c = new PointF(inner.X + inner.Width / 2f, inner.Y + inner.Height / 2f);
            using (Pen pointer = new Pen(Color.White, 2))
                g.DrawLine(pointer, c, new PointF(c.X + (float)Math.Cos(rad) * inner.Width / 2f, c.Y + (float)Math.Sin(rad) * inner.Height / 2f));
        }
    }
}
