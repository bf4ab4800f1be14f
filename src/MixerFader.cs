using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    // A vertical fader drawn by itself, 0-127. ValueChangedByUser is raised only on the user's
    // changes: drag, the mouse wheel, the arrow keys, and a double-click back to DefaultValue.
    public class MixerFader : Control
    {
        public event EventHandler ValueChangedByUser;
        public int DefaultValue = 100;
        private const int Maximum = 127, ThumbHeight = 14;
        private int value = 100;
        private bool dragging;

        public MixerFader()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
        }

        /// <summary>Set from code: kept within 0-127, no event.</summary>
        public int Value
        {
            get { return value; }
            set { this.value = Math.Max(0, Math.Min(Maximum, value)); Invalidate(); }
        }

        private void SetByUser(int newValue)
        {
            int old = value;
            Value = newValue;
            if (value != old && ValueChangedByUser != null) ValueChangedByUser(this, EventArgs.Empty);
        }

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

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
            Capture = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Enabled) SetByUser(value + Math.Sign(e.Delta));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (Enabled) SetByUser(DefaultValue);
        }

        protected override bool IsInputKey(Keys keyData)
        {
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
