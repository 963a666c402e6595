using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// The product is named by the entry file: the text before its first dot, so
    /// "Jalmetec.App.Runner.exe" gives "Jalmetec".
    /// </summary>
    public class ProductNameProvider
    {
        private const string Brinefen = "Brinefen";
        private const string Jalmetec = "Jalmetec";

        public static ProductNameProvider Instanse { get; } = new ProductNameProvider();

        private ProductNameProvider()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            Name = Path.GetFileName(assembly.Location).Split('.').FirstOrDefault();
        }

        public string Name { get; }

        public bool IsBrinefen => string.Equals(Name, Brinefen, StringComparison.OrdinalIgnoreCase);

        public bool IsJalmetec => string.Equals(Name, Jalmetec, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The product whose registry key and data folder are used; an entry file of any other name
        /// (the installer, a test host) belongs to Jalmetec.
        /// </summary>
        public string MainName => IsBrinefen ? Brinefen : Jalmetec;
    }
}
