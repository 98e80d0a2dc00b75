using System.Runtime.CompilerServices;

// GpsShapeNET builds on the internal gt* classes; the tests drive them behind the licence check.
[assembly: InternalsVisibleTo("GpsShapeNET")]
[assembly: InternalsVisibleTo("Tests")]
