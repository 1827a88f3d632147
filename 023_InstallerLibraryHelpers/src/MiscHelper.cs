/*
 * Compares dotted version strings and adds items to a WPF ItemCollection one at a time.
 * VersionIsGreater returns true only when its second argument is the newer version. Empty, dotless
 * or non-numeric input throws, wrapped in a MethodException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace InstallerLibrary.Helpers
{
    public static class MiscHelper
    {
        public static bool VersionIsGreater(string ver1, string ver2)
        {
            try
            {
                if (string.IsNullOrEmpty(ver1))
                    throw new ArgumentNullException(nameof(ver1));

                if (string.IsNullOrEmpty(ver2))
                    throw new ArgumentNullException(nameof(ver2));

                if (!ver1.Contains('.'))
                    throw new FormatException();

                if (!ver2.Contains('.'))
                    throw new FormatException();

                // "-beta" is removed before comparing, so "1.2-beta" and "1.2" compare as equal.
                if (ver1.Contains("-beta"))
                    ver1 = ver1.Replace("-beta", string.Empty);

                if (ver2.Contains("-beta"))
                    ver2 = ver2.Replace("-beta", string.Empty);

                string[] versions1 = ver1.Split('.');
                string[] versions2 = ver2.Split('.');

                // Components are compared left to right, and only as many as ver1 has. ("1.2.3",
                // "1.3") gives true at the second part. ("1.2", "1.2.1") gives false because the
                // extra ".1" is never read. ("1.2.3", "1.2") gives false when ver2 runs out.
                for (int i = 0; i < versions1.Length; i++)
                {
                    if (i >= versions2.Length)
                        return false;

                    if (int.Parse(versions2[i]) > int.Parse(versions1[i]))
                        return true;

                    if (int.Parse(versions2[i]) < int.Parse(versions1[i]))
                        return false;
                }

                return false;
            }
            catch (Exception ex) { throw new MethodException(ex); }
        }

        public static void AddRange(this ItemCollection collection, IEnumerable<object> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        internal static void Hasp_Check()
        {
        }
    }
}
