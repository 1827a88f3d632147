using System.Text;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.PythonNet;

namespace RhinoCodePlatform.Rhino3D.Languages;

sealed class TelteRaPythonCode : CPythonCode
{
  public TelteRaPythonCode(ILanguage lang)
    : base(lang, "#! python3\n")
  {
  }

  /// <summary>
  /// ghenv is published through builtins so imported modules can reach it. It is cleared again
  /// after the run, and scriptcontext gets back the id and document it had before.
  /// </summary>
  protected override void InsertScriptBefore(BuildContext context, StringBuilder builder)
  {
    builder.Append(@"
import scriptcontext

if 'ghenv' in globals():
  if ghenv:
    __builtins__['ghenv'] = ghenv
    scriptcontext._ghprev = (scriptcontext.id, scriptcontext.doc); scriptcontext.id = 2
    scriptcontext.doc = ghenv.LegacyDocument
");
  }

  protected override void InsertScriptAfter(BuildContext context, StringBuilder builder)
  {
    builder.Append(@"
import scriptcontext

if 'ghenv' in globals():
  __builtins__['ghenv'] = None

if hasattr(scriptcontext, '_ghprev'):
  scriptcontext.id, scriptcontext.doc = scriptcontext._ghprev
  del scriptcontext._ghprev
");
  }
}
