/*
 * Copies nine settings from one IRetsClientSettings onto another as an extension method. Each
 * property is assigned only when its value differs, and the method returns whether any value
 * changed.
 */
namespace Zendavan.Rets.Client
{
    public static class RetsClientSettingsHelpers
    {
        /// <summary>
        /// Only these nine properties are compared and copied; nothing else on me is touched.
        /// </summary>
        public static bool CopyFrom(this IRetsClientSettings me, IRetsClientSettings you)
        {
            bool retval = false;
            if (me.UserName != you.UserName)
            {
                retval = true;
                me.UserName = you.UserName;
            }
            if (me.Password != you.Password)
            {
                retval = true;
                me.Password = you.Password;
            }
            if (me.AuthType != you.AuthType)
            {
                retval = true;
                me.AuthType = you.AuthType;
            }
            if (me.OAuthUrl != you.OAuthUrl)
            {
                retval = true;
                me.OAuthUrl = you.OAuthUrl;
            }
            if (me.OAuthScope != you.OAuthScope)
            {
                retval = true;
                me.OAuthScope = you.OAuthScope;
            }

            if (me.CanShowDialog != you.CanShowDialog)
            {
                retval = true;
                me.CanShowDialog = you.CanShowDialog;
            }

            if (me.PreferPost != you.PreferPost)
            {
                retval = true;
                me.PreferPost = you.PreferPost;
            }

            if (me.UserAgent != you.UserAgent)
            {
                retval = true;
                me.UserAgent = you.UserAgent;
            }

            if (me.UserAgentPassword != you.UserAgentPassword)
            {
                retval = true;
                me.UserAgentPassword = you.UserAgentPassword;
            }

            // False means every compared property already matched, so no setter was called.
            return retval;
        }
    }
}
