// Stands in for the .NET Core-only string.EndsWith(char), missing from .NET Framework 4.8.
namespace System
{
    internal static class StringEndsWithChar
    {
        public static bool EndsWith(this string value, char c)
        {
            return value.Length > 0 && value[value.Length - 1] == c;
        }
    }
}
