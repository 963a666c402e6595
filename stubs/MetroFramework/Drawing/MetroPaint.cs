// Stand-in for the MetroFramework WinForms library (not served here): the colour of each Metro style.
using System.Drawing;

namespace MetroFramework.Drawing
{
    public static class MetroPaint
    {
        /// <summary>
        /// The accent colour of a style (the Metro design palette); Default and values outside the enum are blue.
        /// </summary>
        public static Color GetStyleColor(MetroColorStyle style)
        {
            switch (style)
            {
                case MetroColorStyle.Black: return Color.FromArgb(0, 0, 0);
                case MetroColorStyle.White: return Color.FromArgb(255, 255, 255);
                case MetroColorStyle.Silver: return Color.FromArgb(85, 85, 85);
                case MetroColorStyle.Green: return Color.FromArgb(0, 177, 89);
                case MetroColorStyle.Lime: return Color.FromArgb(142, 188, 0);
                case MetroColorStyle.Teal: return Color.FromArgb(0, 170, 173);
                case MetroColorStyle.Orange: return Color.FromArgb(243, 119, 53);
                case MetroColorStyle.Brown: return Color.FromArgb(165, 81, 0);
                case MetroColorStyle.Pink: return Color.FromArgb(231, 113, 189);
                case MetroColorStyle.Magenta: return Color.FromArgb(255, 0, 148);
                case MetroColorStyle.Purple: return Color.FromArgb(124, 65, 153);
                case MetroColorStyle.Red: return Color.FromArgb(209, 17, 65);
                case MetroColorStyle.Yellow: return Color.FromArgb(255, 196, 37);
                default: return Color.FromArgb(0, 174, 219);
            }
        }

        internal static Color BackColor(MetroThemeStyle theme) =>
            theme == MetroThemeStyle.Dark ? Color.FromArgb(17, 17, 17) : Color.White;

        internal static Color ForeColor(MetroThemeStyle theme) =>
            theme == MetroThemeStyle.Dark ? Color.FromArgb(170, 170, 170) : Color.FromArgb(0, 0, 0);
    }
}
