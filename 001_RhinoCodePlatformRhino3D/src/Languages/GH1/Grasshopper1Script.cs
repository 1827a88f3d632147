/*
 * Runs a script inside a Grasshopper 1 component by building it into a Code object fitted with
 * Grasshopper-specific text transformers and specifiers for Python and C#. Regex checks on the
 * text choose between two modes. In script mode, top-level code runs with declared variables. In
 * SDK mode, a class derived from GH_ScriptInstance is rewritten to derive from
 * Grasshopper1ScriptInstance and publishes an instance through the run context outputs. TryBuild
 * runs SDK-mode code once to cache that instance, which solve, preview and menu calls then invoke
 * dynamically. Callers run BeforeSolve, then Solve, then AfterSolve; static helpers convert text
 * between modes and regenerate RunScript signatures.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using GH_IO;
using GH_IO.Serialization;
using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Attributes;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Converters;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Params;
using RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;

using DiagnosticSeverity = Rhino.Runtime.Code.Diagnostics.DiagnosticSeverity;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1
{
  /// <summary>
  /// Keeps a script's text, language and parameters through ScriptTemplate and adds the runtime
  /// state a component needs: one RunContext reused across solves, the cached SDK-mode instance,
  /// the last computed ScriptInstanceInfo, and the proxy document and run group of the current
  /// solve. The nested types below are the Python and C# transformers and specifiers that
  /// PrepareCode and the conversion helpers install.
  /// </summary>
  public sealed class Grasshopper1Script : ScriptTemplate, IGrasshopper1Script
  {
    #region Fields

    /// <summary>
    /// Static, so one converter serves every script. SetInputs casts each incoming item value
    /// through it and wraps it in a list marshaller when the runtime can marshal lists.
    /// </summary>
    private static readonly IParamValueConverter s_gooConverter = new GooConverter();

    #endregion
    #region Properties

    /// <summary>
    /// Wildcard specs used for matching rather than as concrete languages. PythonSpec and
    /// CSharpSpec pick the instance transformer in TryGetScriptInstanceTransformer. PythonnetSpec,
    /// limited to version 3, makes PrepareCode add the Python trace transformer.
    /// </summary>
    public static LanguageSpec PythonSpec { get; }
      = new LanguageSpec("*.*.python");

    public static LanguageSpec PythonnetSpec { get; }
      = new LanguageSpec("*.pythonnet.python", "3");

    public static LanguageSpec CSharpSpec { get; }
      = new LanguageSpec("*.*.csharp");

    public static LanguageSpec VisualBasicSpec { get; }
      = new LanguageSpec("*.*.visualbasic");

    /// <summary>
    /// Item input that carries the ProxyDocument created in BeforeSolve. BeforeSolve adds it to
    /// newly built code in script mode and for non-C# SDK mode. AutoDeclare is set on it as on the
    /// script-mode parameters.
    /// </summary>
    public static ScriptParam DocumentParam { get; } =
      new ScriptParam(DOCUMENT_PARAM_NAME, typeof(ProxyDocument), DOCUMENT_PARAM_NAME, String.Empty, ScriptParamAccess.Item)
    {
      AutoDeclare = true
    };

    /// <summary>
    /// Companion to DocumentParam under the ghenv name. Its value is a new ProxyScriptEnv that
    /// SetInputs stores after all component inputs are read, wrapping the proxy document and that
    /// call's IGH_DataAccess.
    /// </summary>
    public static ScriptParam EnvironParam { get; } =
      new ScriptParam(ENVIRON_PARAM_NAME, typeof(ProxyScriptEnv), ENVIRON_PARAM_NAME, String.Empty, ScriptParamAccess.Item)
    {
      AutoDeclare = true
    };
    
    #endregion
    #region Templates

    /// <summary>
    /// MyComponent derives from GH_ScriptInstance, which GH_PYScriptTransformer.InstanceFinder
    /// detects as SDK mode. Whatever RunScript returns is spread over the component outputs by the
    /// generated InvokeRunScript.
    /// </summary>
    public static readonly SourceCode PYScriptInstance = new SourceCode(LanguageSpec.Python, "Script Instance",
      "\"\"\"Grasshopper Script Instance\"\"\"\n" +
      "import System\n" +
      "import Rhino\n" +
      "import Grasshopper\n" +
      "\n" +
      "import rhinoscriptsyntax as rs\n" +
      "import math\n" +
      "\n" +
      "class MyComponent(Grasshopper.Kernel.GH_ScriptInstance):\n" +
      "    def RunScript(self, x, y):\n" +
      "        return x + y\n");

    public static readonly SourceCode PY3Script = new SourceCode(LanguageSpec.Python3, "Script",
      "\"\"\"Grasshopper Script\"\"\"\n" +
      "a = \"Hello Python 3 in Grasshopper!\"\n" +
      "print(a)\n");

    public static readonly SourceCode PY3ScriptWithPackage = new SourceCode(LanguageSpec.Python3, "Script (With Numpy)",
      "\"\"\"Grasshopper Script (With Numpy)\"\"\"\n" +
      "# requirements: numpy\n" +
      "\n" +
      "import numpy as np\n" +
      "\n" +
      "# numpy array with random values\n" +
      "a = np.random.rand(7)\n" +
      "\n" +
      "print(a)\n");

    /// <summary>
    /// The Python 3 and IronPython 2 instance templates read their text from PYScriptInstance
    /// through the Template cast, so a change there reaches all three.
    /// </summary>
    public static readonly SourceCode PY3ScriptInstance = new SourceCode(LanguageSpec.Python3, "Script Instance",
      ((Template)PYScriptInstance).Text);

    public static readonly SourceCode PY3ScriptInstanceWithDraw = new SourceCode(LanguageSpec.Python3, "Script Instance (With Draw Methods)",
      "\"\"\"Grasshopper Script Instance (With Draw Methods)\"\"\"\n" +
      "import System\n" +
      "import Rhino\n" +
      "import Grasshopper\n" +
      "\n" +
      "import rhinoscriptsyntax as rs\n" +
      "import math\n" +
      "\n" +
      "class MyComponent(Grasshopper.Kernel.GH_ScriptInstance):\n" +
      "    def RunScript(self, x, y):\n" +
      "        return x + y\n" +
      "\n" +
      "    @property\n" +
      "    def ClippingBox(self):\n" +
      "        return Rhino.Geometry.BoundingBox.Empty\n" +
      "\n" +
      "    def DrawViewportWires(self, args):\n" +
      "      pass\n" +
      "\n" +
      "    def DrawViewportMeshes(self, args):\n" +
      "      pass\n");

    public static readonly SourceCode PY2Script = new SourceCode(LanguageSpec.IronPython2, "Script",
      "\"\"\"Grasshopper Script\"\"\"\n" +
      "a = \"Hello IronPython 2 in Grasshopper!\"\n" +
      "print(a)\n");

    public static readonly SourceCode PY2ScriptInstance = new SourceCode(LanguageSpec.IronPython2, "Script Instance",
      ((Template)PYScriptInstance).Text);

    public static readonly SourceCode PY2ScriptInstanceWithDraw = new SourceCode(LanguageSpec.IronPython2, "Script Instance (With Draw Methods)",
      "\"\"\"Grasshopper Script Instance (With Draw Methods)\"\"\"\n" +
      "import System\n" +
      "import Rhino\n" +
      "import Grasshopper\n" +
      "\n" +
      "import rhinoscriptsyntax as rs\n" +
      "import math\n" +
      "\n" +
      "class MyComponent(Grasshopper.Kernel.GH_ScriptInstance):\n" +
      "    def RunScript(self, x, y):\n" +
      "        return x + y\n" +
      "\n" +
      "    @property\n" +
      "    def ClippingBox(self):\n" +
      "        return Rhino.Geometry.BoundingBox.Empty\n" +
      "\n" +
      "    def DrawViewportWires(self, args):\n" +
      "      pass\n" +
      "\n" +
      "    def DrawViewportMeshes(self, args):\n" +
      "      pass\n");

    /// <summary>
    /// The output a is assigned without a declaration. In script mode BeforeSolve sets AutoDeclare
    /// on every input and output of the built code, and this text relies on that.
    /// </summary>
    public static readonly SourceCode CSScript = new SourceCode(LanguageSpec.CSharp, "Script",
      "// Grasshopper Script\n" +
      "using System;\n" +
      "\n" +
      "a = \"Hello C# Scripting!\";\n" +
      "\n" +
      "Console.WriteLine(a);\n");

    /// <summary>
    /// The package directive at the top is passed through unchanged by GH_CSScriptTransformer,
    /// which only rewrites specific using, class and stub lines.
    /// </summary>
    public static readonly SourceCode CSScriptWithPackage = new SourceCode(LanguageSpec.CSharp, "Script (With Nuget Package)",
      "// Grasshopper Script (With Nuget Package)\n" +
      "#r \"nuget: RestSharp, 106.11.7\"\n" +
      "\n" +
      "using System;\n" +
      "using System.Linq;\n" +
      "using System.Collections.Generic;\n" +
      "using Rhino;\n" +
      "\n" +
      "using RestSharp;\n" +
      "using RestSharp.Authenticators;\n" +
      "\n" +
      "var client = new RestClient(\"https://httpbin.org\");\n" +
      "var request = new RestRequest(\"get\", DataFormat.Json);\n" +
      "var response = client.Get(request);\n" +
      "\n" +
      "Console.WriteLine(response.Content);\n" +
      "\n" +
      "a = response.Content;\n");

    /// <summary>
    /// Uses the exact 'public class Script_Instance : GH_ScriptInstance' shape that
    /// GH_CSScriptTransformer.InstanceFinder looks for, so scripts made from it are treated as SDK
    /// mode.
    /// </summary>
    public static readonly SourceCode CSScriptInstance = new SourceCode(LanguageSpec.CSharp, "Script Instance",
      "// Grasshopper Script Instance\n" +
      "#region Usings\n" +
      "using System;\n" +
      "using System.Linq;\n" +
      "using System.Collections;\n" +
      "using System.Collections.Generic;\n" +
      "using System.Drawing;\n" +
      "\n" +
      "using Rhino;\n" +
      "using Rhino.Geometry;\n" +
      "\n" +
      "using Grasshopper;\n" +
      "using Grasshopper.Kernel;\n" +
      "using Grasshopper.Kernel.Data;\n" +
      "using Grasshopper.Kernel.Types;\n" +
      "#endregion\n" +
      "\n" +
      "public class Script_Instance : GH_ScriptInstance\n" +
      "{\n" +
      "    #region Notes\n" +
      "    /* \n" +
      "      Members:\n" +
      "        RhinoDoc RhinoDocument\n" +
      "        GH_Document GrasshopperDocument\n" +
      "        IGH_Component Component\n" +
      "        int Iteration\n" +
      "\n" +
      "      Methods (Virtual & overridable):\n" +
      "        Print(string text)\n" +
      "        Print(string format, params object[] args)\n" +
      "        Reflect(object obj)\n" +
      "        Reflect(object obj, string method_name)\n" +
      "    */\n" +
      "    #endregion\n" +
      "\n" +
      "    private void RunScript(object x, object y, out object a)\n" +
      "    {\n" +
      "        // Write your logic here\n" +
      "        a = null;\n" +
      "    }\n" +
      "}\n");

    /// <summary>
    /// Already contains BeforeRunScript, AfterRunScript and the DrawViewport overrides, so
    /// SolveOverrideFinder and PreviewOverrideFinder match and ConvertToScriptInstance adds none of
    /// them again.
    /// </summary>
    public static readonly SourceCode CSScriptInstanceWithDraw = new SourceCode(LanguageSpec.CSharp, "Script Instance (With Draw Methods)",
      "// Grasshopper Script Instance (With Draw Methods)\n" +
      "#region Usings\n" +
      "using System;\n" +
      "using System.Linq;\n" +
      "using System.Collections;\n" +
      "using System.Collections.Generic;\n" +
      "using System.Drawing;\n" +
      "\n" +
      "using Rhino;\n" +
      "using Rhino.Geometry;\n" +
      "\n" +
      "using Grasshopper;\n" +
      "using Grasshopper.Kernel;\n" +
      "using Grasshopper.Kernel.Data;\n" +
      "using Grasshopper.Kernel.Types;\n" +
      "#endregion\n" +
      "\n" +
      "public class Script_Instance : GH_ScriptInstance\n" +
      "{\n" +
      "    #region Notes\n" +
      "    /* \n" +
      "      Fields:\n" +
      "        RhinoDoc RhinoDocument\n" +
      "        GH_Document GrasshopperDocument\n" +
      "        IGH_Component Component\n" +
      "        int Iteration\n" +
      "\n" +
      "      Methods (Virtual & overridable):\n" +
      "        Print(string text)\n" +
      "        Print(string format, params object[] args)\n" +
      "        Reflect(object obj)\n" +
      "        Reflect(object obj, string method_name)\n" +
      "    */\n" +
      "    #endregion\n" +
      "\n" +
      "    private void RunScript(object x, object y, out object a)\n" +
      "    {\n" +
      "        // Write your logic here\n" +
      "        a = null;\n" +
      "    }\n" +
      "\n" +
      "    #region Before, After RunScript\n" +
      "    public override void BeforeRunScript()\n" +
      "    {\n" +
      "        // This will run BEFORE RunScript\n" +
      "    }\n" +
      "\n" +
      "    public override void AfterRunScript()\n" +
      "    {\n" +
      "        // This will run AFTER RunScript\n" +
      "    }\n" +
      "    #endregion\n" +
      "\n" +
      "    #region Display\n" +
      "    public override BoundingBox ClippingBox => BoundingBox.Empty;\n" +
      "\n" +
      "    public override void DrawViewportMeshes(IGH_PreviewArgs args)\n" +
      "    {\n" +
      "        // Draw meshes\n" +
      "    }\n" +
      "\n" +
      "    public override void DrawViewportWires(IGH_PreviewArgs args)\n" +
      "    {\n" +
      "        // Draw wires\n" +
      "    }\n" +
      "    #endregion\n" +
      "}\n");

    /// <summary>
    /// PrepareCode installs no transformers or specifiers for Visual Basic, and GetInstanceInfo
    /// returns Empty for it. These templates therefore go through the script-mode path in the
    /// component hooks.
    /// </summary>
    public static readonly SourceCode VBScriptInstance = new SourceCode(LanguageSpec.VisualBasic, "Script Instance",
      "' Grasshopper Script Instance\n" +
      "#region Imports\n" +
      "Option Strict Off\n" +
      "Option Explicit On\n" +
      "\n" +
      "Imports System\n" +
      "Imports System.Collections\n" +
      "Imports System.Linq\n" +
      "Imports System.Collections.Generic\n" +
      "\n" +
      "Imports Rhino\n" +
      "Imports Rhino.Geometry\n" +
      "\n" +
      "Imports Grasshopper\n" +
      "Imports Grasshopper.Kernel\n" +
      "Imports Grasshopper.Kernel.Data\n" +
      "Imports Grasshopper.Kernel.Types\n" +
      "#endregion\n" +
      "\n" +
      "Public Class Script_Instance\n" +
      "    Inherits GH_ScriptInstance\n" +
      "\n" +
      "    #region Notes\n" +
      "    ''' Members:\n" +
      "    '''   Private Readonly RhinoDocument As RhinoDoc\n" +
      "    '''   Private Readonly GrasshopperDocument as GH_Document\n" +
      "    '''   Private Readonly Component As IGH_Component\n" +
      "    '''   Private Readonly Iteration As Integer\n" +
      "    '''\n" +
      "    ''' Methods:\n" +
      "    '''   Private Sub Print(ByVal text As String)\n" +
      "    '''   Private Sub Print(ByVal format As String, ByVal ParamArray args As Object())\n" +
      "    '''   Private Sub Reflect(ByVal obj As Object)\n" +
      "    '''   Private Sub Reflect(ByVal obj As Object, ByVal method_name As String)\n" +
      "    #endregion\n" +
      "\n" +
      "    Private Sub RunScript(ByVal x As Object, ByVal y As Object, ByRef A As Object) \n" +
      "\n" +
      "    End Sub \n" +
      "End Class\n");

    /// <summary>
    /// Because Visual Basic never reaches SDK mode here, no instance is cached, and the component
    /// hooks do not call these overrides through TryGetInstance.
    /// </summary>
    public static readonly SourceCode VBScriptInstanceWithDraw = new SourceCode(LanguageSpec.VisualBasic, "Script Instance (Extended)",
      "' Grasshopper Script Instance (Extended)\n" +
      "#region Imports\n" +
      "Option Strict Off\n" +
      "Option Explicit On\n" +
      "\n" +
      "Imports System\n" +
      "Imports System.Linq\n" +
      "Imports System.Collections\n" +
      "Imports System.Collections.Generic\n" +
      "\n" +
      "Imports Rhino\n" +
      "Imports Rhino.Geometry\n" +
      "\n" +
      "Imports Grasshopper\n" +
      "Imports Grasshopper.Kernel\n" +
      "Imports Grasshopper.Kernel.Data\n" +
      "Imports Grasshopper.Kernel.Types\n" +
      "#endregion\n" +
      "\n" +
      "Public Class Script_Instance\n" +
      "    Inherits GH_ScriptInstance\n" +
      "\n" +
      "    #region Notes\n" +
      "    ''' Members:\n" +
      "    '''   Private Readonly RhinoDocument As RhinoDoc\n" +
      "    '''   Private Readonly GrasshopperDocument as GH_Document\n" +
      "    '''   Private Readonly Component As IGH_Component\n" +
      "    '''   Private Readonly Iteration As Integer\n" +
      "    '''\n" +
      "    ''' Methods:\n" +
      "    '''   Private Sub Print(ByVal text As String)\n" +
      "    '''   Private Sub Print(ByVal format As String, ByVal ParamArray args As Object())\n" +
      "    '''   Private Sub Reflect(ByVal obj As Object)\n" +
      "    '''   Private Sub Reflect(ByVal obj As Object, ByVal method_name As String)\n" +
      "    #endregion\n" +
      "\n" +
      "    Private Sub RunScript(ByVal x As Object, ByVal y As Object, ByRef A As Object) \n" +
      "\n" +
      "    End Sub \n" +
      "\n" +
      "    Public Overrides ReadOnly Property ClippingBox() As BoundingBox\n" +
      "        Get\n" +
      "            Return BoundingBox.Empty\n" +
      "        End Get\n" +
      "    End Property\n" +
      "\n" +
      "    Public Overrides Sub DrawViewportMeshes(ByVal args As IGH_PreviewArgs)\n" +
      "    End Sub\n" +
      "\n" +
      "    Public Overrides Sub DrawViewportWires(ByVal args As IGH_PreviewArgs)\n" +
      "    End Sub\n" +
      "\n" +
      "    Public Overrides Sub BeforeRunScript()\n" +
      "    End Sub\n" +
      "\n" +
      "    Public Overrides Sub AfterRunScript()\n" +
      "    End Sub\n" +
      "End Class\n");

    #endregion
    #region License support

    public bool Locked { get; set; }
    public bool Hidden { get; set; }

    #endregion
    #region Constructors/Destructor

    /// <summary>
    /// Every constructor starts with a new RunContext that does not save code and has
    /// python.keepScope set, and with ScriptInstanceInfo.Empty, so GetInstanceInfo first compares
    /// the text against an empty snapshot.
    /// </summary>
    public Grasshopper1Script(LanguageIdentity langId)
      : base(langId)
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;
    }

    public Grasshopper1Script(Template template)
      : base(template)
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;
    }

    public Grasshopper1Script()
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;
    }

    public Grasshopper1Script(string text)
      : base(text)
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;
    }

    public Grasshopper1Script(Uri storageUri)
      : base(storageUri)
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;
    }
    
    public Grasshopper1Script(IStorage storage)
      : base(storage)
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;
    }

    public Grasshopper1Script(Code code)
      : base(code)
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;
    }

    /// <summary>
    /// Builds a script from an existing component. Identity, language, text, title, base URI and
    /// the three marshalling flags are copied. Only inputs and outputs that are GH_ScriptParam are
    /// taken over; other parameter kinds on the component are dropped.
    /// </summary>
    public Grasshopper1Script(IScriptComponent component)
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;

      Id = component.Id;
      LanguageSpec = component.LanguageSpec;
      Text = component.Text;
      Title = component.Name;
      Uri = component.Base;

      MarshInputs = component.MarshInputs;
      MarshOutputs = component.MarshOutputs;
      MarshGuids = component.MarshGuids;

      var inputParams = component.Inputs.OfType<GH_ScriptParam>().ToArray();
      SetInputsArray(inputParams);

      var outputParams = component.Outputs.OfType<GH_ScriptParam>().ToArray();
      SetOutputsArray(outputParams);
    }

    /// <summary>
    /// Copies script data through the base, but the run context, cached instance and instance info
    /// start fresh and are not shared with the source script.
    /// </summary>
    public Grasshopper1Script(Grasshopper1Script script) 
      : base(script)
    {
      _ctx = new RunContext(false, false) { SaveCode = false };
      _ctx.Options["python.keepScope"] = true;
      _instanceInfo = ScriptInstanceInfo.Empty;
    }

    #endregion

    /// <summary>
    /// After base deserialization, MarshInputs is turned off for Python 3 scripts whose text
    /// defines an instance class. GetInstanceInfo inspects the text that was just read.
    /// </summary>
    public override void Read(IReader reader)
    {
      base.Read(reader);

      // NOTE: This is backward compatibility for RH-61860
      // Fixed RH-61967 where full script containing all inputs was stored instead of the
      // actual resolved script. This check is to just avoid the user having to resolve every bit

      if (LanguageSpec.Python3.Matches(LanguageSpec) && GetInstanceInfo().HasInstance)
        MarshInputs = false;
    }

    /// <summary>
    /// Inputs are replaced only when an array of GH_ScriptParam is read under the name; otherwise
    /// the existing inputs stay. ReadOutputs follows the same rule.
    /// </summary>
    protected override void ReadInputs(IReader reader, string name)
    {
      if (reader.TryReadArray(name, out GH_ScriptParam[] result))
        SetInputsArray(result);
    }

    protected override void ReadOutputs(IReader reader, string name)
    {
      if (reader.TryReadArray(name, out GH_ScriptParam[] result))
        SetOutputsArray(result);
    }

    /// <summary>
    /// Reads into a fresh script. Any exception is logged and reported as false with script left
    /// null, so callers never receive a partly read object.
    /// </summary>
    public static bool TryReadScript(IReader reader, out IGrasshopper1Script script)
    {
      script = null;

      try
      {
        var scr = new Grasshopper1Script();
        ((ISerializable)scr).Read(reader);

        script = scr;
        return true;
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error deserializing {typeof(Grasshopper1Script)} | {ex}");
      }

      return false;
    }

    #region Helpers
    /// <summary>
    /// The script enum has fewer levels, so quinary through octonary all collapse to quarternary,
    /// and any unlisted value, including primary, becomes primary. For example, senary converts to
    /// quarternary, and ConvertToGHExposure then gives quarternary, so the round trip does not
    /// return senary.
    /// </summary>
    public static ScriptExposure ConvertToExposure(GH_Exposure exposure)
    {
      switch (exposure)
      {
        case GH_Exposure.hidden:            return ScriptExposure.hidden;
        case GH_Exposure.secondary:         return ScriptExposure.secondary;
        case GH_Exposure.tertiary:          return ScriptExposure.tertiary;
        case GH_Exposure.quarternary:       return ScriptExposure.quarternary;
        case GH_Exposure.quinary:           return ScriptExposure.quarternary;
        case GH_Exposure.senary:            return ScriptExposure.quarternary;
        case GH_Exposure.septenary:         return ScriptExposure.quarternary;
        case GH_Exposure.octonary:          return ScriptExposure.quarternary;
        case GH_Exposure.obscure:           return ScriptExposure.obscure;
        default:                            return ScriptExposure.primary;
      }
    }

    /// <summary>
    /// Every script level has a direct Grasshopper counterpart; anything unlisted falls back to
    /// primary.
    /// </summary>
    public static GH_Exposure ConvertToGHExposure(ScriptExposure exposure)
    {
      switch (exposure)
      {
        case ScriptExposure.obscure:        return GH_Exposure.obscure;
        case ScriptExposure.hidden:         return GH_Exposure.hidden;
        case ScriptExposure.secondary:      return GH_Exposure.secondary;
        case ScriptExposure.tertiary:       return GH_Exposure.tertiary;
        case ScriptExposure.quarternary:    return GH_Exposure.quarternary;
        default: return GH_Exposure.primary;
      }
    }
    #endregion
    #region IGrasshopper1Script
    /// <summary>
    /// The Python transformer reads ghenv and ghdoc from the run context inputs under these names.
    /// The C# run-method specifier skips any parameter whose text ends with either name.
    /// </summary>
    public const string DOCUMENT_PARAM_NAME = "ghdoc";
    public const string ENVIRON_PARAM_NAME = "ghenv";
    /// <summary>
    /// GH_SCRIPTINSTANCE_OUTPARAM is the keyword written before each output in regenerated C#
    /// RunScript signatures. GH_SCRIPTINSTANCE_VAR is the output key under which generated Python
    /// code stores its instance and from which TryBuild reads it back. The C# transformer writes
    /// the same key as a literal string.
    /// </summary>
    private const string GH_SCRIPTINSTANCE_OUTPARAM = "ref";
    private const string GH_SCRIPTINSTANCE_VAR = "__gh_scriptinstance__";

    private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.NonPublic;
    /// <summary>
    /// _cache holds the instance from the last SDK-mode build, or null, and is only replaced
    /// through SetCache so the old one is disposed. _instanceInfo is recomputed lazily by
    /// GetInstanceInfo when the text signature changes.
    /// </summary>
    private ScriptInstanceCache _cache;
    private readonly RunContext _ctx;
    private ScriptInstanceInfo _instanceInfo;

    /// <summary>
    /// _proxy lives from BeforeSolve to AfterSolve, which clears it so the next cycle gets a new
    /// ProxyDocument. _runGroup spans the same window.
    /// </summary>
    private ProxyDocument _proxy;
    private RunGroup _runGroup;

    /// <summary>
    /// Compile cache whose cached object is the SDK-mode script instance. It is null in script mode
    /// and after a failed instance run.
    /// </summary>
    private sealed class ScriptInstanceCache : CompileCache<object>
    {

      public ScriptInstanceCache(Code code, object instance, RunContext context)
        : base(code, instance, context)
      {
      }

      /// <summary>
      /// A null code is reported invalid before the base comparison runs.
      /// </summary>
      public override bool IsValid(Code code, BuildContext context)
      {
        if (code == null)
          return false;

        return base.IsValid(code, context);
      }

      /// <summary>
      /// The cached instance is disposed through dynamic dispatch, so InvokeDispose is resolved at
      /// run time on whatever object the script produced. A null instance is skipped.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          dynamic instance = CachedObject;
          if (instance != null)
            instance.InvokeDispose();
        }

        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Derives component parameters from a C# RunScript declaration: parameters marked out or ref
    /// become outputs, and all others become inputs.
    /// </summary>
    private sealed class GH_CSScriptRunMethodSpecifier : CodeSpecifier<ParamSpecResult>
    {
      private static readonly Regex s_runScriptFinder = new Regex(
        @"private\s+(async\s+)?void\s+RunScript\((?<params>[^)]*)\)");

      private static readonly Regex s_outFinder = new Regex(
        @"(ref|out)\s");

      private static readonly Regex s_accessFinder = new Regex(
        @"(IEnumerable|IList|List|DataTree)\<(?<type>.+)\>");

      public GH_CSScriptRunMethodSpecifier() : base(ParamSpecResult.NotSpecified) { }

      /// <summary>
      /// Only the first private void RunScript, optionally async, is read, and its parameter text
      /// is split on commas. For 'List&lt;double&gt; xs, out object a' the result is an input xs
      /// with List access and the double type resolved against the file's using namespaces, plus an
      /// output a of type object.
      /// </summary>
      protected override ParamSpecResult Parse(ICode code)
      {
        var text = code.Text;
        var findMatch = s_runScriptFinder.Match(text);
        if (findMatch.Success)
        {
          var paramsGroup = findMatch.Groups["params"];
          var paramsText = paramsGroup.Value.Trim();
          var imports = new List<ScriptParamSpec>();
          var exports = new List<ScriptParamSpec>();

          var namespaces = text.GetImportedNamespaces();
          foreach (var paramText in paramsText.Split(','))
          {
            if (string.IsNullOrEmpty(paramText))
              continue;

            var text0 = paramText.Trim();
            // Injected context parameters such as 'ProxyDocument ghdoc' are skipped so they never
            // become component parameters.
            if (text0.EndsWith(DOCUMENT_PARAM_NAME) || text0.EndsWith(ENVIRON_PARAM_NAME))
              continue;

            // out and ref both have three letters plus a whitespace, so dropping the first four
            // characters turns 'out object a' into 'object a'.
            var isOutMatch = s_outFinder.IsMatch(text0);
            if (isOutMatch) 
              text0 = text0.Substring(4);

            // Check for type & access mods.
            // E.g; List<double> | double 
            string type = typeof(object).Name;
            RhinoCodePlatform.GH.ScriptParamAccess access = 
              RhinoCodePlatform.GH.ScriptParamAccess.Item;

            // With one token there is no type, and the name keeps the object default. With two
            // tokens, the first is the type and the second the name. DataTree<Curve> gives Tree
            // access and Curve; IEnumerable, IList or List give List access.
            var typeGroups = text0.Split(' ');
            if (typeGroups.Length > 1)
            {
              text0 = typeGroups[1].Trim();
              type = typeGroups[0].Trim();

              var typeMatch = s_accessFinder.Match(type);
              if (typeMatch.Success)
              {
                access = type.Contains("DataTree") ?
                  RhinoCodePlatform.GH.ScriptParamAccess.Tree :
                  RhinoCodePlatform.GH.ScriptParamAccess.List;

                type = typeMatch.Groups["type"].Value;
              }
            }

            // A type that cannot be resolved from the imported namespaces falls back to
            // ParamType.Any rather than failing the parse.
            if (!GH_ScriptParam.TryGetParamType(
              namespaces, type, out ParamType paramType))
              paramType = ParamType.Any;

            var spec = new ScriptParamSpec(text0, paramType, null, null, access);
            if (isOutMatch)
              exports.Add(spec);
            else
              imports.Add(spec);
          }
          return new ParamSpecResult(true, true, imports, exports);
        }
        return ParamSpecResult.NotSpecified;
      }
    }

    /// <summary>
    /// Reads Python RunScript parameters as inputs only. Python returns its outputs from RunScript,
    /// so the output list stays empty.
    /// </summary>
    private sealed class GH_PYScriptRunMethodSpecifier : ParamSpecifierByText
    {
      private static readonly Regex s_runScriptFinder = new Regex(
        @"def RunScript\((?<params>[\s\S]+?)?\)");

      private static readonly Regex s_dotnetAccessFinder = new Regex(
        @"(IEnumerable|IList|List|DataTree)\[(?<type>.+)\]");

      private static readonly Regex s_pythonAccessFinder = new Regex(
        @"(list\[(?<type>.+)\]|list)");

      /// <summary>
      /// The lazy pattern stops at the first closing parenthesis after 'def RunScript(', even
      /// across line breaks, and the parameter group is optional. 'def RunScript(self)' yields
      /// 'self'. Any asterisk in that text, as in '*args', is reported as star arguments.
      /// </summary>
      public static bool TryGetRunScriptParameters(string text, out string parameters, out bool hasStarArgs)
      {
        parameters = null;
        hasStarArgs = false;

        var findMatch = s_runScriptFinder.Match(text);
        if (findMatch.Success)
        {
          parameters = findMatch.Groups["params"].Value.Trim();
          hasStarArgs = parameters.Contains('*');

          return true;
        }
        return false;
      }

      /// <summary>
      /// Star arguments give a result with both flags false and no parameters, since their names
      /// cannot be listed. Otherwise every parameter except self becomes an input. Only Python 3
      /// texts take type and access from annotations; other Python versions get specs with
      /// everything but the name left null.
      /// </summary>
      protected override ParamSpecResult Parse(ICode code)
      {
        if (TryGetRunScriptParameters(code.Text, out string paramsText, out bool hasStarArgs))
        {
          if (hasStarArgs)
          {
            // We don't support star args validation
            return new ParamSpecResult(false, false, Array.Empty<ScriptParamSpec>(), Array.Empty<ScriptParamSpec>());
          }

          bool isPy3 = LanguageSpec.Python3.Matches(code.LanguageSpec);
          var imports = new List<ScriptParamSpec>();

          foreach (var paramText in paramsText.Split(','))
          {
            // self is compared before trimming, so it is skipped in its usual place right after
            // the opening parenthesis, where it has no surrounding spaces.
            if (string.IsNullOrEmpty(paramText) || paramText == "self")
              continue;

            var text0 = paramText.Trim();
            if (isPy3)
            {
              // Check for type & access mods.
              // E.g; {'[]': list[float]} | {'{}': dict[float]} | {'()': tuple[float]} | list |  = GH_AccessMode.List
              string type = typeof(object).Name;
              RhinoCodePlatform.GH.ScriptParamAccess access = 
                RhinoCodePlatform.GH.ScriptParamAccess.Item;

              // Splits 'name: hint' on the colon. 'curves: DataTree[Curve]' gives curves with Tree
              // access and Curve, and 'xs: List[float]' gives List access and float. Lowercase
              // 'list[float]' matches only the Python pattern, stays at Item access and keeps the
              // whole hint as its type, unless TryConvertTypeName rewrites it first.
              var typeGroups = text0.Split(':');
              if (typeGroups.Length > 1)
              {
                text0 = typeGroups[0].Trim();
                type = typeGroups[1].Trim();

                // Handle coda type hinting which can have some differences
                // compared to python type hinting. Before we use it we map it
                // to a python type hint
                if (PythonStringConverter.TryConvertTypeName(type, out string typehint))
                {
                  type = typehint;
                }

                var typeMatch = s_dotnetAccessFinder.Match(type);
                if (typeMatch != null && typeMatch.Success)
                {
                  access = type.Contains("DataTree") ? 
                    RhinoCodePlatform.GH.ScriptParamAccess.Tree : 
                    RhinoCodePlatform.GH.ScriptParamAccess.List;

                  type = typeMatch.Groups["type"].Value;
                }
                else
                {
                  typeMatch = s_pythonAccessFinder.Match(type);
                  if (typeMatch != null && typeMatch.Success)
                  {
                    // When a type hint is specified without specific parameter
                    // access specification (as both python 3 and pep 484 dictates)
                    // we default to item access.
                    access = RhinoCodePlatform.GH.ScriptParamAccess.Item;
                  }
                }
              }

              GH_ScriptParam.TryGetParamType(type, out ParamType paramType);
              imports.Add(new ScriptParamSpec(text0, paramType, null, null, access));
            }
            else
            {
              imports.Add(new ScriptParamSpec(text0, null, null, null, null));
            }
          }
          return new ParamSpecResult(true, false, imports, Enumerable.Empty<ScriptParamSpec>());
        }
        return ParamSpecResult.NotSpecified;
      }
    }

    /// <summary>
    /// Direction of the last mode change seen by GetInstanceInfo: ToSDKMode when an instance class
    /// appeared, ToScriptMode when it disappeared, None otherwise.
    /// </summary>
    public enum ScriptModeTransition
    {
      None = 0,
      ToSDKMode = 1,
      ToScriptMode = 2,
    }

    /// <summary>
    /// Snapshot of what the regex checks found in one version of the text, tagged with that text's
    /// signature. GetInstanceInfo replaces a snapshot whenever IsValid reports that the code's
    /// signature differs.
    /// </summary>
    public sealed class ScriptInstanceInfo
    {
      private readonly string _textSignature = string.Empty;
      
      public bool HasInstance { get; }
      public bool HasSolveOverrides { get; }
      public bool HasPreviewOverrides { get; }
      public ScriptModeTransition ModeTransition { get; private set; }

      public static ScriptInstanceInfo Empty { get; } = new ScriptInstanceInfo();

      private ScriptInstanceInfo() { }

      public ScriptInstanceInfo(
        ICode code,
        bool hasInstance,
        bool hasSolveOverrides,
        bool hasPreviewOverrides,
        ScriptModeTransition transition)
      {
        _textSignature = code.ComputeTextSignature();

        HasInstance = hasInstance;
        HasSolveOverrides = hasSolveOverrides;
        HasPreviewOverrides = hasPreviewOverrides;
        ModeTransition = transition;
      }

      /// <summary>
      /// Only signatures are compared, so texts with the same signature share one snapshot and the
      /// transition stored in it.
      /// </summary>
      public bool IsValid(ICode code)
      {
        return code.ComputeTextSignature() == _textSignature;
      }

      /// <summary>
      /// Clears only the transition; the flags stay valid because the text is unchanged.
      /// </summary>
      public void ResetTransition()
      {
        ModeTransition = ScriptModeTransition.None;
      }
    }
    #endregion
    #region CodeGen.Transformers
    /// <summary>
    /// Options for the instance-conversion transformers: whether to add the
    /// BeforeRunScript/AfterRunScript pair, whether to add the preview overrides, and formatting
    /// hints that the Python transformer uses to choose an indentation.
    /// </summary>
    private abstract class GH_ScriptTransformOptions : CodeTransformOptions
    {
      public bool AddSolve { get; }
      public bool AddPreview { get; }
      public FormatOptions FormatOptions { get; } = FormatOptions.Empty;

      protected GH_ScriptTransformOptions(bool addSolve, bool addPreview, FormatOptions formatOptions)
      {
        AddSolve = addSolve;
        AddPreview = addPreview;
        FormatOptions = formatOptions;
      }

      protected GH_ScriptTransformOptions(CodeTransformOptions options)
        : base(options) { }

      /// <summary>
      /// The three option values are combined with the 17/23 scheme inside unchecked, so overflow
      /// wraps instead of throwing. For example, the result is ((17*23 + hash(FormatOptions))*23 +
      /// hash(AddSolve))*23 + hash(AddPreview).
      /// </summary>
      public override int GetHashCode()
      {
        unchecked
        {
          var hash = 17;
          hash = hash * 23 + FormatOptions.GetHashCode();
          hash = hash * 23 + AddSolve.GetHashCode();
          hash = hash * 23 + AddPreview.GetHashCode();
          return hash;
        }
      }
    }

    /// <summary>
    /// Typed base for the two instance transformers, so each receives its own options class,
    /// created from generic options by CreateOptions.
    /// </summary>
    private abstract class GH_ScriptInstanceTransformer<TOptions> : CodeTextTransformer<TOptions>
      where TOptions : GH_ScriptTransformOptions
    {
      protected GH_ScriptInstanceTransformer() { }
    }

    /// <summary>
    /// Primary C# source transformer applied at build time. It rewrites the text line by line so
    /// the result keeps almost the same line layout as the user's text; the TextLineConverter
    /// records the only shift, which comes from the extra using lines.
    /// </summary>
    private sealed class GH_CSScriptTransformer : CodeSourceTransformer
    {
      public static readonly Regex InstanceFinder = new Regex(@"public\s+class\s+Script_Instance\s+:\s+GH_ScriptInstance");
      public static readonly Regex SolveOverrideFinder = new Regex(@"(Before|After)RunScript\(");
      public static readonly Regex PreviewOverrideFinder = new Regex(@"DrawViewport(Wires|Meshes)\(");

      private static readonly Regex s_ghRefFinder = new Regex(@"using\s+Grasshopper.Kernel.Types;");

      private static readonly Regex s_printFinder = new Regex(@"private void Print\(string text\) \{ \/\* Implementation hidden\. \*\/ \}");
      private static readonly Regex s_printArgsFinder = new Regex(@"private void Print\(string format, params object\[\] args\) \{ \/\* Implementation hidden\. \*\/ \}");
      private static readonly Regex s_reflectFinder = new Regex(@"private void Reflect\(object obj\) \{ \/\* Implementation hidden\. \*\/ \}");
      private static readonly Regex s_reflectMethodFinder = new Regex(@"private void Reflect\(object obj, string method_name\) \{ \/\* Implementation hidden\. \*\/ \}");

      private static readonly Regex s_rhinoDocFinder = new Regex(@"private readonly RhinoDoc RhinoDocument;");
      private static readonly Regex s_ghDocFinder = new Regex(@"private readonly GH_Document GrasshopperDocument;");
      private static readonly Regex s_ghCompFinder = new Regex(@"private readonly IGH_Component Component;");
      private static readonly Regex s_ghIterFinder = new Regex(@"private readonly int Iteration;");

      /// <summary>
      /// SDK mode is detected from the exact Script_Instance declaration, and the overrides from
      /// their names anywhere in the text. The transition is derived from the previous snapshot.
      /// </summary>
      public static ScriptInstanceInfo GetInstanceInfo(ICode code, string text, ScriptInstanceInfo previous)
      {
        bool hasInst = InstanceFinder.IsMatch(text);
        bool hasSolve = SolveOverrideFinder.IsMatch(text);
        bool hasDraw = PreviewOverrideFinder.IsMatch(text);

        // A previous instance with none now gives ToScriptMode, no previous instance with one now
        // gives ToSDKMode, and equal states give None. Starting from Empty, a text with
        // Script_Instance therefore reports ToSDKMode on its first check.
        var transition = previous.HasInstance ?
          hasInst ? ScriptModeTransition.None : ScriptModeTransition.ToScriptMode :
          hasInst ? ScriptModeTransition.ToSDKMode : ScriptModeTransition.None;

        return new ScriptInstanceInfo(code, hasInst, hasSolve, hasDraw, transition);
      }

      public override bool Transform(BuildContext context, ICode code, string text, out string xformedText,
        CodeTransformOptions options)
      {
        // offset counts source lines from 1. The only recorded move is +2 at the
        // Grasshopper.Kernel.Types using, because one line becomes three. Every other line maps
        // one to one, including stubs that are blanked rather than removed.
        var offset = 1u;

        var xformedBuilder = new StringBuilder();
        var converter = new TextLineConverter();

        var lines = text.ToLines(true);
        foreach (var line in lines)
        {
          // NOTE: Keep the ref to Grasshopper.Kernel.Types 
          //       and also add GH_IO and GH_IO.Serialization refs

          if (s_ghRefFinder.IsMatch(line))
          {
            xformedBuilder.AppendLine("using Grasshopper.Kernel.Types;");
            xformedBuilder.AppendLine("using GH_IO;");
            xformedBuilder.AppendLine("using GH_IO.Serialization;");
            converter.Move(offset, 2); // Minus one + 3 == Plus two
          }

          // Find implementation of GH_Instance Mode

          else if (InstanceFinder.IsMatch(line))
          {
            // The statement storing a new Script_Instance in the context outputs is appended
            // without a line break, so it shares one line with the rewritten class header and the
            // line count does not change. TryBuild reads the instance back from that output.
            xformedBuilder.Append("__context__.Outputs[\"__gh_scriptinstance__\"] = new Script_Instance();");

            xformedBuilder.Append($"public class Script_Instance : RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1ScriptInstance");
            // A header that ended with an opening brace keeps it on the same line; otherwise the
            // brace stays on the user's next line.
            if (line.TrimEnd().EndsWith("{"))
              xformedBuilder.AppendLine(" {"); // Keep the brace on the class line
            else
              xformedBuilder.AppendLine();
          }

          // Find GH_Instance Member Variables
          // Find GH_Instance Methods

          else if (s_printFinder.IsMatch(line)
                || s_printArgsFinder.IsMatch(line)
                || s_reflectFinder.IsMatch(line)
                || s_reflectMethodFinder.IsMatch(line)
                || s_rhinoDocFinder.IsMatch(line)
                || s_ghDocFinder.IsMatch(line)
                || s_ghCompFinder.IsMatch(line)
                || s_ghIterFinder.IsMatch(line))
            xformedBuilder.AppendLine(string.Empty);
          else
            xformedBuilder.AppendLine(line);

          // Member stubs such as the hidden Print, Reflect and readonly field declarations have
          // become empty lines above, so offset still advances once per source line.
          offset++;
        }

        // offset ends one past the last line, so End receives the count of lines processed.
        converter.End(offset - 1);
        PositionConverter = converter;

        xformedText = xformedBuilder.ToString();
        return true;
      }
    }

    /// <summary>
    /// Used only for completion. It swaps the GH_ScriptInstance base for Grasshopper1ScriptInstance
    /// so that class's members can be offered.
    /// </summary>
    private sealed class GH_CSScriptCompleteTransformer : ISupportCompleteTransformer
    {
      private static readonly Regex s_ghScriptInstanceMatcher = new Regex(@"(public\s+class\s+.+\s+):\s+GH_ScriptInstance");

      public bool Transform(ICode code, string text, int position, CompleteOptions options, out string xformedText, out int xformedPosition)
      {
        xformedText = s_ghScriptInstanceMatcher.Replace(text, "$1: RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1ScriptInstance");
        // The caret moves by the total length change of all replacements.
        xformedPosition = position + (xformedText.Length - text.Length);

        return true;
      }
    }

    /// <summary>
    /// Rewrites the C# RunScript parameter list from the code's declared inputs and outputs,
    /// skipping hidden ones. Used after conversion to a script instance and by
    /// UpdateRunScriptSignature.
    /// </summary>
    private sealed class GH_CSScriptRunMethodTransformer : CodeTransformer
    {
      private static readonly Regex s_runScriptFinder = new Regex(
        @"(?<signature>private\s+(async\s+)?void\s+RunScript)\([\s\S]*?\)");

      /// <summary>
      /// With a strict double input x, a non-strict input y and an output a, the signature becomes
      /// 'private void RunScript(double x, object y, ref object a)'. Returns false when no
      /// RunScript is found or the text already contains the regenerated signature, so callers can
      /// tell nothing changed.
      /// </summary>
      public static bool Transform(ICode code, string text, out string xformedText)
      {
        xformedText = text;
        var findMatch = s_runScriptFinder.Match(text);
        if (!findMatch.Success)
          return false;

        var group1 = findMatch.Groups["signature"].Value;
        var bldr = new StringBuilder();

        var inputs = code.Inputs.OfType<ScriptParam>().
          Where(p => !p.IsHidden).ToArray();
        var outputs = code.Outputs.OfType<ScriptParam>().
          Where(p => !p.IsHidden).ToArray();

        var namespaces = text.GetImportedNamespaces();
        for (var i = 0; i < inputs.Length; ++i)
        {
          var param = inputs[i];
          bldr.Append(GetTypeName(namespaces, param));
          bldr.Append(' ');
          bldr.Append(param.Name);

          if (i < inputs.Length - 1)
            bldr.Append(", ");
        }

        // The separator between inputs and outputs is added only when both lists are non-empty.
        // Zero inputs give '(ref object a)', and zero outputs give '(double x)'.
        if (inputs.Length != 0 && outputs.Length != 0)
          bldr.Append(", ");

        for (var i = 0; i < outputs.Length; ++i)
        {
          var param = outputs[i];

          bldr.Append(GH_SCRIPTINSTANCE_OUTPARAM);
          bldr.Append(' ');
          bldr.Append(GetTypeName(namespaces, param));
          bldr.Append(' ');
          bldr.Append(param.Name);

          if (i < outputs.Length - 1)
            bldr.Append(", ");
        }

        var newSig = group1 + $"({bldr})";
        // A signature over 80 characters is broken after the opening parenthesis and after each
        // comma. Each continuation starts on a new line in the text's own line ending, followed by
        // two tabs.
        if (newSig.Length > 80)
        {
          var ending = text.GetLineEnding() + "\t\t";
          newSig = string.Join("," + ending,
            newSig.Split(',').Select(s => s.Trim()));
          newSig = newSig.Replace("RunScript(", "RunScript(" + ending);
        }

        // The check uses the wrapped form, so a signature already formatted this way is recognised
        // and left alone.
        if (text.Contains(newSig))
          return false;

        // findMatch.Value is the first RunScript header up to its first closing parenthesis; every
        // occurrence of that exact text is replaced.
        xformedText = text.Replace(findMatch.Value, newSig);
        return true;
      }

      public override bool Transform(BuildContext context, ICode code, string text, out string xformedText,
        CodeTransformOptions options)
      {
        return Transform(code, text, out xformedText);
      }

      /// <summary>
      /// Non-strict parameters and Any both map to object. Strict ones use the shortest name the
      /// imported namespaces allow.
      /// </summary>
      private static string GetTypeName(IEnumerable<string> namespaces, Param param)
      {
        if (!param.IsStrict || param.ValueType == ParamType.Any)
          return "object";

        return param.ValueType.GetShortTypeName(namespaces);
      }
    }

    /// <summary>
    /// Converts C# script-mode text into a Script_Instance class and can add solve and preview
    /// overrides. It builds members with Roslyn and sets trivia explicitly: two spaces for members,
    /// four for bodies.
    /// </summary>
    private sealed class GH_CSScriptInstanceTransformer : GH_ScriptInstanceTransformer<GH_CSScriptTransformOptions>
    {
      /// <summary>
      /// Default usings for the generated class; ToScriptInstance merges the user's own usings into
      /// this list.
      /// </summary>
      private const string USINGS = "using System;\n" +
        "using System.Collections;\n" +
        "using System.Collections.Generic;\n" +
        "using System.Drawing;\n" +
        "\n" +
        "using Rhino;\n" +
        "using Rhino.Geometry;\n" +
        "\n" +
        "using Grasshopper;\n" +
        "using Grasshopper.Kernel;\n" +
        "using Grasshopper.Kernel.Data;\n" +
        "using Grasshopper.Kernel.Types;\n";

      private const string SCRIPTINSTANCE = "public class Script_Instance : GH_ScriptInstance\n{\n}\n";
      /// <summary>
      /// Leading comment placed before the generated RunScript. It ends with two spaces so the
      /// method's modifier lines up with the member indentation.
      /// </summary>
      private const string SCRIPTINSTANCE_COMMENTS = "  /* \n" +
        "    Members:\n" +
        "      RhinoDoc RhinoDocument\n" +
        "      GH_Document GrasshopperDocument\n" +
        "      IGH_Component Component\n" +
        "      int Iteration\n\n" +
        "    Methods (Virtual & overridable):\n" +
        "      Print(string text)\n" +
        "      Print(string format, params object[] args)\n" +
        "      Reflect(object obj)\n" +
        "      Reflect(object obj, string method_name)\n" +
        "  */\n\n  ";

      private static readonly SyntaxTrivia s_indent = SyntaxFactory.Whitespace("  ");
      private static readonly SyntaxTrivia s_codeIndent = SyntaxFactory.Whitespace("    ");

      /// <summary>
      /// Returns false with null text when nothing changes: the text already has Script_Instance,
      /// and the requested overrides were not asked for or already appear. The override checks run
      /// against the incoming text, not the converted one.
      /// </summary>
      public override bool Transform(BuildContext context, ICode code, string text,
        out string xformedText, GH_CSScriptTransformOptions options)
      {
        bool transformed = false;
        xformedText = null;

        // CRLF is chosen when the text's line ending contains a carriage return, LF otherwise, so
        // generated members match the file.
        var newLine = text.GetLineEnding().Contains('\r') ?
          SyntaxFactory.CarriageReturnLineFeed :
          SyntaxFactory.LineFeed;

        string transformedText = text;
        if (!GH_CSScriptTransformer.InstanceFinder.IsMatch(text))
        {
          transformedText = ToScriptInstance(code, text, newLine);
          transformed = true;
        }

        var addSolve = options.AddSolve && !GH_CSScriptTransformer.SolveOverrideFinder.IsMatch(text);
        var addPreview = options.AddPreview && !GH_CSScriptTransformer.PreviewOverrideFinder.IsMatch(text);
        if (addSolve || addPreview)
        {
          // Only the first top-level class is extended. In converted text that class is
          // Script_Instance, which ToScriptInstance places before any user types.
          var root = (CompilationUnitSyntax)CSharpSyntaxTree.ParseText(transformedText).GetRoot();
          var cls = root.ChildNodes().OfType<ClassDeclarationSyntax>().First();

          var initialCls = cls;

          // One block node is the body of every generated method. Roslyn nodes are immutable, so
          // sharing it gives each method the same empty body.
          var body = SyntaxFactory.Block().
            WithOpenBraceToken(SyntaxFactory.Token(SyntaxKind.OpenBraceToken).
              WithLeadingTrivia(newLine, s_codeIndent).
              WithTrailingTrivia(newLine)).
            WithCloseBraceToken(SyntaxFactory.Token(SyntaxKind.CloseBraceToken).
              WithLeadingTrivia(s_codeIndent));

          if (addSolve)
          {
            var beforeMethod = SyntaxFactory.MethodDeclaration(
              SyntaxFactory.ParseTypeName("void").
                WithTrailingTrivia(SyntaxFactory.Space),
              "BeforeRunScript").
              AddModifiers(
                SyntaxFactory.Token(SyntaxKind.PublicKeyword).
                  WithLeadingTrivia(newLine, s_codeIndent).
                  WithTrailingTrivia(SyntaxFactory.Space),
                SyntaxFactory.Token(SyntaxKind.OverrideKeyword).
                  WithTrailingTrivia(SyntaxFactory.Space)).
              WithBody(body).
              WithTrailingTrivia(newLine);

            var afterMethod = SyntaxFactory.MethodDeclaration(
              SyntaxFactory.ParseTypeName("void").
                WithTrailingTrivia(SyntaxFactory.Space),
              "AfterRunScript").
              AddModifiers(
                SyntaxFactory.Token(SyntaxKind.PublicKeyword).
                  WithLeadingTrivia(newLine, s_codeIndent).
                  WithTrailingTrivia(SyntaxFactory.Space),
                SyntaxFactory.Token(SyntaxKind.OverrideKeyword).
                  WithTrailingTrivia(SyntaxFactory.Space)).
              WithBody(body).
              WithTrailingTrivia(newLine);

            cls = cls.AddMembers(beforeMethod, afterMethod);
          }

          if (addPreview)
          {
            var clippingBox = SyntaxFactory.PropertyDeclaration(
              SyntaxFactory.ParseTypeName("BoundingBox").
                WithTrailingTrivia(SyntaxFactory.Space),
              "ClippingBox").
              AddModifiers(
                SyntaxFactory.Token(SyntaxKind.PublicKeyword).
                  WithLeadingTrivia(newLine, s_codeIndent).
                  WithTrailingTrivia(SyntaxFactory.Space),
                SyntaxFactory.Token(SyntaxKind.OverrideKeyword).
                  WithTrailingTrivia(SyntaxFactory.Space)).
              WithExpressionBody(
                SyntaxFactory.ArrowExpressionClause(
                  SyntaxFactory.ParseExpression("BoundingBox.Empty").
                    WithLeadingTrivia(SyntaxFactory.Space)).
                  WithLeadingTrivia(SyntaxFactory.Space)).
              WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)).
              WithTrailingTrivia(newLine);

            var drawMeshesMethod = SyntaxFactory.MethodDeclaration(
              SyntaxFactory.ParseTypeName("void").
                WithTrailingTrivia(SyntaxFactory.Space),
              "DrawViewportMeshes").
              AddModifiers(
                SyntaxFactory.Token(SyntaxKind.PublicKeyword).
                  WithLeadingTrivia(newLine, s_codeIndent).
                  WithTrailingTrivia(SyntaxFactory.Space),
                SyntaxFactory.Token(SyntaxKind.OverrideKeyword).
                  WithTrailingTrivia(SyntaxFactory.Space)).
              AddParameterListParameters(
                SyntaxFactory.Parameter(SyntaxFactory.Identifier("args")).
                  WithType(
                    SyntaxFactory.ParseTypeName("IGH_PreviewArgs").
                      WithTrailingTrivia(SyntaxFactory.Space))).
              WithBody(body).
              WithTrailingTrivia(newLine);

            var drawWiresMethod = SyntaxFactory.MethodDeclaration(
              SyntaxFactory.ParseTypeName("void").
                WithTrailingTrivia(SyntaxFactory.Space),
              "DrawViewportWires").
              AddModifiers(
                SyntaxFactory.Token(SyntaxKind.PublicKeyword).
                  WithLeadingTrivia(newLine, s_codeIndent).
                  WithTrailingTrivia(SyntaxFactory.Space),
                SyntaxFactory.Token(SyntaxKind.OverrideKeyword).
                  WithTrailingTrivia(SyntaxFactory.Space)).
              AddParameterListParameters(
                SyntaxFactory.Parameter(SyntaxFactory.Identifier("args")).
                  WithType(
                    SyntaxFactory.ParseTypeName("IGH_PreviewArgs").
                      WithTrailingTrivia(SyntaxFactory.Space))).
              WithBody(body).
              WithTrailingTrivia(newLine);

            cls = cls.AddMembers(clippingBox, drawMeshesMethod, drawWiresMethod);
          }

          // initialCls is kept because ReplaceNode must locate the node from the parsed tree, not
          // the copy returned by AddMembers.
          var xformedRoot = root.ReplaceNode(initialCls, cls);
          transformedText = CSharpSyntaxTree.Create(xformedRoot).ToString();
          
          transformed = true;
        }

        if (transformed)
          xformedText = transformedText;
        return transformed;
      }

      protected override GH_CSScriptTransformOptions CreateOptions(CodeTransformOptions options) 
        => new GH_CSScriptTransformOptions(options);

      /// <summary>
      /// Top-level statements become the body of a private RunScript in Script_Instance, and local
      /// functions become private methods. Enums, other types and namespaces are kept after the
      /// class, and usings are merged. The RunScript signature is then regenerated from the code's
      /// parameters; the parameterless form stays when that step reports no change.
      /// </summary>
      private string ToScriptInstance(ICode code, string text, SyntaxTrivia newline)
      {
        var usings = CSharpSyntaxTree.ParseText(USINGS).
          GetRoot().ChildNodes().OfType<UsingDirectiveSyntax>().ToArray();

        var children = CSharpSyntaxTree.ParseText(text).
          GetRoot().ChildNodes();
        int i = 0;
        var newUsings = new List<UsingDirectiveSyntax>();
        var sourceUsings = children.OfType<UsingDirectiveSyntax>().
          ToArray();
        // The first using keeps its own leading trivia, or gets a line break if it has none. The
        // last using gets a trailing line break, so the block stays separated from what follows.
        foreach (var sourceLine in sourceUsings)
        {
          var newLine = sourceLine;
          if (i == 0)
          {
            if (sourceLine.HasLeadingTrivia)
              newLine = newLine.WithLeadingTrivia(sourceLine.GetLeadingTrivia());
            else
              newLine = newLine.WithLeadingTrivia(newline);
          }
          if (i == sourceUsings.Length - 1)
            newLine = newLine.WithTrailingTrivia(newline);

          bool replaced = false;
          var newLineText = newLine.ToString();
          // A user using replaces the first default whose text it contains. 'using
          // Rhino.Geometry;' takes that default's place, while 'using System.Linq;' contains no
          // default and is appended after the defaults.
          for (var j = 0; j < usings.Length; j++)
            if (newLineText.Contains(usings[j].ToString()))
            {
              usings[j] = newLine;
              replaced = true;
              break;
            }

          if (!replaced)
            newUsings.Add(newLine);

          i++;
        }

        var cls = CSharpSyntaxTree.ParseText(SCRIPTINSTANCE).
          GetRoot().ChildNodes().OfType<ClassDeclarationSyntax>().First();

        var body = SyntaxFactory.Block();
        var methods = new List<MethodDeclarationSyntax>();
        {
          body = body.
            WithOpenBraceToken(SyntaxFactory.Token(SyntaxKind.OpenBraceToken).
              WithLeadingTrivia(newline, s_indent).
              WithTrailingTrivia(newline));

          // Statements move into the body in source order, and each one's leading trivia is
          // replaced by a four-space indent.
          foreach (var statement in children.OfType<GlobalStatementSyntax>())
          {
            // A local function becomes a private method with the same return type, name and
            // parameters; its braces are re-indented by two spaces.
            if (statement.Statement is LocalFunctionStatementSyntax local)
            {
              var localBody = local.Body;
              localBody = localBody.
                WithOpenBraceToken(
                  localBody.OpenBraceToken.WithLeadingTrivia(s_indent)).
                WithCloseBraceToken(
                  localBody.CloseBraceToken.WithLeadingTrivia(s_indent));

              var method = SyntaxFactory.MethodDeclaration(
                local.ReturnType.WithoutLeadingTrivia(),
                local.Identifier).
                WithParameterList(local.ParameterList).
                AddModifiers(SyntaxFactory.Token(SyntaxKind.PrivateKeyword).
                  WithTrailingTrivia(SyntaxFactory.Space)).
                WithBody(localBody).
                WithLeadingTrivia(newline, s_indent).
                WithTrailingTrivia(newline);

              methods.Add(method);
            }
            else
            {
              body = body.AddStatements(statement.Statement.
                WithLeadingTrivia(s_codeIndent));
            }
          }

          body = body.
            WithCloseBraceToken(
              body.CloseBraceToken.WithLeadingTrivia(s_indent));

          var runScriptMethod = SyntaxFactory.MethodDeclaration(
            SyntaxFactory.ParseTypeName("void").
              WithTrailingTrivia(SyntaxFactory.Space),
            "RunScript").
            AddModifiers(
              SyntaxFactory.Token(SyntaxKind.PrivateKeyword).
                WithTrailingTrivia(SyntaxFactory.Space)).
            WithBody(body).
            WithLeadingTrivia(SyntaxFactory.Comment(SCRIPTINSTANCE_COMMENTS)).
            WithTrailingTrivia(newline);

          cls = cls.AddMembers(runScriptMethod);
          
          var members = methods.ToArray();
          cls = cls.AddMembers(members).
            WithLeadingTrivia(newline);

          // Order in the output: the defaults and replaced usings, then the other user usings,
          // then Script_Instance, enums, other type declarations and namespaces, each group in
          // source order.
          var xformedRoot = SyntaxFactory.CompilationUnit().
            AddUsings(usings.
              Concat(Array.Empty<UsingDirectiveSyntax>()).
              Concat(newUsings).
              ToArray()).
            AddMembers(cls).
            AddMembers(children.OfType<EnumDeclarationSyntax>().ToArray()).
            AddMembers(children.OfType<TypeDeclarationSyntax>().ToArray()).
            AddMembers(children.OfType<NamespaceDeclarationSyntax>().ToArray());

          var xformedText = CSharpSyntaxTree.Create(
            xformedRoot.WithTrailingTrivia(newline)).ToString();

          // The signature step fills RunScript's empty parameter list from the code's inputs and
          // outputs.
          if (GH_CSScriptRunMethodTransformer.Transform(code, xformedText, out string final))
            return final;

          return xformedText;
        }
      }
    }

    private sealed class GH_CSScriptTransformOptions : GH_ScriptTransformOptions
    {
      public GH_CSScriptTransformOptions(bool addSolve, bool addPreview, FormatOptions formatOptions)
        : base(addSolve, addPreview, formatOptions) { }

      public GH_CSScriptTransformOptions(CodeTransformOptions options)
        : base(options) { }
    }

    /// <summary>
    /// Primary Python source transformer for SDK mode. On the class line that derives from
    /// component or GH_ScriptInstance, it swaps the base to Grasshopper1ScriptInstance and injects
    /// helper methods. After the last line it adds default enter and exit methods and creates the
    /// instance. Texts without such a class are copied line by line.
    /// </summary>
    private sealed class GH_PYScriptTransformer : CodeSourceTransformer
    {
      private const string OUTPUT_MISMATCH_ERROR = "Output count mismatch. Check number of items returned from RunScript() method";

      public static readonly Regex InstanceFinder = new Regex(@"class\s+(?<name>.+)\((component|Grasshopper.Kernel.GH_ScriptInstance)\):");
      public static readonly Regex SolveOverrideFinder = new Regex(@"(Before|After)RunScript\(");
      public static readonly Regex PreviewOverrideFinder = new Regex(@"DrawViewport(Wires|Meshes)\(");

      /// <summary>
      /// Same detection and transition rules as the C# version, using the Python class pattern.
      /// </summary>
      public static ScriptInstanceInfo GetInstanceInfo(ICode code, string text, ScriptInstanceInfo previous)
      {
        bool hasInst = InstanceFinder.IsMatch(text);
        bool hasSolve = SolveOverrideFinder.IsMatch(text);
        bool hasDraw = PreviewOverrideFinder.IsMatch(text);

        var transition = previous.HasInstance ?
          hasInst ? ScriptModeTransition.None : ScriptModeTransition.ToScriptMode :
          hasInst ? ScriptModeTransition.ToSDKMode : ScriptModeTransition.None;

        return new ScriptInstanceInfo(code, hasInst, hasSolve, hasDraw, transition);
      }

      public override bool Transform(BuildContext context, ICode code, string text, out string xformedText,
        CodeTransformOptions options)
      {

        var offset = 1u;

        var xformedBuilder = new StringBuilder();
        var converter = new TextLineConverter();

        // The text's own indentation unit is reused for generated code so it nests under the
        // user's class.
        var indent = text.GetIndentation();
        string ghScriptInstName = string.Empty;

        var lines = text.ToLines(true);
        foreach (var line in lines)
        {
          var instMatch = InstanceFinder.Match(line);
          if (instMatch.Success)
          {
            ghScriptInstName = instMatch.Groups["name"].Value;

            // Three import lines come before the rewritten class header, which is why a move of
            // three lines is recorded at this point.
            xformedBuilder.AppendLine("from System.Collections import ICollection as __pynet_system_icollection__");
            xformedBuilder.AppendLine("from System.Collections import IEnumerable as __pynet_system_ienumerable__");
            xformedBuilder.AppendLine("import RhinoCodePlatform");
            xformedBuilder.AppendLine($"class {ghScriptInstName}(RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1ScriptInstance):");

            converter.Move(offset, 3);

            // Generated helpers publish ghenv and ghdoc as globals and builtins before RunScript
            // runs, and deinit clears them afterwards and gives scriptcontext back the id and
            // document it had before, so helper modules imported by the script can see the current
            // component only while it is running.
            xformedBuilder.Append(
              $"\n" +
              $"{indent}def __initContext(self, _context):\n" +
              $"{indent}{indent}global ghenv\n" +
              $"{indent}{indent}ghenv = _context.Inputs.Get(\"{ENVIRON_PARAM_NAME}\")\n" +
              $"{indent}{indent}global ghdoc\n" +
              $"{indent}{indent}ghdoc = _context.Inputs.Get(\"{DOCUMENT_PARAM_NAME}\")\n" +
              $"{indent}{indent}__builtins__['ghenv'] = ghenv\n" +
              $"{indent}{indent}__builtins__['ghdoc'] = ghdoc\n" +
              $"{indent}{indent}import scriptcontext\n" +
              $"{indent}{indent}scriptcontext._ghprev = (scriptcontext.id, scriptcontext.doc); scriptcontext.id = 2\n"
              );
            xformedBuilder.Append(
              $"{indent}{indent}scriptcontext.doc = ghenv.LegacyDocument\n" +
              $"{indent}def __deinitContext(self):\n" +
              $"{indent}{indent}__builtins__['ghenv'] = None\n" +
              $"{indent}{indent}import scriptcontext\n" +
              $"{indent}{indent}scriptcontext.id = scriptcontext._ghprev[0]\n" +
              $"{indent}{indent}scriptcontext.doc = scriptcontext._ghprev[1]\n"
              );

            // Initialize and Dispose forward to __enter__ and __exit__. InvokeRunScript builds
            // positional arguments from every visible input in declaration order, passing None for
            // inputs without a value, so RunScript takes exactly the visible inputs after self.
            xformedBuilder.Append(
              $"{indent}def Initialize(self): self.__enter__()\n" +
              $"{indent}def Dispose(self): self.__exit__()\n" +
              $"{indent}def InvokeRunScript(self, _context, _code):\n" +
              $"{indent}{indent}_args = []\n" +
              $"{indent}{indent}for _input in _code.Inputs:\n" +
              $"{indent}{indent}{indent}if _input.IsHidden: continue\n" +
              $"{indent}{indent}{indent}_res, _value = _context.Inputs.TryGet(_input)\n" +
              $"{indent}{indent}{indent}_args.append(_value if _res else None)\n");
            // Outputs are matched to returned values by position. With two outputs, returning (p,
            // q) sets both. With one output, [1, 2, 3] has length 3, not 1, so it is wrapped and
            // the output gets the whole list, while [5] has length 1 and sets the bare 5. A
            // non-collection return fills only the first output. Any other length mismatch raises
            // the mismatch error.
            xformedBuilder.Append(
              $"{indent}{indent}self.__initContext(_context)\n" +
              $"{indent}{indent}_outputs = self.RunScript(*_args)\n" +
              $"{indent}{indent}self.__deinitContext()\n" +
              $"{indent}{indent}_outcount = _code.Outputs.Count\n" +
              $"{indent}{indent}if isinstance(_outputs, (tuple, list, __pynet_system_icollection__, __pynet_system_ienumerable__)):\n" +
              $"{indent}{indent}{indent}if _outcount != len(_outputs):\n" +
              $"{indent}{indent}{indent}{indent}if _outcount == 1: _outputs = [list(_outputs)]\n" +
              $"{indent}{indent}{indent}{indent}else: raise Exception('{OUTPUT_MISMATCH_ERROR}')\n" +
              $"{indent}{indent}else:\n" +
              $"{indent}{indent}{indent}_outputs = [_outputs]\n" +
              $"{indent}{indent}{indent}_outcount = 1\n" +
              $"{indent}{indent}_index = 0\n" +
              $"{indent}{indent}for _output in _code.Outputs:\n" +
              $"{indent}{indent}{indent}if _index >= _outcount: break\n" +
              $"{indent}{indent}{indent}_context.Outputs.Set(_output, _outputs[_index])\n" +
              $"{indent}{indent}{indent}_index += 1\n");

            // The generated helpers add 40 lines after the class line. They are recorded as one
            // move, so later user lines map back to their own positions.
            converter.Move(offset + 1, 40);
          }
          else
          {
            xformedBuilder.AppendLine(line);
          }
          offset++;
        }
        converter.End(offset);

        // Only when an instance class was found: for each of __enter__ and __exit__ the class
        // lacks, a module-level function returning self is attached. Then one instance is created
        // and stored under the __gh_scriptinstance__ output for TryBuild to collect.
        if (!string.IsNullOrEmpty(ghScriptInstName))
        {
          xformedBuilder.Append(
            $"\n" +
            $"def __gh_enter__(self):\n" +
            $"{indent}return self\n" +
            $"if not hasattr({ghScriptInstName}, \"__enter__\"): setattr({ghScriptInstName}, \"__enter__\", __gh_enter__) \n" +
            $"\n" +
            $"def __gh_exit__(self):\n" +
            $"{indent}return self\n" +
            $"if not hasattr({ghScriptInstName}, \"__exit__\"): setattr({ghScriptInstName}, \"__exit__\", __gh_exit__) \n" +
            $"\n" +
            $"__ghscript_instance__ = {ghScriptInstName}()\n" +
            $"__context__.Outputs[\"{GH_SCRIPTINSTANCE_VAR}\"] = __ghscript_instance__\n"
            );
        }

        PositionConverter = converter;
        xformedText = xformedBuilder.ToString();
        return true;
      }
    }

    /// <summary>
    /// Completion-only counterpart for Python. Returns false and leaves the text null when no
    /// instance class header is found.
    /// </summary>
    private sealed class GH_PYScriptCompleteTransformer : ISupportCompleteTransformer
    {
      private static readonly Regex s_ghScriptInstanceMatcher = new Regex(@"(class\s+.+)\(\s*(component|Grasshopper.Kernel.GH_ScriptInstance)\s*\):");

      public bool Transform(ICode code, string text, int position, CompleteOptions options, out string xformedText, out int xformedPosition)
      {
        xformedText = null;
        xformedPosition = 0;

        var match = s_ghScriptInstanceMatcher.Match(text);
        if (match.Success)
        {
          // The import is joined to the class line with a semicolon, so the line count stays the
          // same.
          xformedText = s_ghScriptInstanceMatcher.Replace(text, "import RhinoCodePlatform;$1(RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1ScriptInstance):");
          var cls = match.Groups[0].Captures[0];
          var xformPos = cls.Index + cls.Value.Length;
          // Captures[0] is the whole class header match. A caret at or after its end moves by the
          // full length change; an earlier caret stays where it is.
          if (position >= xformPos)
          {
            xformedPosition = position + (xformedText.Length - text.Length);
          }
          else
          {
            xformedPosition = position;
          }
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Rewrites the Python RunScript header from the code's visible inputs; Python outputs are
    /// never part of the signature.
    /// </summary>
    private sealed class GH_PYScriptRunMethodTransformer : GH_ScriptInstanceTransformer<GH_PYScriptTransformOptions>
    {
      private static readonly Regex s_runScriptFinder = new Regex(@"def RunScript\(.*?\)", RegexOptions.Singleline);
      private static readonly string s_runScriptFormat = "def RunScript(self{0})";

      /// <summary>
      /// With inputs x of type string and n of type double, Python 3 gives 'def RunScript(self, x:
      /// str, n: float)'. Other Python versions get names only, and Any inputs get no annotation.
      /// Texts that use star arguments are left alone.
      /// </summary>
      public static bool Transform(ICode code, string text, out string xformedText, bool marshInputs)
      {
        xformedText = text;

        if (GH_PYScriptRunMethodSpecifier.
          TryGetRunScriptParameters(text, out string _, out bool hasStarArgs) && hasStarArgs)
          return false;
       
        var inputs = code.Inputs.OfType<ScriptParam>().
          Where(p => !p.IsHidden).ToArray();

        var isPy3 = LanguageSpec.Python3.Matches(code.LanguageSpec);
        var bldr = new StringBuilder();
        // The leading comma after self is added only when there is at least one input; with none
        // the header is 'def RunScript(self)'.
        if (inputs.Length >= 1)
          bldr.Append(", ");

        var fin = inputs.Length - 1;
        for (var i = 0; i < inputs.Length; i++)
        {
          var input = inputs[i];

          bldr.Append(input.Name);
          if (isPy3 && input.ValueType != ParamType.Any)
          {
            // Handle special cases for Python String vs System.String
            // and Python Float vs Double
            if (input.ValueType.Type == typeof(string))
            {
              bldr.Append(": str");
            }
            else if (input.ValueType.Type == typeof(double) ||
              input.ValueType.Type == typeof(float))
            {
              bldr.Append(": float");
            }
            else
            {
              // Other types use their short name when primitive and their full name otherwise.
              var typename = input.ValueType.IsPrimitive ?
              input.ValueType.Name : input.ValueType.FullName;

              // For list and tree access, angle-bracket generics become subscripts: double, string
              // and object map to float, str and object first, so a name ending in <double> ends
              // in [float].
              if (input.Access > ScriptParamAccess.Item)
              {
                typename = typename.
                  Replace("<double>", "[float]").
                  Replace("<string>", "[str]").
                  Replace("<object>", "[object]");

                typename = typename.
                  Replace("<", "[").Replace(">", "]");
              }

              // With marshalled inputs, a list-access type keeps only its subscript and gets a
              // list root, so a name such as X[float] becomes list[float].
              if (ScriptParamAccess.List == input.Access)
              {
                if (marshInputs)
                {
                  // Replace root with list
                  typename = "list" + typename.Substring(typename.IndexOf('['));
                }
              }

              bldr.Append(": ");
              bldr.Append(typename);
            }
          }

          if (i < fin)
            bldr.Append(", ");
        }

        string xformedSig = string.Format(s_runScriptFormat, bldr);
        // Over 80 characters, the header is split after each comma, and continuation lines are
        // indented by three of the text's indentation units.
        if (xformedSig.Length > 80)
        {
          var indent = text.GetIndentation();
          xformedSig = string.Join(",\n" + indent + indent + indent,
            xformedSig.Split(',').Select(s => s.Trim()));
        }

        if (text.Contains(xformedSig))
          return false;

        // Regex.Replace rewrites every RunScript definition in the text, not only the first.
        xformedText = s_runScriptFinder.Replace(text, xformedSig);
        return true;
      }

      public override bool Transform(BuildContext context, ICode code, string text, out string xformedText,
        GH_PYScriptTransformOptions options)
      {
        xformedText = null;
        // Runs only when a RunScript definition exists, and passes the MarshInputs option through.
        return s_runScriptFinder.IsMatch(text) &&
          Transform(code, text, out xformedText, options.MarshInputs);
      }

      protected override GH_PYScriptTransformOptions CreateOptions(CodeTransformOptions options)
        => new GH_PYScriptTransformOptions(options);
    }

    /// <summary>
    /// Converts Python script-mode text into a MyComponent instance class and can append solve and
    /// preview overrides inside that class.
    /// </summary>
    private sealed class GH_PYScriptInstanceTransformer : GH_ScriptInstanceTransformer<GH_PYScriptTransformOptions>
    {
      public override bool Transform(BuildContext context, ICode code, string text, out string xformedText,
        GH_PYScriptTransformOptions options)
      {
        bool transformed = false;
        xformedText = null;

        // With no indentation in the text, four spaces are used unless the format options ask for
        // tabs; an unset preference counts as spaces.
        var indent = text.GetIndentation();
        if (string.IsNullOrEmpty(indent))
          indent = options.FormatOptions.IndentWithSpaces ?? true ? "    " : "\t";

        string transformedText = text;
        // Texts that already define an instance class skip conversion and can only receive
        // overrides.
        if (!GH_PYScriptTransformer.InstanceFinder.IsMatch(text))
        {
          transformedText = ToScriptInstance(code, text, indent, options.MarshInputs);
          transformed = true;
        }

        var addSolve = options.AddSolve && !GH_PYScriptTransformer.SolveOverrideFinder.IsMatch(text);
        var addPreview = options.AddPreview && !GH_PYScriptTransformer.PreviewOverrideFinder.IsMatch(text);
        if (addSolve || addPreview)
        {
          // GetIndentedRange finds the block indented by the text's unit. The overrides go right
          // after its last line, preceded by a blank line unless that line is already blank, and
          // separated from each other by one blank line when both are added.
          var lines = transformedText.ToLines(true);
          var range = lines.GetIndentedRange(indent);

          var builder = new StringBuilder();
          for (var i = 1; i <= lines.Length; i++)
          {
            var line = lines[i - 1];
            var isEmpty = string.IsNullOrWhiteSpace(line);
            builder.AppendLine(line);

            if (i == range.EndLine)
            {
              if (!isEmpty)
                builder.AppendLine();

              if (addSolve)
              {
                builder.Append(
                  $"{indent}# Solve overrides \n" +
                  $"{indent}def BeforeRunScript(self):\n" +
                  $"{indent}{indent}pass\n" +
                  $"\n" +
                  $"{indent}def AfterRunScript(self):\n" +
                  $"{indent}{indent}pass\n");

                transformed = true;
              }

              if (addPreview & addSolve)
                builder.AppendLine();
              if (addPreview)
              {
                builder.Append(
                  $"{indent}# Preview overrides \n" +
                  $"{indent}@property\n" +
                  $"{indent}def ClippingBox(self):\n" +
                  $"{indent}{indent}return Rhino.Geometry.BoundingBox.Empty\n" +
                  $"\n" +
                  $"{indent}def DrawViewportWires(self, args):\n" +
                  $"{indent}{indent}pass\n" +
                  $"\n" +
                  $"{indent}def DrawViewportMeshes(self, args):\n" +
                  $"{indent}{indent}pass\n");
                transformed = true;
              }
            }
          }

          if (transformed)
            transformedText = builder.ToString();
        }

        if (transformed)
          xformedText = transformedText;
        return transformed;
      }

      protected override GH_PYScriptTransformOptions CreateOptions(CodeTransformOptions options) 
        => new GH_PYScriptTransformOptions(options);

      /// <summary>
      /// Builds the class in four passes that share a head index: header comments or a default
      /// docstring; fixed imports plus the user's import lines; top-level statements re-indented
      /// into RunScript, followed by return; then everything from the first top-level def, copied
      /// unchanged after the class. RunScript(self, x, y) is a placeholder that the signature
      /// transformer rewrites from the real inputs.
      /// </summary>
      private string ToScriptInstance(ICode code, string text, string indent, bool marshInputs)
      {
        var lines = text.ToLines(true);
        var builder = new StringBuilder();

        CopyComments(builder, ref lines,
          "#", @"""""""", @"""""""",
          "\"\"\"Grasshopper Script Instance\"\"\"", out int hd);

        builder.
          Append("import System\n" +
            "import Rhino\n" +
            "import Grasshopper\n" +
            "\n" +
            "import rhinoscriptsyntax as rs\n");
        CopyImports(builder, ref lines, hd, 
          l => l.StartsWith("from") || l.StartsWith("import"),
          out hd);

        builder.Append(
          "\n" +
          "class MyComponent(Grasshopper.Kernel.GH_ScriptInstance):\n" +
          $"{indent}def RunScript(self, x, y):\n");

        CopyMainScope(builder, ref lines, hd, indent, out hd);

        CopyRemaining(builder, ref lines, hd);

        var xformedText = builder.ToString().Trim() +
          Environment.NewLine;

        if (GH_PYScriptRunMethodTransformer.Transform(
          code, xformedText, out string final, marshInputs))
          return final;

        return xformedText;
      }

      /// <summary>
      /// Leading blank lines are skipped. Then '#' lines, docstring blocks and blank lines are
      /// copied until the first other line, whose index becomes head. A docstring opened and closed
      /// on one line does not enter the multi-line state. If no comment or docstring was seen, the
      /// default docstring is written; head stays -1 when the whole text is comments.
      /// </summary>
      private void CopyComments(StringBuilder builder, ref string[] lines,
        string singleMarker, string blockStart, string blockEnd,
        string defaultStr, out int head)
      {
        head = -1;

        bool foundHead = false;
        bool hasHeader = false;
        bool isMultiline = false;

        for (var i = 0; i < lines.Length; i++)
        {
          var line = lines[i];
          if (string.IsNullOrWhiteSpace(line) && !foundHead)
            continue;

          foundHead = true;
          if (line.StartsWith(singleMarker))
          {
            hasHeader = true;
            builder.AppendLine(line);
          }
          else if (!isMultiline && line.StartsWith(blockStart))
          {
            hasHeader = true;
            isMultiline = !line.TrimEnd().EndsWith(blockEnd);
            builder.AppendLine(line);
          }
          else if (isMultiline && line.TrimEnd().EndsWith(blockEnd))
          {
            isMultiline = false;
            builder.AppendLine(line);
          }
          else if (string.IsNullOrWhiteSpace(line) || isMultiline)
          {
            builder.AppendLine(line);
          }
          else
          {
            head = i;
            break;
          }
        }

        if (!hasHeader)
          builder.AppendLine(defaultStr);
      }

      /// <summary>
      /// Starts at the given head, or at 0 when it is negative. Copies lines the filter accepts
      /// plus blank lines; the first other non-blank line sets head, so imports after that point
      /// are left for the main scope.
      /// </summary>
      private void CopyImports(StringBuilder builder, ref string[] lines, int fromHead, Func<string, bool> filter, out int head)
      {
        head = -1;

        bool foundHead = false;
        for (var i = fromHead >= 0 ? fromHead : 0; i < lines.Length; i++)
        {
          var line = lines[i];
          if (string.IsNullOrWhiteSpace(line) && !foundHead)
            continue;

          foundHead = true;
          if (filter(line))
          {
            builder.AppendLine(line);
          }
          else if (string.IsNullOrWhiteSpace(line))
          {
            builder.AppendLine(line);
          }
          else
          {
            head = i;
            break;
          }
        }
      }

      /// <summary>
      /// Indents each top-level line by two units so it sits inside RunScript, stopping at the
      /// first line that starts with 'def ' in the first column. A return is appended so the method
      /// body is never empty, even when the script has no statements.
      /// </summary>
      private void CopyMainScope(StringBuilder builder, ref string[] lines, int fromHead, string indent, out int head)
      {
        head = -1;

        bool foundHead = false;
        for (var i = fromHead >= 0 ? fromHead : 0; i < lines.Length; i++)
        {
          var line = lines[i];
          if (string.IsNullOrWhiteSpace(line) && !foundHead)
            continue;

          foundHead = true;
          if (line.StartsWith("def "))
          {
            head = i;
            break;
          }

          builder.Append(indent);
          builder.Append(indent);
          builder.AppendLine(line);
        }

        builder.Append(indent);
        builder.Append(indent);
        builder.AppendLine("return");
        builder.AppendLine();
        builder.AppendLine();

        // Without a top-level def, head becomes the line count, so CopyRemaining copies nothing.
        head = head < 0 ? lines.Length : head;
      }

      /// <summary>
      /// Copies the remaining lines verbatim, so top-level functions end up after the class at
      /// module level.
      /// </summary>
      private void CopyRemaining(StringBuilder builder, ref string[] lines, int fromHead)
      {
        for (var i = fromHead >= 0 ? fromHead : 0; i < lines.Length; i++)
        {
          builder.AppendLine(lines[i]);
        }
      }
    }

    /// <summary>
    /// MarshInputs controls whether list-access annotations get a list root when the RunScript
    /// header is regenerated.
    /// </summary>
    private sealed class GH_PYScriptTransformOptions : GH_ScriptTransformOptions
    {
      public bool MarshInputs { get; }

      public GH_PYScriptTransformOptions(bool addSolve, bool addPreview, bool marshInputs, FormatOptions formatOptions)
        : base(addSolve, addPreview, formatOptions)
      {
        MarshInputs = marshInputs;
      }

      public GH_PYScriptTransformOptions(CodeTransformOptions options) :
        base(options) { }
    }

    /// <summary>
    /// Tracer-group transformer, added only for the version-3 pythonnet runtime and only applied to
    /// SDK-mode text. After every def line it inserts two statements that set the trace function on
    /// the current frame and globally.
    /// </summary>
    private sealed class GH_PYScriptTraceTransformer : CodeSourceTransformer
    {
      private static readonly Regex s_defFinder = new Regex(@"def\s+.+\(");

      public override bool Transform(BuildContext context, ICode code, string text, out string xformedText,
        CodeTransformOptions options)
      {
        if (!GH_PYScriptTransformer.InstanceFinder.IsMatch(text))
        {
          xformedText = null;
          return false;
        }

        var offset = 1u;

        var xformedBuilder = new StringBuilder();
        var converter = new TextLineConverter();

        var indent = text.GetIndentation();

        var lines = text.ToLines(true);
        foreach (var line in lines)
        {
          if (s_defFinder.IsMatch(line))
          {
            var bldr = new StringBuilder();
            // Nesting depth is the number of indentation units found on the def line plus one.
            // With a four-space indent, '    def RunScript(self):' holds one unit, so the inserted
            // lines get eight spaces and sit inside the method body.
            var nested = line.IndicesOf(indent, true).Count() + 1;
            for (var i = 0; i < nested; ++i)
              bldr.Append(indent);
            var indentText = bldr.ToString();

            xformedBuilder.AppendLine(line);
            xformedBuilder.AppendLine(indentText + "__pynet_sys__._getframe(0).f_trace = __pynet_tracefunc__");
            xformedBuilder.AppendLine(indentText + "__pynet_sys__.settrace(__pynet_tracefunc__)");

            // Each def adds two lines, recorded as a move that starts at the line after it.
            converter.Move(offset + 1, 2);
          }
          else
          {
            xformedBuilder.AppendLine(line);
          }
          offset++;
        }
        converter.End(offset - 1);

        PositionConverter = converter;
        xformedText = xformedBuilder.ToString();
        return true;
      }
    }
    #endregion
    #region RH.3D.Code API
    /// <summary>
    /// Succeeds only when the cache exists and holds a non-null instance. TryBuild stores one only
    /// for SDK-mode code whose run produced the instance output.
    /// </summary>
    public bool TryGetInstance(out object instance)
    {
      instance = null;
      var cache = _cache?.CachedObject;
      
      if (cache == null)
        return false;

      instance = cache;
      return true;
    }
    #endregion
    #region IScript interface

    public void Prepare() { }

    public void AddedToDocument(GH_Component component, GH_Document document) { }

    public void RemovedFromDocument(GH_Component component, GH_Document document) { }

    /// <summary>
    /// PrepareContext later checks these attributes for IScriptAttribute to attach a progress
    /// reporter.
    /// </summary>
    public void CreateAttributes(GH_Component component)
    {
      component.Attributes = new GH_ScriptComponentAttributes(component);
      component.Params.RepairParamAssociations();
    }

    /// <summary>
    /// Menu items come from the instance only after a build without errors; script-mode code adds
    /// none.
    /// </summary>
    public void AppendAdditionalMenuItems(GH_Component component, ToolStripDropDown menu)
    {
      if (HasBuildError)
        return;

      if (TryGetInstance(out object instance))
        ((dynamic)instance).AppendAdditionalMenuItems(menu);
    }

    /// <summary>
    /// Creates one Grasshopper parameter per script input, in order; SetInputs later pairs
    /// component inputs with Inputs by that same index. The short name becomes the nickname, and
    /// the pretty name the display name.
    /// </summary>
    public void RegisterInputs(GH_Component component)
    {
      foreach (var input in Inputs)
      {
        var param = Grasshopper1Extensions_Param.CreateParameter(input);
        param.Name = input.PrettyName;
        param.NickName = input.Name;
        param.Description = input.GetTaggedDescription();
        // Access is the offset from ScriptParamAccess.Item, so Item maps to GH_ParamAccess.item
        // and the following members map to list and tree in their declared order.
        param.Access = (GH_ParamAccess)(input.Access - ScriptParamAccess.Item);

        if (param is IGH_PreviewObject preview)
        {
          // An input whose preview capability is unknown keeps its preview on, and an input with
          // unknown optionality is optional.
          preview.Hidden = !(input.IsPreviewCapable ?? true);
        }

        param.Optional = input.IsOptional ?? true;

        component.Params.RegisterInputParam(param);
      }
    }

    public void RegisterOutputs(GH_Component component)
    {
      foreach (var output in Outputs)
      {
        var param = Grasshopper1Extensions_Param.CreateParameter(output);
        param.Name = output.PrettyName;
        param.NickName = output.Name;
        param.Description = output.Description;

        // Unlike inputs, outputs keep the parameter's default preview state when the capability is
        // unknown.
        if (param is IGH_PreviewObject preview)
        {
          if (output.IsPreviewCapable.HasValue)
            preview.Hidden = !output.IsPreviewCapable.Value;
        }

        component.Params.RegisterOutputParam(param);
      }
    }

    /// <summary>
    /// Opens a script-mode run group on the cached code under the '&lt;script-scope&gt;' name. With
    /// no cached code the group stays null.
    /// </summary>
    public void BeginRunGroup()
    {
      _runGroup = m_cachedCode?.RunWith(new Grasshopper1RunGroup(m_cachedCode, _proxy), "<script-scope>");
    }

    /// <summary>
    /// SDK-mode variant that gives the group the solve's shared run context.
    /// </summary>
    public void BeginRunGroup(RunContext context)
    {
      _runGroup = m_cachedCode?.RunWith(new Grasshopper1RunGroup(m_cachedCode, context, _proxy), context);
    }

    /// <summary>
    /// Disposing a null group is skipped, and the field is cleared either way.
    /// </summary>
    public void EndRunGroup()
    {
      _runGroup?.Dispose();
      _runGroup = null;
    }

    /// <summary>
    /// Disposes the previous cache before storing the new one, which in SDK mode also disposes the
    /// previous instance. Passing null just clears it.
    /// </summary>
    private void SetCache(ScriptInstanceCache cache)
    {
      _cache?.Dispose();
      _cache = cache;
    }

    /// <summary>
    /// MarshInputs and MarshOutputs add MarshDataStructures to the cast-or-parse policy. SetInputs
    /// compares against exactly that combination to choose the list marshaller.
    /// </summary>
    private void PrepareContext(GH_Component component, RunContext context)
    {
      context.Inputs.ConvertPolicy = MarshInputs ?
        ConvertPolicy.CastOrParse | ConvertPolicy.MarshDataStructures :
        ConvertPolicy.CastOrParse;

      context.Outputs.ConvertPolicy = MarshOutputs ?
        ConvertPolicy.CastOrParse | ConvertPolicy.MarshDataStructures :
        ConvertPolicy.CastOrParse;

      if (component.Attributes is IScriptAttribute scriptAttribute)
        context.ProgressReporter = new ScriptRestoreProgressReporter(scriptAttribute);
    }

    /// <summary>
    /// Registers every component output name in the context before the run. With MarshGuids set,
    /// each output gets a GUID converter, and all of them share the solve's proxy document.
    /// </summary>
    private void PrepareConverters(GH_Component component, RunContext context, ProxyDocument proxy)
    {
      var guidOut = new GuidMarshOut(proxy);
      foreach (var output in component.Params.Output)
      {
        context.Outputs.Set(output.Name);

        if (MarshGuids)
          context.Outputs.SetConverter(output.Name, guidOut);
      }
    }

    /// <summary>
    /// Code is created on first use: it copies references, libraries and parameters. In SDK mode
    /// its parameters are not auto-declared, and ghdoc and ghenv are added unless the code is C# in
    /// SDK mode.
    /// </summary>
    public void BeforeSolve(GH_Component component)
    {
      if (!HasCode)
      {
        var code = CreateCode();
        foreach (var reference in References)
          code.References.Add(reference);

        foreach (var lib in Libraries)
          code.Libraries.Add(lib);

        code.SetParams(this);

        var isSdkMode = GetInstanceInfo().HasInstance;
        foreach (var param in code.Inputs.Concat(code.Outputs))
          param.AutoDeclare = !isSdkMode;

        if (!isSdkMode || !LanguageSpec.CSharp.Matches(code.Language.Id))
        {
          code.Inputs.Add(DocumentParam);
          code.Inputs.Add(EnvironParam);
        }
      }

      // Build errors are reported as runtime messages, and the solve stops here. Solve, AfterSolve
      // and the drawing hooks also return early while HasBuildError is set. Severities without a
      // case are not reported.
      PrepareContext(component, _ctx);
      TryBuild(_ctx, out Diagnosis diagnosis);
      if (HasBuildError)
      {
        foreach (var diag in diagnosis)
        {
          switch (diag.Severity)
          {
            case DiagnosticSeverity.Error:
              component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, diag.Message);
              break;
            case DiagnosticSeverity.Warning:
              component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, diag.Message);
              break;
            case DiagnosticSeverity.Debug:
            case DiagnosticSeverity.Trace:
              component.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, diag.Message);
              break;
          }
        }
        return;
      }

      // The proxy is created once per solve cycle; AfterSolve clears it.
      if (_proxy == null)
        _proxy = new ProxyDocument(component);

      PrepareConverters(component, _ctx, _proxy);
      // ghdoc is set once per cycle here, while ghenv is set in every Solve call because it wraps
      // that call's data access.
      _ctx.Inputs.Set(DOCUMENT_PARAM_NAME, _proxy, false, false);

      // In SDK mode the run group uses the shared context, and BeforeRunScript runs once before
      // any Solve call; script mode opens the named group.
      if (TryGetInstance(out object instance))
      {
        BeginRunGroup(_ctx);
        ((dynamic)instance).BeforeRunScript();
      }
      else
      {
        BeginRunGroup();
      }
    }

    /// <summary>
    /// Moves the component's data into the context, runs either the cached instance's RunScript or
    /// the whole code, then writes the outputs back. Exceptions from the instance are rethrown
    /// through code.Throw, which receives the context and the caught exception.
    /// </summary>
    public void Solve(GH_Component component, IGH_DataAccess dataAccess)
    {
      if (HasBuildError)
        return;

      if (TryGetCode(out Code code))
      {
        SetInputs(code.Language, component, dataAccess, _ctx);
        if (TryGetInstance(out object instance))
        {
          try
          {
            RunScript(_ctx, code, instance, component, dataAccess);
          }
          catch (Exception ex)
          {
            throw code.Throw(_ctx, ex);
          }
        }
        else
        {
          code.Run(_ctx);
        }
        SetOutputs(component, _ctx, dataAccess);
      }
    }

    /// <summary>
    /// AfterRunScript runs before the run group closes. The proxy is dropped so the next
    /// BeforeSolve creates a fresh one.
    /// </summary>
    public void AfterSolve(GH_Component c)
    {
      if (HasBuildError)
        return;

      if (TryGetInstance(out object instance))
        ((dynamic)instance).AfterRunScript();

      EndRunGroup();
      _proxy = null;
    }

    /// <summary>
    /// Starts from an empty box and unions the instance's ClippingBox in SDK mode with the
    /// component's own box. With a build error the empty box is returned.
    /// </summary>
    public BoundingBox GetClipBox(GH_Component component)
    {
      var clipBox = BoundingBox.Empty;
      if (HasBuildError)
        return clipBox;

      if (TryGetInstance(out object instance))
        clipBox.Union(((dynamic)instance).ClippingBox);

      clipBox.Union(component.GetClipBox());
      return clipBox;
    }

    /// <summary>
    /// Instance drawing runs first, then the component's normal preview; DrawMeshes follows the
    /// same order.
    /// </summary>
    public void DrawWires(GH_Component component, IGH_PreviewArgs args)
    {
      if (HasBuildError)
        return;

      if (TryGetInstance(out object instance))
        ((dynamic)instance).DrawViewportWires(args);
      
      Grasshopper1Extensions_Component.DrawViewportWires(component, args);
    }

    public void DrawMeshes(GH_Component component, IGH_PreviewArgs args)
    {
      if (HasBuildError)
        return;

      if (TryGetInstance(out object instance))
        ((dynamic)instance).DrawViewportMeshes(args);
      
      Grasshopper1Extensions_Component.DrawViewportMeshes(component, args);
    }
    #endregion
    #region IO
    /// <summary>
    /// Clears previous values, then walks the component inputs by index, pairing each with the
    /// script input at the same position. Inputs whose data cannot be read stay unset after the
    /// reset. Items are unwrapped by the shared goo converter before being stored.
    /// </summary>
    private void SetInputs(
      ILanguage language,
      GH_Component component,
      IGH_DataAccess dataAccess,
      RunContext context)
    {
      ResetInputs(context);

      var index = 0;
      foreach (var inParam in component.Params.Input)
      {
        var sParam = Inputs.ElementAt(index);
        switch (inParam.Access)
        {
          default: break;
          case GH_ParamAccess.item:
            object item = null;
            if (!dataAccess.GetData(index, ref item))
              break;

            s_gooConverter.Cast(ConvertDirection.Incoming, item, out object item0);
            context.Inputs.Set(sParam.Name, item0, true, true);
            break;

          case GH_ParamAccess.list:
            var list = new List<object>();
            if (!dataAccess.GetDataList(index, list))
              break;

            // Lists use the runtime's marshaller only when the policy is exactly cast-or-parse
            // plus data-structure marshalling and the runtime supports it. Otherwise a
            // ListConverter for the parameter's value type builds the value.
            if (context.Inputs.ConvertPolicy == (ConvertPolicy.CastOrParse | ConvertPolicy.MarshDataStructures) &&
              language.Runtime.CanMarshLists)
            {
              IParamValueConverter marshaller = language.Runtime.CreateListMarshaller(s_gooConverter);
              marshaller.Cast(ConvertDirection.Incoming, list, out object obj);
              context.Inputs.Set(sParam.Name, obj, true, true);
            }
            else
            {
              new ListConverter(sParam.ValueType).Cast(
                ConvertDirection.Incoming, list, out object obj);
              context.Inputs.Set(sParam.Name, obj, true, true);
            }
            break;

          case GH_ParamAccess.tree:
            // GetDataTree is generic over the goo type, so it is invoked by reflection with the
            // input's Type. The tree comes back through the second slot of args, which stands for
            // the out parameter.
            object[] args = new object[2] { index, null };
            if (TryGetGenericGetDataTree(inParam.Type, out MethodInfo getDataTreeMethod))
              if ((bool)getDataTreeMethod.Invoke(dataAccess, args))
              {
                new TreeConverter(sParam.ValueType).Cast(
                  ConvertDirection.Incoming, args[1], out object obj);
                context.Inputs.Set(sParam.Name, obj, true, true);
              }
            break;
        }

        index++;
      }

      // ghenv is set last, after the input reset, so it is present on every call.
      context.Inputs.Set(ENVIRON_PARAM_NAME, new ProxyScriptEnv(_proxy, dataAccess), false, false);
    }

    /// <summary>
    /// Writes each component output from the script output at the same index. Point3d list outputs
    /// are handled first by Point3dListConverter, and the rest go through SetOutput. Output values
    /// are reset afterwards so nothing carries into the next call.
    /// </summary>
    private void SetOutputs(
      GH_Component component,
      RunContext context,
      IGH_DataAccess dataAccess)
    {
      var index = 0;
      foreach (var output in component.Params.Output)
      {
        var param = Outputs.ElementAt(index);

        // Handle pt3d list i/o
        if (Point3dListConverter.TrySetData(context, param, dataAccess, index))
        {
          index++;
          continue;
        }
        SetOutput(context, dataAccess, index, param.Name);
        index++;
      }

      context.Outputs.ResetValues();
    }
    #endregion
    #region Implementation
    /// <summary>
    /// Uses the built Code when one exists, since its text is what runs, and this script otherwise.
    /// The snapshot is recomputed only when the text signature changed, and the previous snapshot
    /// is passed in to derive the transition.
    /// </summary>
    public ScriptInstanceInfo GetInstanceInfo()
    {
      ICode code;
      if (TryGetCode(out Code cached))
        code = cached;
      else
        code = this;

      if (!_instanceInfo.IsValid(code))
        _instanceInfo = GetInstanceInfo(code, code.Text, _instanceInfo);

      return _instanceInfo;
    }

    /// <summary>
    /// Both overloads pass the base result through PrepareCode, so every Code gets the Grasshopper
    /// references and transformers.
    /// </summary>
    public override Code CreateCode()
    {
      return PrepareCode(base.CreateCode());
    }

    public override Code CreateCode(Uri ownerUri)
    {
      return PrepareCode(base.CreateCode(ownerUri));
    }

    /// <summary>
    /// Builds the current code and records a cache. In SDK mode the build is followed by one run
    /// that produces the instance; without built code it returns false.
    /// </summary>
    public override bool TryBuild(RunContext context, out Diagnosis diagnosis)
    {
      diagnosis = null;

      if (TryGetCode(out Code code))
      {
        // A cached build with an existing cache skips both rebuilding and the instance run;
        // diagnosis stays null in that case.
        if (code.IsCached(context) && _cache != null)
          return true;

        if (base.TryBuild(code, context, out diagnosis))
        {
          if (GetInstanceInfo().HasInstance)
          {
            // Output conversion is switched off for the instance run so the instance object
            // reaches the outputs unconverted. The run is a profile, a debug session or a plain
            // run depending on the context type, and the previous policy is put back afterwards.
            var policy = context.Outputs.ConvertPolicy;
            context.Outputs.ConvertPolicy = ConvertPolicy.None;

            bool success = false;
            if (context is ProfileContext profileContext)
              success = code.TryProfile(profileContext, out diagnosis);
            else if (context is DebugContext debugContext)
              success = code.TryDebug(debugContext, out diagnosis);
            else if (context != null)
              success = code.TryRun(context, out diagnosis);

            context.Outputs.ConvertPolicy = policy;

            // A failed run or an absent instance output still installs a cache with a null
            // instance and reports failure, so TryGetInstance returns false afterwards.
            if (success && context.Outputs.TryGet(GH_SCRIPTINSTANCE_VAR, out object instance))
            {
              SetCache(new ScriptInstanceCache(code, instance, context));
            }
            else
            {
              SetCache(new ScriptInstanceCache(code, null, context));
              return false;
            }
          }
          else
          {
            // Script mode caches no instance but still records the build.
            SetCache(new ScriptInstanceCache(code, null, context));
          }

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The instance cache is disposed before the base cache expires, so the next TryBuild builds
    /// and runs again.
    /// </summary>
    public override void ExpireCache()
    {
      SetCache(null);
      base.ExpireCache();
    }

    /// <summary>
    /// Prepares a <see cref="Code"/> to execute within the Grasshopper environment.
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    private Code PrepareCode(Code code)
    {
      // Assemblies for System.Drawing, Grasshopper, GH_IO, the platform's script interfaces and
      // Grasshopper1 are referenced so script and generated code can use their types.
      code.References.Add(typeof(System.Drawing.Color).Assembly);
      code.References.Add(typeof(Grasshopper.Kernel.GH_ScriptInstance).Assembly);
      code.References.Add(typeof(GH_IO.GH_ISerializable).Assembly);
      code.References.Add(typeof(RhinoCodePlatform.GH.IScriptObject).Assembly);
      code.References.Add(typeof(RhinoCodePlatform.GH.IScriptCommand).Assembly);
      code.References.Add(typeof(Grasshopper1).Assembly);

      var spec = code.LanguageSpec;

      // Automatic text transformation is turned off before the Grasshopper transformers are
      // pushed.
      code.Text.AutoTextTransformPolicy = TextTransformPolicy.None;
      // Python gets completion, primary and specifier support, plus the tracer for pythonnet
      // version 3. C# gets the same set without a tracer. Any other language gets only the
      // references.
      if (LanguageSpec.Python.Matches(spec))
      {
        code.Text.Transformers.Support.Push(new GH_PYScriptCompleteTransformer());

        code.Text.Transformers.Push(SourceGroup.Primary, new GH_PYScriptTransformer());
        code.Text.Specifiers.Add(new GH_PYScriptRunMethodSpecifier());

        if (PythonnetSpec.Matches(code.Language.Id))
        {
          code.Text.Transformers.Push(SourceGroup.Tracer, new GH_PYScriptTraceTransformer());
        }
      }
      else if (LanguageSpec.CSharp.Matches(spec))
      {
        code.Text.Transformers.Support.Push(new GH_CSScriptCompleteTransformer());

        code.Text.Transformers.Push(SourceGroup.Primary, new GH_CSScriptTransformer());
        code.Text.Specifiers.Add(new GH_CSScriptRunMethodSpecifier());
      }

      return code;
    }

    /// <summary>
    /// Only acts on built code; with no code, nothing changes. The static overload writes the new
    /// text into the code's text when a rewrite happened.
    /// </summary>
    public void UpdateRunScriptSignature()
    {
      if (TryGetCode(out Code code))
        UpdateRunScriptSignature(code, MarshInputs);
    }

    public void ConvertToScriptInstance(bool addSolve, bool addPreview)
    {
      ConvertToScriptInstance(addSolve, addPreview, FormatOptions.Empty);
    }

    /// <summary>
    /// Languages without an instance transformer are left unchanged. On success both this script's
    /// Text and the built code's text are set, so GetInstanceInfo sees the new mode on its next
    /// check.
    /// </summary>
    public void ConvertToScriptInstance(bool addSolve, bool addPreview, FormatOptions formatOptions)
    {
      if (!TryGetScriptInstanceTransformer(LanguageSpec, addSolve, addPreview,
        MarshInputs, formatOptions, out ICodeTextTransformer transformer,
        out CodeTransformOptions options))
        return;

      if (transformer.Transform(new BuildContext(), this, Text, out string transformed, options))
      {
        Text = transformed;
        if (TryGetCode(out Code code))
          code.Text.Set(transformed);
      }
    }

    /// <summary>
    /// Python and C# use their own regex checks; any other language is always reported as script
    /// mode through Empty.
    /// </summary>
    public static ScriptInstanceInfo GetInstanceInfo(ICode code, string text, ScriptInstanceInfo previous)
    {
      if (LanguageSpec.Python.Matches(code.LanguageSpec))
        return GH_PYScriptTransformer.GetInstanceInfo(code, text, previous);

      if (LanguageSpec.CSharp.Matches(code.LanguageSpec))
        return GH_CSScriptTransformer.GetInstanceInfo(code, text, previous);

      return ScriptInstanceInfo.Empty;
    }

    /// <summary>
    /// The wildcard specs are used, so any Python runtime gets the Python transformer with
    /// MarshInputs, and C# gets the C# one, whose options carry no MarshInputs.
    /// </summary>
    public static bool TryGetScriptInstanceTransformer(LanguageSpec languageSpec,
      bool addSolve, bool addPreview, bool marshInputs,
      FormatOptions formatOptions,
      out ICodeTextTransformer transformer,
      out CodeTransformOptions options)
    {
      transformer = null;
      options = null;

      if (PythonSpec.Matches(languageSpec))
      {
        transformer = new GH_PYScriptInstanceTransformer();
        options = new GH_PYScriptTransformOptions(addSolve, addPreview, marshInputs, formatOptions);

        return true;
      }

      if (CSharpSpec.Matches(languageSpec))
      {
        transformer = new GH_CSScriptInstanceTransformer();
        options = new GH_CSScriptTransformOptions(addSolve, addPreview, formatOptions);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Dispatches to the Python or C# signature transformer. Other languages return false with
    /// xformed left null.
    /// </summary>
    public static bool UpdateRunScriptSignature(ICode code, string text, out string xformed, bool marshInputs)
    {
      xformed = null;
      if (LanguageSpec.Python.Matches(code.LanguageSpec))
        return GH_PYScriptRunMethodTransformer.Transform(code, text, out xformed, marshInputs);

      if (LanguageSpec.CSharp.Matches(code.LanguageSpec))
        return GH_CSScriptRunMethodTransformer.Transform(code, text, out xformed);

      return false;
    }

    public static bool UpdateRunScriptSignature(Code code, bool marshInputs)
    {
      if (UpdateRunScriptSignature(code, code.Text, out string xformed, marshInputs))
        code.Text.Set(xformed);

      return false;
    }

    /// <summary>
    /// Picks the first GetDataTree overload whose first parameter is an int and closes it over the
    /// goo type, for example GH_Number. The search repeats on every call.
    /// </summary>
    private bool TryGetGenericGetDataTree(Type ghgooType, out MethodInfo getDataTree)
    {
      getDataTree = null;

      var methods = typeof(IGH_DataAccess).GetMethods();
      foreach (var method in methods)
      {
        if (method.Name == "GetDataTree" &&
            method.GetParameters()[0].ParameterType == typeof(int))
        {
          getDataTree = method.MakeGenericMethod(new Type[] { ghgooType });
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Registers a parameter's variable name and picks a converter by access. A
    /// PythonDynamicConverter is wrapped in GuidMarshIn with the proxy; other converters are reused
    /// when they already are a GooConverter, or wrapped in one.
    /// </summary>
    public static void PrepareInputConverters(
      ILanguage language,
      IScriptParameter param,
      RunContext context,
      ProxyDocument proxy)
    {
      var name = param.VariableName;
      context.Inputs.Set(name);

      var converter = param.Converter;
      switch (param.Access)
      {
        default:
          break;
        case ScriptParamAccess.Item:
          if (converter is PythonDynamicConverter dynamicConverter)
            context.Inputs.SetConverter(name,
              new GuidMarshIn(proxy, dynamicConverter));
          else
            context.Inputs.SetConverter(name,
              converter as GooConverter ?? new GooConverter(converter));
          break;

        // List marshalling uses the same exact policy test as SetInputs. Without it, dynamic
        // Python converters still get GuidMarshIn, while others get a ListConverter.
        case ScriptParamAccess.List:
          if (context.Inputs.ConvertPolicy == (ConvertPolicy.CastOrParse | ConvertPolicy.MarshDataStructures) &&
            language.Runtime.CanMarshLists)
          {
            if (converter is PythonDynamicConverter dynamicConverter1)
            {
              context.Inputs.SetConverter(name,
                language.Runtime.CreateListMarshaller(new GuidMarshIn(proxy, dynamicConverter1)));
            }
            else
            {
              context.Inputs.SetConverter(name,
                language.Runtime.CreateListMarshaller(
                  converter as GooConverter ?? new GooConverter(converter)));
            }
          }
          else
          {
            if (converter is PythonDynamicConverter dynamicConverter1)
            {
              context.Inputs.SetConverter(name,
                new GuidMarshIn(proxy, dynamicConverter1));
            }
            else
            {
              context.Inputs.SetConverter(name,
                new ListConverter(converter));
            }
          }
          break;

        // Trees never use the runtime marshaller: dynamic Python converters get GuidMarshIn, and
        // others a TreeConverter.
        case ScriptParamAccess.Tree:
          if (converter is PythonDynamicConverter dynamicConverter2)
          {
            context.Inputs.SetConverter(name,
              new GuidMarshIn(proxy, dynamicConverter2));
          }
          else
          {
            context.Inputs.SetConverter(name,
              new TreeConverter(converter));
          }
          break;
      }
    }

    /// <summary>
    /// With marshGuids, values go through GuidMarshOut with the proxy; otherwise through
    /// ExpandConverter. TrySetConverter is used here, unlike SetConverter on the input side.
    /// </summary>
    public static void PrepareOutputConverters(
      IScriptParameter param,
      RunContext context,
      ProxyDocument proxy,
      bool marshGuids)
    {
      var name = param.VariableName;
      context.Outputs.Set(name);

      if (marshGuids)
      {
        context.Outputs.TrySetConverter(name,
          new GuidMarshOut(proxy, param.Converter));
      }
      else
      {
        context.Outputs.TrySetConverter(name,
          new ExpandConverter(param.Converter));
      }
    }

    /// <summary>
    /// Stores raw Grasshopper data without conversion: an item, a list of objects or a goo
    /// structure, depending on the script parameter's access. Unreadable data leaves the value
    /// unset.
    /// </summary>
    public static void SetInput(
      IGH_DataAccess dataAccess,
      RunContext context,
      IScriptParameter param,
      int index,
      string name)
    {
      switch (param.Access)
      {
        default: break;

        case ScriptParamAccess.Item:
          object item = null;
          if (dataAccess.GetData(index, ref item))
            context.Inputs.Set(name, item, true, true);
          break;

        case ScriptParamAccess.List:
          var prmLst = new List<object>();
          if (dataAccess.GetDataList(index, prmLst))
            context.Inputs.Set(name, prmLst, true, true);
          break;

        case ScriptParamAccess.Tree:
          if (dataAccess.GetDataTree(index, out GH_Structure<IGH_Goo> tree))
            context.Inputs.Set(name, tree, true, true);
          break;
      }
    }

    public static void SetOutput(
      RunContext context,
      IGH_DataAccess dataAccess,
      int index,
      string name)
    {
      // Nothing is written when the output is absent or null.
      if (context.Outputs.TryGet(name, out object output))
      {
        if (output == null)
          return;

        // The Goo branch still falls through to the switch below, so the value may be set a
        // second time at the same index.
        if (output is IGH_Goo goo)
          dataAccess.SetData(index, (object)goo);
        else if (output is System.Numerics.Complex cplx)
        {
          // Complex numbers become Grasshopper Complex values and return immediately, skipping the
          // shape switch.
          dataAccess.SetData(index, (object)new global::Grasshopper.Kernel.Types.Complex(cplx.Real, cplx.Imaginary));
          return;
        }

        // Other values are placed by shape: Grasshopper structures and data trees as trees,
        // dictionaries as a list of their keys only, enumerables as lists, and everything else as
        // one item.
        switch (ConverterUtils.GetExpandKind(output))
        {
          case ExpandKind.GH_Struct:
            dataAccess.SetDataTree(index, (IGH_Structure)output);
            break;

          case ExpandKind.GH_DataTree:
            dataAccess.SetDataTree(index, (IGH_DataTree)output);
            break;

          case ExpandKind.Dictionary:
            dataAccess.SetDataList(index, ((IDictionary)output).Keys);
            break;

          case ExpandKind.Enumerable:
            dataAccess.SetDataList(index, (IEnumerable)output);
            break;

          case ExpandKind.Item:
          default:
            dataAccess.SetData(index, output);
            break;
        }
      }
    }

    public static void ResetInputs(RunContext context)
    {
      context.Inputs.ResetValues();
    }

    /// <summary>
    /// Inputs are converted and marshalled for the language before the component and data access
    /// are added under their reserved names, so those two are stored unconverted. The instance then
    /// runs, and only afterwards are outputs converted.
    /// </summary>
    public static void RunScript(RunContext context, Code code, object instance,
      GH_Component component, IGH_DataAccess dataAccess)
    {
      context.Inputs.ConvertAndMarsh(code.Language);
      context.Inputs.Set("__gh_component__", component, true, true);
      context.Inputs.Set("__gh_dataAccess__", dataAccess, true, true);

      ((dynamic)instance).InvokeRunScript(context, code);
      context.Outputs.ConvertAndMarsh(code.Language);
    }

    /// <summary>
    /// Disposing clears the instance cache, which disposes the instance, and empties the library
    /// and reference lists before the base dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        SetCache(null);

        Libraries.Clear();
        References.Clear();
      }

      base.Dispose(disposing);
    }
    #endregion
  }
}
