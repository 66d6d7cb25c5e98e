namespace Zendavan.Rets.Connector.UserAgent.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Zendavan.Rets.Connector.UserAgent.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string UserAgentName => ResourceManager.GetString("UserAgentName", resourceCulture);

        internal static string UserAgentVersion => ResourceManager.GetString("UserAgentVersion", resourceCulture);

        internal static string UserAgentPassword => ResourceManager.GetString("UserAgentPassword", resourceCulture);

        internal static string OldUserAgentName => ResourceManager.GetString("OldUserAgentName", resourceCulture);

        internal static string OldUserAgentVersion => ResourceManager.GetString("OldUserAgentVersion", resourceCulture);
    }
}
