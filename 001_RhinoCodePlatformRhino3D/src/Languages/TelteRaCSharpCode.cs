/*
 * C# code built for the language's C# version; new documents start with a csharp header and using
 * System.
 */
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages.Roslyn;

namespace RhinoCodePlatform.Rhino3D.Languages.CSharp;

sealed class TelteRaCSharpCode : CSharpCode
{
  public TelteRaCSharpCode(TelteRaCSharp lang, IEnviron env)
    : base(lang, env, lang.CSharpVersion, @"// #! csharp
using System;
", false)
  {
  }
}
