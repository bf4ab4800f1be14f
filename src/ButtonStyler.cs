using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    /// <summary>
    /// Gives every text button the flat grey look of the User Studio Sets window; a button that
    /// already has a flat look of its own keeps it.
    /// </summary>
    public static class ButtonStyler
    {
        public static void ApplyToTextButtons(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                Button button = control as Button;
                if (button != null && !string.IsNullOrEmpty(button.Text) && button.FlatStyle != FlatStyle.Flat)
                {
                    button.BackColor = Color.FromArgb(224, 224, 224);
                    button.FlatAppearance.BorderColor = Color.Black;
                    button.FlatStyle = FlatStyle.Flat;
                    button.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold);
                    button.UseVisualStyleBackColor = false;
                }
                ApplyToTextButtons(control);
            }
        }
    }
}
