using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    // What the mixer's knob and fader share: a Value within Minimum..Maximum that code sets
    // without an event, and ValueChangedByUser raised only on the user's changes - a drag, the
    // mouse wheel, and a double-click back to the control's reset value.
    public abstract class MixerControl : Control
    {
        public event EventHandler ValueChangedByUser;
        public int Minimum = 0;
        public int Maximum = 127;
        protected int value;
        protected bool dragging;

        protected MixerControl(int value)
        {
            this.value = value;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
        }

        /// <summary>The value a double-click goes back to.</summary>
        protected abstract int ResetValue { get; }

        /// <summary>Set from code: kept within Minimum..Maximum, no event.</summary>
        public int Value
        {
            get { return value; }
            set { this.value = Math.Max(Minimum, Math.Min(Maximum, value)); Invalidate(); }
        }

        protected void SetByUser(int newValue)
        {
            int old = value;
            Value = newValue;
            if (value != old && ValueChangedByUser != null) ValueChangedByUser(this, EventArgs.Empty);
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
            if (Enabled) SetByUser(ResetValue);
        }
    }
}
