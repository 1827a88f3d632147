/*
 * Hooks a CPython scripting language into Rhino when the plug-in loads at startup, and gives
 * scripts escape polling and point coercion. Host keeps one static escape flag that an event
 * handler sets and that scripts read through EscapePressed, and it turns short numeric sequences
 * into Point3d values. OnLoad creates the platform, builds the language object, adds three example
 * templates and then registers the language. Setting up the language's runtime adds two zipped
 * site packages from this assembly and a reference to the assembly defining RhinoDoc. Each code
 * object the language creates wraps its script in a prologue that sets scriptcontext.doc and an
 * epilogue that clears it.
 */
using RhinoCodePlatform.Rhino3D;
using Rhino.Runtime.Code;
using System.Reflection;

namespace RhinoCPython
{
  public class Host
  {
    /// <summary>
    /// Shared by every caller in the process; only OnEscapeKey sets it, and only
    /// EscapePressed(true) clears it.
    /// </summary>
    static bool m_bEscapePressed;

    /// <summary>
    /// The static constructor subscribes once, the first time Host is touched, so escapes pressed
    /// before then are not recorded.
    /// </summary>
    static Host() {
      Rhino.RhinoApp.EscapeKeyPressed += OnEscapeKey;
    }

    static void OnEscapeKey( object sender, System.EventArgs e )
    {
      // Escapes pressed while a get prompt is active on the active document are not recorded. Once
      // set, the flag stays set until a caller resets it.
      if( !m_bEscapePressed && !Rhino.Input.RhinoGet.InGet( Rhino.RhinoDoc.ActiveDoc ) )
        m_bEscapePressed = true;
    }

    public static bool EscapePressed(bool reset)
    {
      // Wait lets Rhino process pending messages, so a queued key press can raise the event before
      // the flag is read.
      Rhino.RhinoApp.Wait();

      // The flag is read before the optional reset, so a caller passing true still sees a press
      // once, and the next call returns false.
      var rc = m_bEscapePressed;

      if( reset )
        m_bEscapePressed = false;
      return rc;
    }

    /// <summary>
    /// Returns a boxed Point3d or null. Strings are rejected first because they would otherwise
    /// enumerate as characters.
    /// </summary>
    public static object Coerce3dPointFromEnumerables( object point )
    {
      if( point is string )
        return null;
      else if( point is System.Collections.IEnumerable )
        return Enumerable(point as System.Collections.IEnumerable);
      else
        return null;
    }

    /// <summary>
    /// Fills X, Y and Z in order from the first items, so a two-item sequence leaves Z at 0; for
    /// example [1, 2] gives (1, 2, 0).
    /// </summary>
    static object Enumerable( System.Collections.IEnumerable point )
    {
      int count = 0;
      var pt = new Rhino.Geometry.Point3d();

      foreach( var o in point )
      {
        // A fourth item means the input is too long: count becomes -1 and the method returns null.
        if( count > 2 )
        {
          count = -1;
          break;
        }

        // Items that are double or int are taken directly; anything else goes through
        // invariant-culture conversion.
        if( o is double )
          pt[count] = (double)o;
        else if( o is int )
          pt[count] = (int)o;
        else
        {
          // For example, the string "1.5" converts to 1.5, while "abc" fails and rejects the whole
          // sequence.
          if( TryConvertToDouble( o, out double val ) )
            pt[count] = val;
          else
          {
            count = -1;
            break;
          }
        }
        count++;
      }

      // Fewer than two items, or any rejection, gives null; exactly two or three items give the
      // point.
      if( count < 2 )
        return null;

      return pt;
    }

    /// <summary>
    /// Only the three listed exceptions are caught and turned into false with NaN; any other
    /// exception propagates to the caller.
    /// </summary>
    static bool TryConvertToDouble( object o, out double val )
    {

      try
      {
        // Invariant culture means a dot is always read as the decimal separator, whatever the
        // user's locale.
        val = System.Convert.ToDouble( o, System.Globalization.CultureInfo.InvariantCulture );
        return true;
      }
      catch( System.InvalidCastException ) { }
      catch( System.FormatException ) { }
      catch( System.OverflowException ) { }

      val = double.NaN;
      return false;
    }
  }

  public sealed class TelteRaPython : Rhino.Runtime.Code.Languages.PythonNet.CPython<Rhino.Runtime.Code.Languages.PythonNet.CPythonCode>
  {
    public TelteRaPython() : base( "Python3", "teltera.pythonnet.python" )
    {
    }
    /// <summary>
    /// Every code object this language creates gets the prologue and epilogue below and the shared
    /// default text.
    /// </summary>
    public override Rhino.Runtime.Code.Languages.PythonNet.CPythonCode CreateCode()
    {
      return new TelteRaPythonCode( this );
    }

    /// <summary>
    /// Both packages are named by a zip file within this plug-in's assembly. The method does no
    /// asynchronous work and returns an already completed task.
    /// </summary>
    protected override System.Threading.Tasks.Task InitRuntimeAsync()
    {
      var assembly = typeof( RhinoCPythonPlugin ).Assembly;

      Runtime.AddPackage( new Rhino.Runtime.Code.Languages.RuntimePackage( "site-rhinopython", assembly, "site-rhinopython.zip" ) );
      Runtime.AddPackage( new Rhino.Runtime.Code.Languages.RuntimePackage( "site-rhinoghpython", assembly, "site-rhinoghpython.zip" ) );

      Runtime.References.Add( new Rhino.Runtime.Code.Languages.RuntimeAssembly( typeof( Rhino.RhinoDoc ).Assembly ) );
      return System.Threading.Tasks.Task.CompletedTask;
    }
  }

  public class TelteRaPythonCode : Rhino.Runtime.Code.Languages.PythonNet.CPythonCode
  {
    /// <summary>
    /// _default is static, so it is initialised before any instance is built and is shared by all
    /// of them.
    /// </summary>
    public TelteRaPythonCode( Rhino.Runtime.Code.Languages.ILanguage lang ) : base( lang, _default, false ) { }

    protected override void InsertScriptBefore( System.Text.StringBuilder builder, bool debug )
    {
      // Runs before every script. When a ghenv is present and set, it is exposed through builtins
      // and the document is switched to its legacy document.
      builder.Append( @"
import Rhino
import scriptcontext
scriptcontext.doc = Rhino.RhinoDoc.ActiveDoc;
if 'ghenv' in globals():
  if ghenv:
    __builtins__['ghenv'] = ghenv
    scriptcontext.doc = ghenv.LegacyDocument
" );
    }

    /// <summary>
    /// Clearing scriptcontext.doc after each run stops the document set by the prologue from
    /// outliving the script.
    /// </summary>
    protected override void InsertScriptAfter( System.Text.StringBuilder builder, bool debug )
    {
      builder.Append( @"
scriptcontext.doc = None
" );
    }

    /// <summary>
    /// Doubled quotes inside the verbatim string produce the Python triple-quoted docstring at the
    /// top of a new script.
    /// </summary>
    private static readonly string _default = @"""""""
Note:
This project is work-in-progress and still in its infancy

- Reference to RhinoCommmon.dll is added by default

- You can specify your script requirements like:

    # r: <package-specifier> [, <package-specifier>]
    # requirements: <package-specifier> [, <package-specifier>]

    For example this line will ask the runtime to install
    the listed packages before running the script:

    # requirements: pytoml, keras

    You can install specific versions of a package
    using pip-like package specifiers:

    # r: pytoml==0.10.2, keras>=2.6.0
""""""
#! python3

import rhinoscriptsyntax as rs

import System
import System.Collections.Generic
import Rhino

print(Rhino.RhinoDoc.ActiveDoc)

";
  }

  public class RhinoCPythonPlugin : Rhino.PlugIns.PlugIn
  {
    /// <summary>
    /// Read once from the assembly's metadata when the type is first initialised.
    /// </summary>
    public static System.Version PluginVersion { get; } = typeof( RhinoCPythonPlugin ).Assembly.GetName().Version;

    private TelteRaPython _cpyInstance;
    public RhinoCPythonPlugin()
    {
      // Rhino constructs the plug-in; storing it here lets static code reach the single loaded
      // instance.
      Instance = this;
    }

    public static RhinoCPythonPlugin Instance { get; private set; }

    public override Rhino.PlugIns.PlugInLoadTime LoadTime => Rhino.PlugIns.PlugInLoadTime.AtStartup;

    protected override Rhino.PlugIns.LoadReturnCode OnLoad( ref string errorMessage )
    {
      // The platform is created before the language object that depends on it is constructed and
      // registered.
      Rhino3DPlatform.Create();

      _cpyInstance = new TelteRaPython();
      // Templates are keyed by file name and are added before registration, so they are present
      // once the language becomes available.
      _cpyInstance.Templates.Add( "Example 1.py",
@"import rhinoscriptsyntax as rs

rs.MessageBox(""Hello World"")

centerpoint = [1.0, 2.0, 4.0]
rs.AddCircle(centerpoint, 5.0)

startPoint = [1.0, 2.0, 0.0]
endPoint = [4.0, 5.0, 0.0]
line1 = [startPoint, endPoint]

line1ID = rs.AddLine(line1[0], line1[1])

startPoint2 = [1.0, 4.0, 0.0]
endPoint2 = [4.0, 2.0, 0.0]
line2 = [startPoint2, endPoint2]

line2ID = rs.AddLine(line2[0], line2[1])

llinter = rs.LineLineIntersection(line1ID, line2ID)

print(llinter)
" );

      _cpyInstance.Templates.Add( "Example 2.py",
@"import rhinoscriptsyntax as rs
import math


def DrawParametricCurve(parametric_equation):
    ""Create a interpolated curve based on a parametric equation.""
    t0 = rs.GetReal(""Minimum t value"", 0.0)
    if t0 is None:
        return

    t1 = rs.GetReal(""Maximum t value"", 1.0)
    if t1 is None:
        return

    count = rs.GetInteger(""Number of points"", 50, 2)
    if count is None or count < 1:
        return

    arrPoints = list()
    point = parametric_equation(t0)
    arrPoints.append(point)

    for x in range(1, count - 2):
        t = (1.0 - (x / count)) * t0 + (x / count) * t1
        point = parametric_equation(t)
        arrPoints.append(point)

    point = parametric_equation(t1)
    arrPoints.append(point)

    rs.AddInterpCurve(arrPoints)


def __CalculatePoint(t):
    x = (4 * (1 - t) + 1 * t) * math.sin(3 * 6.2832 * t)
    y = (4 * (1 - t) + 1 * t) * math.cos(3 * 6.2832 * t)
    z = 5 * t
    return x, y, z


if __name__ == ""__main__"":
    DrawParametricCurve(__CalculatePoint)
" );

      _cpyInstance.Templates.Add( "Example 3 (Async).py",
@"""""""
Note:
Notice the 'async:true' specifier below. This ensures the associated run,
debug, and profile commands run this script on a non-ui thread so Rhino
UI does not get locked when script is running.
""""""
#! async:true
import threading


class Worker(threading.Thread):
    def __init__(self, thread_id, name):
        threading.Thread.__init__(self)
        self.thread_id = thread_id
        self.name = name

    def run(self):
        print(self.name)


threads = []

thread1 = Worker(1, 'Worker-1')
thread2 = Worker(2, 'Worker-2')

thread1.start()
thread2.start()

threads.append(thread1)
threads.append(thread2)

for t in threads:
    t.join()

" );
      // Registration comes last; if an earlier step throws, the language is never registered.
      Rhino.Runtime.Code.RhinoCode.Languages.Register( _cpyInstance );
      return Rhino.PlugIns.LoadReturnCode.Success;
    }

    protected override void OnShutdown()
    {
      // Shutdown runs only when the status progress has reached 1, so a runtime that never
      // finished starting is left alone.
      if( _cpyInstance.Status.CurrentState.Progress == 1f )
        _cpyInstance.Shutdown();
    }
  }
}
