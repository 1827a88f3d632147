/*
 * Visual Basic code compiled for the language's Visual Basic version; new documents start from a
 * small script template.
 */
using System;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages.Roslyn;

namespace RhinoCodePlatform.Rhino3D.Languages;

sealed class TelteRaVisualBasicCode : VisualBasicCode
{
  /// <summary>
  /// The doubled quotes inside this verbatim string give the single quotes that the Visual Basic
  /// string literal needs.
  /// </summary>
  static readonly string _default = @"' Note:
' Reference to RhinoCommmon.dll is added by default

Imports System
Imports Rhino

Public Class MyScript
    Public Function Main()
        Console.WriteLine(""Testing VB"")
    End Function
End Class
";

  public TelteRaVisualBasicCode(TelteRaVisualBasic lang, IEnviron env)
  : base(lang, env, lang.VisualBasicVersion, _default)
{
}

}
