using System.Runtime.CompilerServices;

// The main window (assembly RetsConnector) shows the library's button image
// Properties.Resources.BrowseForFile (ctrlMediaFilenameTextBox); the class stays internal.
[assembly: InternalsVisibleTo("RetsConnector")]
