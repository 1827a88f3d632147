namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// The code a command acts on instead of the active one.
/// </summary>
internal readonly struct CodeArgs(ICode targetCode)
{
    public ICode TargetCode { get; } = targetCode;
}

/// <summary>
/// The id of the code a command acts on.
/// </summary>
internal readonly struct CodeIdArgs(Guid targetCodeId)
{
    public Guid TargetCodeId { get; } = targetCodeId;
}
