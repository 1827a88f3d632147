/*
 * Each property reads its resource afresh on every access, with nothing cached: every template
 * lookup reopens the embedded stream, and every icon read creates a new bitmap.
 */
using System.Drawing;
using System.IO;

namespace ScriptComponents.Properties
{
    /// <summary>
    /// The code templates, keyword lists and icons of the script components. Texts are embedded files of
    /// Resources/; icons are blank 24x24 images.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The resource name is "ScriptComponents.Resources." plus the property name plus ".txt",
        /// so CS_Script_Template reads ScriptComponents.Resources.CS_Script_Template.txt; a missing
        /// resource gives a null stream, and the StreamReader constructor then throws.
        /// </summary>
        private static string Text(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("ScriptComponents.Resources." + name + ".txt"))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// nameof keeps each property's name and its resource name the same, so renaming a property
        /// changes which resource it reads.
        /// </summary>
        internal static string CS_Script_Template => Text(nameof(CS_Script_Template));
        internal static string CS_Edit_Template => Text(nameof(CS_Edit_Template));
        internal static string CS_InputParamItem_Template => Text(nameof(CS_InputParamItem_Template));
        internal static string CS_InputParamList_Template => Text(nameof(CS_InputParamList_Template));
        internal static string CS_InputParamTree_Template => Text(nameof(CS_InputParamTree_Template));
        internal static string CS_OutputParam_Template => Text(nameof(CS_OutputParam_Template));
        internal static string CS_LanguageKeywords => Text(nameof(CS_LanguageKeywords));
        internal static string VB_Script_Template => Text(nameof(VB_Script_Template));
        internal static string VB_Edit_Template => Text(nameof(VB_Edit_Template));
        internal static string VB_InputParamItem_Template => Text(nameof(VB_InputParamItem_Template));
        internal static string VB_InputParamList_Template => Text(nameof(VB_InputParamList_Template));
        internal static string VB_InputParamTree_Template => Text(nameof(VB_InputParamTree_Template));
        internal static string VB_OutputParam_Template => Text(nameof(VB_OutputParam_Template));
        internal static string VB_LanguageKeywords => Text(nameof(VB_LanguageKeywords));
        internal static string Legacy_CS_Script_Template => Text(nameof(Legacy_CS_Script_Template));
        internal static string Legacy_CS_InputParam_Template => Text(nameof(Legacy_CS_InputParam_Template));
        internal static string Legacy_CS_InputParamList_Template => Text(nameof(Legacy_CS_InputParamList_Template));
        internal static string Legacy_CS_OutputParam_Template => Text(nameof(Legacy_CS_OutputParam_Template));

        /// <summary>
        /// Each read returns a new blank 24 by 24 bitmap, so two reads never give the same object.
        /// </summary>
        internal static Bitmap CS_24x24 => new Bitmap(24, 24);
        internal static Bitmap VB_24x24 => new Bitmap(24, 24);
        internal static Bitmap LegacyCSComponent => new Bitmap(24, 24);
        internal static Bitmap Copy_24x24 => new Bitmap(24, 24);
        internal static Bitmap RunScriptButton_24x24 => new Bitmap(24, 24);
    }
}
