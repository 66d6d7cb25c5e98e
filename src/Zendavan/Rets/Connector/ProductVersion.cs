/*
 * Fixed product version numbers, joined as text for the home call and for the installer.
 */
namespace Zendavan.Rets.Connector
{
    public class ProductVersion
    {
        public static int Major
        {
            get
            {
                return 1;
            }
        }

        public static int Minor
        {
            get
            {
                return 3;
            }
        }

        public static int Release
        {
            get
            {
                return 8000;
            }
        }

        public static int Build
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Major.Minor.Release, giving "1.3.8000"; ConnectionChecker sends this to the home
        /// service.
        /// </summary>
        public static string Version
        {
            get
            {
                return string.Format("{0}.{1}.{2}", ProductVersion.Major, ProductVersion.Minor, ProductVersion.Release);
            }
        }

        /// <summary>
        /// Adds Build as a fourth part, giving "1.3.8000.1".
        /// </summary>
        public static string InstallerVersion
        {
            get
            {
                return string.Format("{0}.{1}.{2}.{3}", new object[] { ProductVersion.Major, ProductVersion.Minor, ProductVersion.Release, ProductVersion.Build });
            }
        }
    }
}
