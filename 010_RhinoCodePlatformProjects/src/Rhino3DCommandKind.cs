using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Projects
{
    /// <summary>
    /// Project command kind.
    /// </summary>
    public enum Rhino3DCommandKind
    {
        /// <summary>
        /// Normal command.
        /// </summary>
        [EnumValueName("normal")]
        Normal,

        /// <summary>
        /// Hidden command.
        /// </summary>
        [EnumValueName("hidden")]
        Hidden,

        /// <summary>
        /// Transparent command.
        /// </summary>
        [EnumValueName("transparent")]
        Transparent,

        /// <summary>
        /// Transparent and hidden command.
        /// </summary>
        [EnumValueName("transparent&hidden")]
        TransparentAndHidden,

        /// <summary>
        /// Command added to an editable project from a script; built as a normal command.
        /// </summary>
        [EnumValueName("custompython")]
        CustomPython
    }
}
