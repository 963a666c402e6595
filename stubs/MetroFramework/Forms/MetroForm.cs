// Stand-in for the MetroFramework WinForms library (not served here): the Metro form as a plain WinForms Form
// that paints its Style as an accent bar along the top and takes its colours from its Theme.
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Components;
using MetroFramework.Drawing;

namespace MetroFramework.Forms
{
    public enum MetroFormShadowType
    {
        None,
        Flat,
        DropShadow,
        SystemShadow,
        AeroShadow
    }

    public class MetroForm : Form, IMetroStyled
    {
        private const int AccentHeight = 5;
        private MetroColorStyle style = MetroColorStyle.Blue;
        private MetroThemeStyle theme = MetroThemeStyle.Light;
        private MetroStyleManager styleManager;
        private bool resizable = true;

        public MetroForm()
        {
            BackColor = MetroPaint.BackColor(theme);
            ForeColor = MetroPaint.ForeColor(theme);
        }

        public MetroColorStyle Style
        {
            get => style;
            set
            {
                style = value;
                Invalidate();
            }
        }

        public MetroThemeStyle Theme
        {
            get => theme;
            set
            {
                theme = value;
                BackColor = MetroPaint.BackColor(value);
                ForeColor = MetroPaint.ForeColor(value);
            }
        }

        /// <summary>
        /// Setting it makes this form the manager's owner, so the manager's style reaches the form and its controls.
        /// </summary>
        public MetroStyleManager StyleManager
        {
            get => styleManager;
            set
            {
                styleManager = value;
                if (value != null)
                {
                    value.Owner = this;
                }
            }
        }

        public MetroFormShadowType ShadowType { get; set; } = MetroFormShadowType.Flat;

        public bool Resizable
        {
            get => resizable;
            set
            {
                resizable = value;
                FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var brush = new SolidBrush(MetroPaint.GetStyleColor(style)))
            {
                e.Graphics.FillRectangle(brush, 0, 0, ClientSize.Width, AccentHeight);
            }
        }
    }
}
