/*
 * A vertical fader that paints itself, takes focus on a click and answers the arrow keys, on top
 * of MixerControl, which clamps the value and raises ValueChangedByUser. A left press starts a
 * drag and captures the mouse; that press and each later move map the pointer's Y to a value
 * through ValueAt, and MixerControl's mouse-up ends the drag. OnPaint maps the value back to a
 * thumb position over the same travel, Height minus ThumbHeight.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    // A vertical fader drawn by itself, 0-127: drag, the mouse wheel, the arrow keys, and a
    // double-click back to DefaultValue.
    public class MixerFader : MixerControl
    {
        public int DefaultValue = 100;
        private const int ThumbHeight = 14;

        /// <summary>
        /// The starting 100 goes straight into the field without clamping, and matches the
        /// DefaultValue that a double-click returns to.
        /// </summary>
        public MixerFader() : base(100)
        {
            // Lets the fader take focus, so the Focus call on a press works and the arrow keys
            // reach it afterwards.
            SetStyle(ControlStyles.Selectable, true);
        }

        protected override int ResetValue { get { return DefaultValue; } }

        /// <summary>
        /// Measures from the thumb's centre: with Height 141 the travel is 127, so y 7 gives 127
        /// and y 134 gives 0; points past either end go outside 0..Maximum and the Value setter
        /// clamps them.
        /// </summary>
        private int ValueAt(int y)
        {
            int travel = Math.Max(1, Height - ThumbHeight);
            return (int)Math.Round((double)(travel - (y - ThumbHeight / 2)) * Maximum / travel);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Enabled || e.Button != MouseButtons.Left) return;
            Focus();
            dragging = true;
            Capture = true;
            SetByUser(ValueAt(e.Y));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging) SetByUser(ValueAt(e.Y));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Without this, Up and Down would move focus to another control instead of reaching
            // OnKeyDown.
            return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!Enabled) return;
            if (e.KeyCode == Keys.Up) SetByUser(value + 1);
            else if (e.KeyCode == Keys.Down) SetByUser(value - 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int x = Width / 2;
            using (SolidBrush slot = new SolidBrush(Color.FromArgb(24, 26, 30)))
                g.FillRectangle(slot, x - 3, ThumbHeight / 2, 6, Height - ThumbHeight);
            int travel = Height - ThumbHeight;
            // The thumb's top edge: value 127 gives 0 and value 0 gives the full travel; integer
            // division rounds it down.
            int y = travel - value * travel / Maximum;
            using (SolidBrush level = new SolidBrush(Enabled ? Color.FromArgb(90, 170, 255) : Color.Gray))
                g.FillRectangle(level, x - 3, y + ThumbHeight / 2, 6, Height - ThumbHeight / 2 - y - ThumbHeight / 2);
            using (SolidBrush thumb = new SolidBrush(Enabled ? Color.FromArgb(210, 214, 222) : Color.FromArgb(110, 110, 110)))
                g.FillRectangle(thumb, 4, y, Width - 8, ThumbHeight);
            using (Pen line = new Pen(Color.Black))
                g.DrawLine(line, 4, y + ThumbHeight / 2, Width - 5, y + ThumbHeight / 2);
        }
    }
}
