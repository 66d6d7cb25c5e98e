using System;
using System.Linq;
using Zendavan.Rets.UserAuth;
using Zendavan.Rets.Client;

using UserAgentProperties = Zendavan.Rets.Connector.UserAgent.Properties.Resources;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Client user agent name/version string.
    /// </summary>
    public class ClientUserAgent
    {
        private static readonly string StdPassword = UserAgentProperties.UserAgentPassword;

        /// <summary>
        /// The standard, current user agent name and version.
        /// </summary>
        private static readonly string StdAgent = UserAgentProperties.UserAgentName + "/" + UserAgentProperties.UserAgentVersion;

        /// <summary>
        /// The standard name-version prefix for the current user agent.
        /// Used as a seed when modifying other user agent names, to make
        /// them current.
        /// </summary>
        private static readonly string StdPrefix = UserAgentProperties.UserAgentName + UserAgentProperties.UserAgentVersion;

        /// <summary>
        /// Old user agent main identifier.
        /// The substring which would indicate a client uses the old user agent name.
        /// </summary>
        private static readonly string OldName = UserAgentProperties.OldUserAgentName;

        private static string stdName = UserAgentProperties.UserAgentName;

        private static string oldAgent = UserAgentProperties.OldUserAgentName + "/" + UserAgentProperties.OldUserAgentVersion;

        private string uaName;
        private string uaPassword;

        public ClientUserAgent(string uaName, string uaPassword)
        {
            Name = uaName;
            Password = uaPassword;
        }

        /// <summary>
        /// The default agent gets the standard password through the same path that CheckDefaults
        /// enforces.
        /// </summary>
        public ClientUserAgent() : this(StdAgent, StdPassword) { }

        public string Name
        {
            get { return uaName; }
            set
            {
                uaName = (value ?? "").Trim();
                // This tests the raw value, not the trimmed one, so a whitespace-only name skips
                // the default. It then relies on MakeCurrent, which also returns StdAgent for an
                // empty string unless IsAcceptable has already passed it through.
                if (string.IsNullOrEmpty(value))
                {
                    uaName = StdAgent;
                }
                //--- Name is not empty
                else if (!IsAcceptable(uaName))
                {
                    uaName = MakeCurrent(uaName);
                }
                CheckDefaults();
            }
        }

        public string Password
        {
            get { return uaPassword; }
            set { uaPassword = value; CheckDefaults(); }
        }

        public string PasswordHash { get { return Hash(Name, Password); } }

        private void CheckDefaults()
        {
            // The standard password is filled in only for the standard agent and only when none is
            // given. Both setters call this, so the result does not depend on whether Name or
            // Password is assigned first.
            if (uaName == StdAgent && string.IsNullOrEmpty(uaPassword))
            {
                uaPassword = StdPassword;
            }
        }

        /// <summary>
        /// Indicates whether the agent name of this name-version is acceptable - 
        /// either is a current or known-old user agent, or the application user
        /// is recognized as having "administrative" privileges, which permit
        /// odd user agent names.
        /// </summary>
        public bool IsAcceptable()
        {
            return IsAcceptable(uaName);
        }
        /// <summary>
        /// Indicates whether the agent name of this name-version is a current
        /// user agent name.
        /// </summary>
        public bool IsCurrent()
        {
            return IsCurrent(uaName);
        }
        /// <summary>
        /// Indicates whether the agent name of this name-version is a known,
        /// old user agent name.
        /// </summary>
        public bool IsOld()
        {
            return IsOld(uaName);
        }

        /// <summary>
        /// Indicates whether any agent name, name-version, or user agent is
        /// acceptable - 
        /// either is a current or known-old user agent, or no user agent name
        /// validation is desired/requested (i.e. current application user is
        /// recognized as having "administrative" privileges).
        /// </summary>
        public static bool IsAcceptable(string ua)
        {
            if (ua == null) return false;
            // The privilege lookup runs only when the name is neither current nor old, so
            // administrators keep odd names unchanged.
            return IsCurrent(ua) || IsOld(ua) || AppUser.Current.IsAllowed(UserPrivilege.Administrative);
        }
        /// <summary>
        /// Indicates whether a string is considered to be a "current" user agent
        /// identification - either name or name-version.
        /// </summary>
        public static bool IsCurrent(string ua)
        {
            if (ua == null) return false;
            // StdAgent holds the name and version with a slash and StdPrefix holds them joined
            // without one. Equals matches the exact standard agent, while StartsWith matches names
            // already rewritten by MakeCurrent.
            return ua.Equals(StdAgent) || ua.StartsWith(StdPrefix);
        }

        /// <summary>
        /// Indicates whether a string is considered to be a "known, old" user agent
        /// identification - either name or name-version.
        /// </summary>
        public static bool IsOld(string ua)
        {
            return ua != null && ua.Contains(OldName);
        }
        /// <summary>
        /// Transforms a string into a "current" user agent string, unless the
        /// current application user has "administrative" privileges.
        /// </summary>
        public static string MakeCurrent(string ua)
        {
            if (string.IsNullOrEmpty(ua)) return StdAgent;
            // The empty check comes first, so even administrators get StdAgent for an empty name.
            if (AppUser.Current.IsAllowed(UserPrivilege.Administrative))
            {
                return ua;
            }
            if (!IsCurrent(ua))
            {
                // Prefixing keeps the original text and makes the result start with StdPrefix, so
                // IsCurrent becomes true and a second call leaves it unchanged. For example,
                // "X/1.0" becomes StdPrefix + "_X/1.0".
                return StdPrefix + "_" + ua;
            }
            return ua;
        }

        public static string Hash(string name, string password)
        {
            // Name is never null after its setter runs, but it can be empty. An empty name yields
            // an empty hash instead of calling the authentication library.
            if (string.IsNullOrEmpty(name))
                return "";
            return UserAgentAuthentication.PasswordHash(name, password);
        }
    }
}
