/*
 * Plots the combined gain of a low shelf, a peaking midrange and a high shelf in dB across 20 Hz
 * to 20 kHz on a logarithmic frequency axis. The public fields are read only when painting, so a
 * caller that changes them has to Invalidate the control to see the new curve. OnPaint draws the
 * frequency and dB grid first, then samples Response once per pixel column and joins the samples
 * into one line.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MidiControl
{
    // Draws the shape of an EQ: low + midrange + high plotted as dB against frequency. It is a picture
    // of what the settings do, not something to drag.
    public class EqCurveControl : Control
    {
        public bool EqOn = true;
        public double LowFreq = 200, LowGain = 0;
        public double MidFreq = 1000, MidGain = 0, MidQ = 1;
        public double HighFreq = 4000, HighGain = 0;

        public EqCurveControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(420, 150);
            BackColor = Color.FromArgb(30, 32, 38);
        }

        // The combined response at a frequency: a low shelf + a peaking midrange + a high shelf.
        private double Response(double f)
        {
            // The shelf reaches half its gain at the corner frequency: with LowGain 6 and f equal
            // to LowFreq the denominator is 2, giving 3 dB. The high shelf is the mirror image,
            // using HighFreq / f.
            double low = LowGain / (1 + Math.Pow(f / LowFreq, 2));
            double high = HighGain / (1 + Math.Pow(HighFreq / f, 2));
            // q is zero at MidFreq, so the full MidGain applies there, and a larger MidQ narrows
            // the bump. With MidQ 1, MidFreq 1000 and f 2000, q is 1.5 and mid is MidGain / 3.25.
            double q = MidQ * (f / MidFreq - MidFreq / f);
            double mid = MidGain / (1 + q * q);
            return low + mid + high;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(BackColor);
            int w = Width - 1, h = Height - 1;
            double lmin = Math.Log10(20);
            double lmax = Math.Log10(20000);
            // Maps log frequency linearly onto the width, so 20 Hz lands at x 0 and 20 kHz at x w.
            Func<double, float> xOf = f => (float)((Math.Log10(f) - lmin) / (lmax - lmin) * w);
            // 0 dB sits at mid height and ±15 dB lands 6 pixels inside the edge: with h 149, 15 dB
            // gives 74.5 - 68.5 = 6.
            Func<double, float> yOf = db => (float)((h / 2.0) - db / 15.0 * (h / 2.0 - 6));

            using (Pen grid = new Pen(Color.FromArgb(55, 58, 66), 1))
            using (Brush gb = new SolidBrush(Color.FromArgb(130, 135, 145)))
            using (Font sf = new Font("Microsoft Sans Serif", 7f))
            {
                foreach (double f in new double[] { 50, 100, 200, 500, 1000, 2000, 5000, 10000 })
                {
                    float x = xOf(f);
                    g.DrawLine(grid, x, 0, x, h);
                    g.DrawString(f >= 1000 ? (f / 1000) + "k" : f.ToString(), sf, gb, x + 2, h - 12);
                }
                foreach (double d in new double[] { -12, -6, 0, 6, 12 })
                {
                    float y = yOf(d);
                    g.DrawLine(grid, 0, y, w, y);
                    g.DrawString((d > 0 ? "+" : "") + d + " dB", sf, gb, 2, y - 11);
                }
            }

            // One point per pixel column, with at least two because DrawLines needs two points.
            PointF[] pts = new PointF[Math.Max(2, w)];
            for (int i = 0; i < pts.Length; i++)
            {
                // Point 0 is 20 Hz and the last point is 20 kHz, spaced evenly in log frequency.
                double f = Math.Pow(10, lmin + (lmax - lmin) * i / (pts.Length - 1));
                // Clamped to ±15 dB so the curve never leaves the plotted scale; with the EQ off
                // it is drawn flat at 0 dB.
                double db = EqOn ? Math.Max(-15, Math.Min(15, Response(f))) : 0;
                pts[i] = new PointF(i, yOf(db));
            }
            using (Pen p = new Pen(EqOn ? Color.FromArgb(255, 196, 0) : Color.FromArgb(110, 110, 110), 2))
                g.DrawLines(p, pts);
        }
    }
}
