/*
 * Small coloured squares for the toolbar buttons and the grid cells, each a new Bitmap made by
 * Plain. The toolbar methods each give a 24-pixel square in a colour of its own, and the grid
 * icons are 16-pixel squares in whatever colour the caller passes.
 */
using System.Drawing;

namespace MidiControl
{
    /// <summary>
    /// The toolbar and grid icons. The art is missing, so each is a plain small bitmap in its
    /// colour; the toolbar buttons carry their text.
    /// </summary>
    public static class ToolbarIcons
    {
        public enum GridGlyph { None, Play, Send, Save, Delete }

        public static readonly Color GridPlayColor = Color.FromArgb(40, 150, 60);
        public static readonly Color GridSendColor = Color.FromArgb(44, 86, 160);
        public static readonly Color GridSaveColor = Color.FromArgb(200, 120, 30);
        public static readonly Color GridDisabledColor = Color.FromArgb(190, 190, 190);

        /// <summary>
        /// Gives the same square for every glyph; only the colour tells one grid icon from another.
        /// </summary>
        public static Image GridIcon(Color color, GridGlyph glyph)
        {
            return Plain(color, 16);
        }

        public static Image SinglePatch() { return Plain(Color.SteelBlue, 24); }
        public static Image SoundBanks() { return Plain(Color.SeaGreen, 24); }
        public static Image ExpansionSlots() { return Plain(Color.DarkOrange, 24); }
        public static Image UserStudioSets() { return Plain(Color.MediumPurple, 24); }
        public static Image SavedPatches() { return Plain(Color.Goldenrod, 24); }
        public static Image Mixer() { return Plain(Color.DimGray, 24); }
        public static Image Backup() { return Plain(Color.Teal, 24); }
        public static Image Coffee() { return Plain(Color.SaddleBrown, 24); }
        public static Image Help() { return Plain(Color.RoyalBlue, 24); }

        /// <summary>
        /// Leaves a transparent 2-pixel margin on each side, so 24 gives a 20 by 20 square at (2,
        /// 2). Each call returns a fresh bitmap, which the caller then owns.
        /// </summary>
        private static Image Plain(Color color, int size)
        {
            Bitmap bitmap = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (SolidBrush brush = new SolidBrush(color))
                g.FillRectangle(brush, 2, 2, size - 4, size - 4);
            return bitmap;
        }
    }
}
