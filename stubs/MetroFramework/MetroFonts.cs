// Stand-in for the MetroFramework WinForms library (not served here): fonts by Metro size and weight.
using System.Drawing;

namespace MetroFramework
{
    public static class MetroFonts
    {
        private const string FontFamily = "Segoe UI";

        public static Font Label(MetroLabelSize size, MetroLabelWeight weight) =>
            Make(Points((int)size), (int)weight);

        internal static Font Button(MetroButtonSize size, MetroButtonWeight weight) =>
            Make(Points((int)size), (int)weight);

        internal static Font TextBox(MetroTextBoxSize size) => Make(Points((int)size), 1);

        internal static Font CheckBox(MetroCheckBoxSize size) => Make(Points((int)size), 1);

        // Small, Medium, Tall
        private static float Points(int size) => size == 0 ? 9f : size == 1 ? 11f : 14f;

        // Light, Regular, Bold
        private static Font Make(float points, int weight) =>
            new Font(FontFamily, points, weight == 2 ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Point);
    }
}
