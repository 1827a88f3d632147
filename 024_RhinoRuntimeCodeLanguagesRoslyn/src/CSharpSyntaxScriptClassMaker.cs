using System.Collections.Generic;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
  /// <summary>
  /// Wraps the top-level statements of a script in the script class the compile cache runs:
  /// __RhinoCodeScript__.__RunScript__(IThisCode, RunContext). The statements keep their nodes, so
  /// the line annotations of the pre-processor map compiled lines back to the script's lines.
  /// </summary>
  internal static class CSharpSyntaxScriptClassMaker
  {
    const string SCRIPT_CLASS_NAME = "__RhinoCodeScript__";
    const string SCRIPT_RUN_METHOD_NAME = "__RunScript__";
    const string CODE_NAME = "__code__";
    const string CONTEXT_NAME = "__context__";
    const string CONSOLE_NAME = "__console__";

    public static SyntaxTree Convert(SyntaxTree tree, ICode code, bool async)
    {
      // Console writes of the top-level statements go to the run's own output stream, and
      // Environment.Exit(x) becomes a throw of the runtime's exit exception.
      var root = (CompilationUnitSyntax)CSharpSyntaxPreProcessor.ProcessTree(tree, CONSOLE_NAME).GetRoot();
      var statements = root.Members.OfType<GlobalStatementSyntax>().Select(g => g.Statement).ToArray();
      var others = root.Members.Where(m => m is not GlobalStatementSyntax);

      var head = new List<StatementSyntax>
      {
        Statement($"var {CONSOLE_NAME} = {CONTEXT_NAME}.HasOutputStream ? new System.IO.StreamWriter({CONTEXT_NAME}.OutputStream) {{ AutoFlush = true }} : System.Console.Out;")
      };
      var tail = new List<StatementSyntax>();
      foreach (var param in code.Inputs.Where(p => p.AutoDeclare))
      {
        var type = GetTypeName(param);
        head.Add(Statement($"{type} {param.Name} = default;"));
        head.Add(Statement($"{CONTEXT_NAME}.Inputs.TryGet<{type}>(\"{param.Name}\", out {param.Name});"));
      }
      foreach (var param in code.Outputs.Except(code.Inputs).Where(p => p.AutoDeclare))
        head.Add(Statement($"{GetTypeName(param)} {param.Name} = default;"));
      // Outputs are set even when the statements return early or throw.
      foreach (var param in code.Outputs.Where(p => p.AutoDeclare))
        tail.Add(Statement($"{CONTEXT_NAME}.Outputs.Set(\"{param.Name}\", {param.Name});"));

      // The statements' brace ends its line, so a directive leading the first statement starts a line.
      var body = SyntaxFactory.Block(head.Append(
        SyntaxFactory.TryStatement(SyntaxFactory.Block(statements).WithOpenBraceToken(SyntaxFactory.Token(SyntaxKind.OpenBraceToken).WithTrailingTrivia(SyntaxFactory.EndOfLine("\n"))), default, SyntaxFactory.FinallyClause(SyntaxFactory.Block(tail)))));

      var method = (MethodDeclarationSyntax)SyntaxFactory.ParseMemberDeclaration(
        $"public {(async ? "async System.Threading.Tasks.Task" : "void")} {SCRIPT_RUN_METHOD_NAME}(Rhino.Runtime.Code.IThisCode {CODE_NAME}, Rhino.Runtime.Code.Execution.RunContext {CONTEXT_NAME})\n{{}}\n");
      var scriptClass = ((ClassDeclarationSyntax)SyntaxFactory.ParseMemberDeclaration($"\npublic sealed class {SCRIPT_CLASS_NAME}\n{{\n}}\n"))
        .AddMembers(method.WithBody(body));

      var unit = SyntaxFactory.CompilationUnit(root.Externs, root.Usings, root.AttributeLists,
        SyntaxFactory.List(new MemberDeclarationSyntax[] { scriptClass }.Concat(others)), root.EndOfFileToken);
      return SyntaxFactory.SyntaxTree(unit, tree.Options);
    }

    static StatementSyntax Statement(string text) => SyntaxFactory.ParseStatement(text + "\n");

    static string GetTypeName(Param param) => param.IsStrict ? param.ValueType.FullName.Replace('+', '.') : "object";
  }
}
