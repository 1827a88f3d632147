// Stands in for the .NET Core-only string.Split(string), missing from .NET Framework 4.8.
namespace System
{
    internal static class StringSplitString
    {
        public static string[] Split(this string value, string separator)
        {
            return value.Split(new[] { separator }, StringSplitOptions.None);
        }
    }
}
