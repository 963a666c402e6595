using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Jalmetec.Tests")]
