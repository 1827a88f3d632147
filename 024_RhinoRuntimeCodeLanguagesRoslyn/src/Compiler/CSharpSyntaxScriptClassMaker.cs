/*
 * Rewrites a script's syntax tree into a class that can be compiled and run. Convert sorts the
 * root's direct children into using directives, global statements and everything else, then
 * rebuilds source text. The usings come first, followed by a sealed class whose run method takes
 * an ExecuteContext. That method declares a local for each input and output and runs the
 * statements in a try block. A finally block writes the outputs, and the remaining nodes follow
 * the class. The GetTypeName overloads render each parameter's System.Type as source text for
 * those declarations.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler {
  internal static class CSharpSyntaxScriptClassMaker {
    public const string ScriptClassName = "__RhinoCodeScript__";
    public const string ScriptRunMethodName = "__RunScript__";
        

    public static SyntaxTree Convert(SyntaxTree tree, ICode code) {
      // Only direct children are sorted; nested nodes travel inside their parents.
      var treeNodes = tree.GetRoot().ChildNodes();

      var usingDirectives = new List<UsingDirectiveSyntax>();
      var globalStatements = new List<GlobalStatementSyntax>();
      var unClassifiedNodes = new List<SyntaxNode>();

      foreach (var node in treeNodes) {
        if (node is UsingDirectiveSyntax usingNode) {
          usingDirectives.Add(usingNode);
          continue;
        }

        if (node is GlobalStatementSyntax globalNode) {
          globalStatements.Add(globalNode);
          continue;
        }

        // Type and namespace declarations land here, in their original order.
        unClassifiedNodes.Add(node);
      }


      var sb = new StringBuilder();

      // using statements go on top of file.
      foreach (var usingStatement in usingDirectives) {
        // ToFullString keeps trivia, including the trailing newline that keeps each directive on
        // its own line.
        sb.Append(usingStatement.ToFullString());
      }

      // script within sealed class
      sb.Append("sealed class ");
      sb.Append(ScriptClassName);
      sb.AppendLine(" {");

      // script running method
      sb.Append("public void ");
      sb.Append(ScriptRunMethodName);
      sb.AppendLine("(Rhino.Runtime.Code.Execution.ExecuteContext __context__) {");

      // script variables
      foreach (var param in code.Inputs) {
        var paramType = GetTypeName(param.ValueType);
        // For an int input named x this emits "Int32 x = default;" followed by a TryGet call into
        // x; the call's return value is ignored.
        sb.AppendLine(paramType + " " + param.Name + " = default;");
        sb.AppendLine("__context__.Inputs.TryGet<" + paramType + ">(\"" + param.Name + "\", out " + param.Name + ");");
      }
      foreach (var param in code.Outputs) {
        var paramType = GetTypeName(param.ValueType);
        // Outputs start at their default value, so an output the script never assigns is written
        // as default.
        sb.AppendLine(paramType + " " + param.Name + " = default;");
      }

      // statements go within script class.
      sb.AppendLine("try {");
      foreach (var globalStatement in globalStatements) {
        var str = globalStatement.ToFullString();
        // Full trivia is kept, so the script's comments and line breaks survive into the generated
        // source.
        sb.Append(str);
      }

      // Outputs are written in a finally block, so an early return inside the statements still
      // writes them.
      sb.AppendLine();
      // The blank line appended just before keeps this brace from being swallowed by a trailing
      // line comment on the last statement.
      sb.AppendLine("} finally {");
      foreach (var param in code.Outputs) {
        sb.AppendLine("__context__.Outputs[\"" + param.Name + "\"] = " + param.Name + ";");
      }
      sb.AppendLine("}");

      // Closes the run method.
      sb.Append("}");

      // end script class
      sb.AppendLine("}");

      // the rest of the file, gets appended to the end of the file.
      foreach (var cleanNode in unClassifiedNodes) {
        // Emitting these after the class keeps declared types at top level, outside the run
        // method.
        sb.Append(cleanNode.ToFullString());
      }

      // No parse options are passed, so the new tree is parsed with default options.
      return SyntaxFactory.ParseSyntaxTree(sb.ToString());
    }

    /// <summary>
    /// Names come from Type.Name and are not namespace-qualified, so they resolve only through the
    /// script's using directives. For example, int[,] has rank 2, which gives one comma:
    /// "Int32[,]".
    /// </summary>
    static string GetTypeName(System.Type type) {
      if (type.IsArray)
        return GetTypeName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
      var args = type.GetGenericArguments();
      return GetTypeName(type, args, args.Length);
    }

    /// <summary>
    /// For a nested type, reflection lists the declaring type's generic arguments first.
    /// Outer&lt;int&gt;.Inner&lt;string&gt; has args [int, string]; Inner takes start=1, gets the
    /// prefix "Outer&lt;Int32&gt;" from args[0..1), and adds args[1]:
    /// "Outer&lt;Int32&gt;.Inner&lt;String&gt;".
    /// </summary>
    static string GetTypeName(System.Type type, System.Type[] args, int count) {
      var name = type.Name;
      // Strips the arity suffix, so "List`1" becomes "List".
      var tick = name.IndexOf('`');
      if (tick >= 0)
        name = name.Substring(0, tick);
      var start = 0;
      var prefix = string.Empty;
      // Generic parameters can have a declaring type, but they print as their bare name.
      if (type.IsNested && !type.IsGenericParameter) {
        start = type.DeclaringType.GetGenericArguments().Length;
        prefix = GetTypeName(type.DeclaringType, args, start) + ".";
      }
      if (count > start) {
        var parts = new List<string>();
        for (int i = start; i < count; i++)
          parts.Add(GetTypeName(args[i]));
        name += "<" + string.Join(", ", parts) + ">";
      }
      return prefix + name;
    }
  }
} 
