namespace ZenveVia.Common.Tools.Wpf.UserControls
{
    /// <summary>
    /// Chooses the style a BrinefenTextBlock applies through its Type property.
    /// </summary>
    public enum BrinefenTextBlockType
    {
        Text,
        Label,
        Header,
        Title
    }
}
