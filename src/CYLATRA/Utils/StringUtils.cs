/*
 * Substring helpers that clamp to the string's end instead of throwing.
 */
namespace CYLATRA.Utils
{
    public static class StringUtils
    {
        public static string SubString(this string me, int start, int length)
        {
            if (me.Length <= start)
            {
                return "";
            }
            // A length that runs too far is cut back: "abc".SubString(1, 5) gives "bc", and a
            // start of 3 or more gives "".
            if (me.Length < start + length)
            {
                return me.Substring(start);
            }
            return me.Substring(start, length);
        }

        public static string SubString(this string me, int start)
        {
            if (me.Length <= start)
            {
                return "";
            }
            return me.Substring(start);
        }
    }
}
