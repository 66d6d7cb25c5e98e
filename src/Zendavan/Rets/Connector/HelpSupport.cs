/*
 * Finds a compiled help file beside the running assembly, keeping only its base name and handing
 * the rebuilt full path to the base help provider.
 */
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace Zendavan.Rets.Connector
{
    public class HelpSupport : HelpProvider
    {
        public static string HelpFileLocation(string HelpName)
        {
            var thisExe = Assembly.GetExecutingAssembly().Location;
            var file = Path.GetDirectoryName(thisExe);
            // For example, an assembly in C:\App and the name "Guide" give C:\App\Guide.chm.
            return Path.Combine(file, HelpName + ".chm");
        }

        public string HelpFileName
        {
            get { return helpFilename; }
            set
            {
                helpFilename = value;
            }
        }

        public override string HelpNamespace { 
            get
            => HelpFileLocation(helpFilename);
                
            
            set
            {
                // The directory and extension are dropped, so "D:\Docs\Guide.chm" becomes "Guide",
                // and the getter then resolves it beside the assembly.
                helpFilename = Path.GetFileNameWithoutExtension(value);
                base.HelpNamespace = HelpNamespace;
            }
        }

        string helpFilename = "RetsConnector";
    }
}
