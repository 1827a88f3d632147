using System.Text.RegularExpressions;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Turns each line's leading spaces into tabs, four spaces a tab (spaces short of a tab stay), in
/// the given code or else the active one.
/// </summary>
[CommandId("editor.convertIndentationToTabs")]
internal sealed class ConvertIndentationToTabsCommand : WithCodeCommand, ICommandWithArgs<CodeIdArgs>
{
    const int TabSize = 4;
    static readonly Regex s_indent = new Regex("^[ \t]+", RegexOptions.Multiline);

    CodeIdArgs? ICommandWithArgs<CodeIdArgs>.Arguments { get; set; }

    public void Execute(CodeIdArgs args)
    {
        using (new ArgsProvider<CodeIdArgs>(this, args))
            Execute();
    }

    public ConvertIndentationToTabsCommand()
    {
        Title = L("Convert Indentation To Tabs");
        Description = L("Convert leading spaces to tabs");
    }

    public override Task ExecuteWith(RCE rce)
    {
        var state = ((ICommandWithArgs<CodeIdArgs>)this).Arguments is { } args
            ? rce.ActiveState.FindCode(args.TargetCodeId)
            : rce.ActiveState.ActiveCode;

        if (state?.Code is { } code)
            code.Text.Set(ToTabs(code.Text));

        return Task.CompletedTask;
    }

    internal static string ToTabs(string text) =>
        s_indent.Replace(text, m =>
        {
            var width = m.Value.Sum(c => c == '\t' ? TabSize : 1);
            return new string('\t', width / TabSize) + new string(' ', width % TabSize);
        });
}
