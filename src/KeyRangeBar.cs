using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    // A 128-key horizontal range picker. A part sounds only on notes inside its key range, and it can
    // fade in over fade lengths at either end. The bar shows the 128 keys with C notes marked, the
    // lower and upper ends shown as draggable handles, and the two fade lengths drawn outside the ends.
    // RangeCommitted fires when the range settles (on mouse-up), RangeChanging on every drag move.
    public class KeyRangeBar : Control
    {
        public event EventHandler RangeCommitted;
        public event EventHandler RangeChanging;

        /// <summary>
        /// Key numbers 0-127. Lower is kept at or below Upper while dragging, but a value set from
        /// code is not checked; painting swaps them if needed.
        /// </summary>
        public int Lower = 0;
        public int Upper = 127;
        public int FadeLower = 0;     // fade-in length below Lower, in keys
        public int FadeUpper = 0;     // fade-out length above Upper, in keys

        public Color BarColor = Color.FromArgb(60, 140, 230);
        public bool ShowLabels;       // inert display: note names, no handles

        private const int DragNone = 0, DragLower = 1, DragUpper = 2, DragMove = 3;
        private int drag = DragNone;
        private int dragStartKey;
        private int dragStartLower;
        private int dragStartUpper;

        public KeyRangeBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(512, 24);
        }

        /// <summary>
        /// Keys are given equal widths; at the default 512 px wide each key is 4 px.
        /// </summary>
        private float KeyWidth => Width / 128f;

        /// <summary>
        /// Clamped so a drag held past either edge while the mouse is captured still gives a valid
        /// key.
        /// </summary>
        private int KeyAt(int x) => Math.Max(0, Math.Min(127, (int)(x / KeyWidth)));

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Color.White);
            float kw = KeyWidth;

            // The black keys shaded, with a line at each C.
            for (int k = 0; k < 128; k++)
            {
                // The ShowLabels look draws real-looking black keys at 60% height; the editing
                // look uses pale shading for the whole height.
                if (Black[k % 12])
                    using (SolidBrush b = new SolidBrush(ShowLabels ? Color.FromArgb(40, 40, 40) : Color.FromArgb(225, 228, 233)))
                        g.FillRectangle(b, k * kw, 0, kw, ShowLabels ? (float)Height * 0.6f : (float)Height);
                if (k % 12 == 0)
                    using (Pen cp = new Pen(Color.FromArgb(180, 185, 195)))
                        g.DrawLine(cp, k * kw, 0, k * kw, Height);
            }
            if (ShowLabels)
            {
                using (Font sf = new Font("Microsoft Sans Serif", 7f))
                    for (int k = 0; k < 128; k += 12)
                        g.DrawString(Integra7Link.NoteName(k), sf, Brushes.Black, k * kw + 1, Height - 13);
                using (Pen op = new Pen(Color.Gray)) g.DrawRectangle(op, 0, 0, Width - 1, Height - 1);
                return;
            }
            if (!Enabled)
            {
                using (Pen op = new Pen(Color.Silver)) g.DrawRectangle(op, 0, 0, Width - 1, Height - 1);
                return;
            }

            // The active range: a solid band from Lower to Upper, lifted off the keys, with the two
            // end handles.
            int a = Math.Min(Lower, Upper), b2 = Math.Max(Lower, Upper);
            // x2 is the right edge of the upper key, so a one-key range still shows one key wide.
            float x1 = a * kw, x2 = (b2 + 1) * kw;
            RectangleF band = new RectangleF(x1, 4, Math.Max(2, x2 - x1), Height - 8);
            using (SolidBrush sb = new SolidBrush(Color.FromArgb(170, BarColor)))
                g.FillRectangle(sb, band);
            // The fade lengths are drawn as a translucent band outside the range.
            using (SolidBrush fb = new SolidBrush(Color.FromArgb(70, BarColor)))
            {
                if (FadeLower > 0)
                    g.FillRectangle(fb, Math.Max(0, x1 - FadeLower * kw), 6, Math.Min(x1, FadeLower * kw), Height - 12);
                if (FadeUpper > 0)
                    g.FillRectangle(fb, x2, 6, Math.Min(Width - x2, FadeUpper * kw), Height - 12);
            }
            using (Pen edge = new Pen(BarColor, 2))
            {
                g.DrawLine(edge, x1, 2, x1, Height - 2);
                g.DrawLine(edge, x2, 2, x2, Height - 2);
            }
            using (Font f = new Font("Microsoft Sans Serif", 7f, FontStyle.Bold))
            {
                string label = Integra7Link.NoteName(a) + " - " + Integra7Link.NoteName(b2);
                SizeF sz = g.MeasureString(label, f);
                // The label is centred on the band, but kept inside the control when the band is
                // near either end.
                float lx = Math.Max(1, Math.Min(Width - sz.Width - 1, (x1 + x2 - sz.Width) / 2));
                g.DrawString(label, f, Brushes.Black, lx, (Height - sz.Height) / 2);
            }

            using (Pen op = new Pen(Color.Silver)) g.DrawRectangle(op, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (ShowLabels || !Enabled) return;
            int key = KeyAt(e.X);
            if (drag == DragNone)
            {
                // Handles are hit within 5 px of an edge; these checks are tested before the
                // inside of the band, so a narrow range can still be resized.
                float x1 = Lower * KeyWidth, x2 = (Upper + 1) * KeyWidth;
                Cursor = (Math.Abs(e.X - x1) < 5 || Math.Abs(e.X - x2) < 5) ? Cursors.SizeWE
                    : (e.X > x1 && e.X < x2) ? Cursors.Hand : Cursors.Default;
                return;
            }
            // Each end is held back by the other, so the ends can meet but never cross.
            if (drag == DragLower) Lower = Math.Min(key, Upper);
            else if (drag == DragUpper) Upper = Math.Max(key, Lower);
            else // move the whole range, setting both ends
            {
                int delta = key - dragStartKey;
                // The move keeps the starting width and clamps Lower to 0..127-width, so the whole
                // band stops at either end instead of shrinking.
                int width = dragStartUpper - dragStartLower;
                int newLower = Math.Max(0, Math.Min(127 - width, dragStartLower + delta));
                Lower = newLower;
                Upper = newLower + width;
            }
            Invalidate();
            RangeChanging?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (ShowLabels || !Enabled || e.Button != MouseButtons.Left) return;
            float x1 = Lower * KeyWidth, x2 = (Upper + 1) * KeyWidth;
            // Resizing the lower end is tested first, so when both edges are within 5 px of the
            // click the lower end is picked.
            if (Math.Abs(e.X - x1) < 5) drag = DragLower;
            else if (Math.Abs(e.X - x2) < 5) drag = DragUpper;
            else if (e.X > x1 && e.X < x2) drag = DragMove;
            else
            {
                // Click outside the band: move the nearest end to there.
                if (e.X < x1) { drag = DragLower; Lower = KeyAt(e.X); }
                else { drag = DragUpper; Upper = KeyAt(e.X); }
            }
            // Taken after any jump, so a move drag measures its delta from this point.
            dragStartKey = KeyAt(e.X);
            dragStartLower = Lower;
            dragStartUpper = Upper;
            // Capture keeps mouse moves and the release coming here after the pointer leaves the
            // bar, so the drag always ends with a commit.
            Capture = true;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (drag == DragNone) return;
            drag = DragNone;
            Capture = false;
            // Raised once per drag, even a click that changed nothing, so users should treat it as
            // a point to write the value.
            RangeCommitted?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        private static readonly bool[] Black = { false, true, false, true, false, false, true, false, true, false, true, false };
    }
}
