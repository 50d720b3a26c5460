/*
 * Thin wrapper over string.Format, which throws FormatException when a placeholder index exceeds
 * the arguments given.
 */
namespace IPoint.Commons.Utils
{
    public static class StringUtils
    {
        public static string FormatString(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
