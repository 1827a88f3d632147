/*
 * Abstract base for a project server that creates Rhino3DProject instances and offers two storage
 * filters, one for ScriptEditor .rhproj files and one for RhinoScriptSyntax .rhc files. Reading
 * Platform throws a ProjectException unless a subclass overrides it.
 */
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System.Collections.Generic;

namespace RhinoCodePlatform.Projects
{
    public abstract class BaseRhino3DProjectServer : ProjectServer
    {
        public override IPlatform Platform => throw new ProjectException ("Platform is not loaded");

        public override IProject CreateProject() => new Rhino3DProject();

        public override ProjectServerIdentity Id { get; } = new ProjectServerIdentity("Rhino3D Project", "teltera.rhino3d.project");
        /// <summary>
        /// Static auto-properties are initialized before any instance exists, so both filters are
        /// already set when this array is built; .rhproj comes first.
        /// </summary>
        public override IEnumerable<IStorageFilter> StorageFilters { get; } = new IStorageFilter[] { RHProjStorageFilter, RHCStorageFilter };

        protected BaseRhino3DProjectServer() { }

        public static StorageExtensionFilter RHCStorageFilter { get; } = new StorageExtensionFilter("RhinoScriptSyntax Project (*.rhc)", true, "rhc");
        public static StorageExtensionFilter RHProjStorageFilter { get; } = new StorageExtensionFilter("ScriptEditor Project (*.rhproj)", "rhproj");
        public const string COMMAND_RESULT_PARAM = "commandResult";
    }
}
