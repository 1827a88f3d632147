/*
 * IronPython code that starts with a "#! python 2" header. Each script is wrapped by a prefix and
 * a suffix: the prefix publishes a truthy ghenv into builtins and points scriptcontext at
 * ghenv.LegacyDocument with id 2.
 */
using System.Text;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.IronPython2;

namespace RhinoCodePlatform.Rhino3D.Languages;

sealed class TelteRaPython2Code : IronPythonCode
{
  public TelteRaPython2Code(TelteRaPython2 lang)
    : base(lang, "#! python 2\n")
  {
  }

  protected override void InsertScriptBefore(BuildContext context, StringBuilder builder)
  {
    builder.Append(@"
import scriptcontext

if 'ghenv' in globals():
  if ghenv:
    __builtins__['ghenv'] = ghenv
    scriptcontext.id = 2
    scriptcontext.doc = ghenv.LegacyDocument
");
  }

  protected override void InsertScriptAfter(BuildContext context, StringBuilder builder)
  {
    // Clears the published ghenv, then always resets scriptcontext to id 0 and no document. It
    // does not restore earlier values.
    builder.Append(@"
import scriptcontext

if 'ghenv' in globals():
  __builtins__['ghenv'] = None

scriptcontext.id = 0
scriptcontext.doc = None
");
  }
}
