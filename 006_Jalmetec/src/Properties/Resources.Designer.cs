namespace Jalmetec.App.Properties
{
    /// <summary>
    /// The images of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Jalmetec.App.Properties.Resources", typeof(Resources).Assembly));

        internal static global::System.Drawing.Bitmap jalmetec => (global::System.Drawing.Bitmap)ResourceManager.GetObject("jalmetec");
    }
}
