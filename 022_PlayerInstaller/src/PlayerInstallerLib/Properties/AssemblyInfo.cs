using System.Runtime.CompilerServices;

// The installer's forms use the strings, images and helpers; the tests the helpers.
[assembly: InternalsVisibleTo("PlayerInstaller")]
[assembly: InternalsVisibleTo("Tests")]
