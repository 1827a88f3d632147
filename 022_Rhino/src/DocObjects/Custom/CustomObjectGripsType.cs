namespace Rhino.DocObjects.Custom
{
    /// <summary>
    /// CustomGripObject display type
    /// </summary>
    public enum CustomObjectGripsType
    {
        /// <summary>
        /// Curve control point
        /// </summary>
        CurveControlPoint = 1,
        /// <summary>
        /// Surface control point
        /// </summary>
        SurfaceControlPoint = 2,
        /// <summary>
        /// Object-supplied handles; values 1000 and 1001 mark self-supplied grips, apart from the
        /// curve and surface control point values.
        /// </summary>
        Custom = 1000,
        /// <summary>
        /// Drag lines will not be drawn
        /// </summary>
        CustomNoDragLine = 1001
    }
}
