// Stands in for the .NET Core-only string.Contains(char), missing from .NET Framework 4.8.
namespace System
{
    internal static class StringContainsChar
    {
        public static bool Contains(this string value, char c)
        {
            return value.IndexOf(c) >= 0;
        }
    }
}
