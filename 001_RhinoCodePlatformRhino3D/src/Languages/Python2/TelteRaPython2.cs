/*
 * Hosts an IronPython 2 language for Rhino and lets Python treat some Rhino value types as sized,
 * indexable sequences. The constructor prepares the Python host. InitRuntime then applies configs
 * and culture, adds two embedded packages and patches files in the first. When the runtime is
 * ready, OnRuntimeReady sets search paths and runs an embedded prep script. The two static classes
 * supply __len__ for points, vectors, planes, colors, intervals and lines, and __getitem__ for
 * planes, colors and lines.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using Microsoft.Scripting.Runtime;
using Rhino.Geometry;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.IronPython2;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.Languages.Python2
{
    internal sealed class TelteRaPython2 : IronPython<TelteRaPython2Code>
    {
        public TelteRaPython2(LanguageIdentity identity) : base(identity.Name, identity.Taxon.Id)
        {
            RuntimeSupport.PreparePythonHost();
        }

        public override TelteRaPython2Code CreateCode() => new TelteRaPython2Code(this);

        protected override string CreateRuntimeId(int major, int minor, int patch)
        {
            // Builds the id from the Python major and minor numbers and Rhino's major version, and
            // ignores patch. For example, Python 2.7 under a Rhino major version of 8 gives
            // py27-rh8.
            var rhm = RhinoApp.Version.Major;
            return $"py{major}{minor}-rh{rhm}";
        }

        protected override void InitRuntime(PythonLanuageConfigs configs)
        {
            var assembly = typeof(TelteRaPython2).Assembly;
            
            RuntimeSupport.ApplyPythonConfigs(Id, configs);
            RuntimeSupport.ApplyCulture(this);

            var rp = new RuntimePackage("site-rhinopython", assembly, "site-rhinopython.zip", TargetArchitecture.Auto);
            // The returned path is used as the package directory, and it is patched before the
            // second package is added.
            string pyDir = Runtime.AddPackage(rp);
            ApplyRhinoPythonFixes(pyDir);

            rp = new RuntimePackage("site-rhinoghpython", assembly, "site-rhinoghpython.zip");
            Runtime.AddPackage(rp);
        }

        protected override void OnRuntimeReady()
        {
            base.OnRuntimeReady();

            RuntimeSupport.ApplySearchPaths(this);

            // The prep script runs once per language instance, with auto-break and
            // auto-error-break off and the python.keepScope option set to true.
            _prepCode = CreateCode(ResourceSupport.GetEmbeddedSource("mcneelpy2_prep.py"));
            _prepCode.ResetEscapeOnBegin = false; // Don't reset esc flag, since doing it here is useless

            var ctx = new RunContext(autoBreak: false, autoErrorBreak: false);
            ctx.Options["python.keepScope"] = true;

            _prepCode.Run(ctx);
        }


        private TelteRaPython2Code _prepCode;


        private static readonly string[] s_overrides = new string[]
        {
            "rhinocompat.py",
            "scriptcontext.py"
        };

        /// <summary>
        /// Overwrites each listed file in the package directory with the embedded source of the
        /// same name. Files missing from the directory are skipped rather than created. A failed
        /// write is logged, and the loop moves on to the next name.
        /// </summary>
        private static void ApplyRhinoPythonFixes(string path)
        {
            foreach (string o in s_overrides)
            {
                string file = Path.Combine(path, o);
                if (File.Exists(file))
                {
                    try
                    {
                        File.WriteAllText(file, ResourceSupport.GetEmbeddedSource(o));
                    }
                    catch (Exception x)
                    {
                        RhinoCode.Logger.Error($"Error patching {o} | {x}");
                    }
                }
            }
        }
    }


    public static class TelteRaPython2IterExtension
    {
        [SpecialName]
        [ImplicitConversionMethod]
        public static object __getitem__(Plane pl, int index)
        {
            if (index == 0) return pl.Origin;
            if (1 == index) return pl.XAxis;
            if (2 == index) return pl.YAxis;
            if (3 == index) return pl.ZAxis;

            throw new IndexOutOfRangeException("Index cannot be negative or larger than 3.");
        }

        [SpecialName]
        [ImplicitConversionMethod]
        public static object __getitem__(System.Drawing.Color col, int index)
        {
            if (index is 0) return col.R;
            if (index is 1) return col.G;
            if (index is 2) return col.B;
            if (index is 3) return col.A;

            throw new IndexOutOfRangeException("Index cannot be negative or larger than 3.");
        }

        [SpecialName]
        [ImplicitConversionMethod]
        public static object __getitem__(Line line, int index)
        {
            if (index is 0) return line.From;
            if (index is 1) return line.To;

            throw new IndexOutOfRangeException("Index cannot be negative or larger than 1.");
        }
    }

    /// <summary>
    /// Lengths are fixed per type: the coordinate count for points and vectors, 4 for Plane and
    /// Color, and 2 for Interval and Line. The argument itself is never read.
    /// </summary>
    public static class TelteRaPython2LenExtension
    {
        #region Point Class
        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Point2d pt)
        {
            return 2;
        }

        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Point2f pt)
        {
            return 2;
        }


        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Point3d pt)
        {
            return 3;
        }

        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Point3f pt)
        {
            return 3;
        }

        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Point4d pt)
        {
            return 4;
        }

        #endregion

        #region Vector Class

        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Vector2d pt)
        {
            return 2;
        }

        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Vector2f pt)
        {
            return 2;
        }


        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Vector3d pt)
        {
            return 3;
        }

        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Vector3f pt)
        {
            return 3;
        }


        #endregion
        #region Plane
        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Plane plane)
        {
            return 4;
        }
        #endregion
        #region Color
        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(System.Drawing.Color col)
        {
            return 4;
        }
        #endregion
        #region Interval
        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Interval interval)
        {
            return 2;
        }
        #endregion
        #region Line
        [SpecialName]
        [ImplicitConversionMethod]
        public static int __len__(Line interval)
        {
            return 2;
        }
        #endregion
    }
}
