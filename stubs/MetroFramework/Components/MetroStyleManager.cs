// Stand-in for the MetroFramework WinForms library (not served here): the style manager component;
// its Style and Theme are passed on to the owner form and every Metro control inside it.
using System.ComponentModel;
using System.Windows.Forms;

namespace MetroFramework.Components
{
    public class MetroStyleManager : Component, ISupportInitialize
    {
        private ContainerControl owner;
        private MetroColorStyle style = MetroColorStyle.Blue;
        private MetroThemeStyle theme = MetroThemeStyle.Light;
        private bool initializing;

        public MetroStyleManager()
        {
        }

        public MetroStyleManager(IContainer container)
        {
            container?.Add(this);
        }

        public ContainerControl Owner
        {
            get => owner;
            set
            {
                owner = value;
                Apply();
            }
        }

        public MetroColorStyle Style
        {
            get => style;
            set
            {
                style = value;
                Apply();
            }
        }

        public MetroThemeStyle Theme
        {
            get => theme;
            set
            {
                theme = value;
                Apply();
            }
        }

        void ISupportInitialize.BeginInit() => initializing = true;

        void ISupportInitialize.EndInit()
        {
            initializing = false;
            Apply();
        }

        private void Apply()
        {
            if (initializing || owner == null)
            {
                return;
            }

            Apply(owner);
        }

        private void Apply(Control control)
        {
            if (control is IMetroStyled styled)
            {
                styled.Style = style;
                styled.Theme = theme;
            }

            foreach (Control child in control.Controls)
            {
                Apply(child);
            }
        }
    }
}
