namespace ZenveVia.Common.Tools.Wpf.UserControls
{
    /// <summary>
    /// Chooses the style a BrinefenButton applies; every value other than Primary gets the simple
    /// style.
    /// </summary>
    public enum BrinefenButtonType
    {
        Primary,
        Simple
    }
}
