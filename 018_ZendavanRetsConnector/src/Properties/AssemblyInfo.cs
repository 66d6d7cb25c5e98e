using System.Runtime.CompilerServices;

// The main window (013, assembly RetsConnector) shows the library's button image
// Properties.Resources.BrowseForFile (ctrlMediaFilenameTextBox); the class stays internal.
[assembly: InternalsVisibleTo("RetsConnector")]
