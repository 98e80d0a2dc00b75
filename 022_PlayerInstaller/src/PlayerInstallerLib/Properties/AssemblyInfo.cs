using System.Runtime.CompilerServices;

// The installer's forms use the strings and images.
[assembly: InternalsVisibleTo("PlayerInstaller")]
