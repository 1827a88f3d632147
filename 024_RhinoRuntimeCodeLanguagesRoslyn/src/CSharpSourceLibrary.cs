/*
 * Supplies the compile references and sources for a C# library, adding Roslyn-specific processing
 * on top of the base library. When the build kind is above None, the tracer transformer's assembly
 * is added as a reference, and each source is also rewritten by that transformer using the stored
 * language version.
 */
using Microsoft.CodeAnalysis.CSharp;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
	internal sealed class CSharpSourceLibrary : global::Rhino.Runtime.Code.Languages.CSharpSourceLibrary
	{
		/// <summary>
		/// The language version passed to the tracer transformer; each constructor sets it once.
		/// </summary>
		public Microsoft.CodeAnalysis.CSharp.LanguageVersion LanguageVersion { get; }

		public CSharpSourceLibrary(LanguageSpec csharpSpec, string name, LanguageVersion languageVersion) : base(csharpSpec, name)
		{
			LanguageVersion = languageVersion;
		}
		public CSharpSourceLibrary(LanguageSpec csharpSpec, ILanguageLibrary library, LanguageVersion languageVersion) : base(csharpSpec, library)
		{
			LanguageVersion = languageVersion;
		}
		public CSharpSourceLibrary(CSharpLibrary csharpLibrary) : base(csharpLibrary.LanguageSpec, csharpLibrary)
		{
			LanguageVersion = (csharpLibrary).LanguageVersion;
		}

		public override IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options)
		{
			foreach (CompileReference reference in base.GetReferences(options))
				yield return reference;
			// The tracer assembly is referenced under the same condition that GetSources uses to
			// run the tracer transform, so the two checks must stay in step.
			if (options.BuildKind > BuildKind.None)
				yield return CompileReference.FromAssembly(typeof(CSharpCodeTracerTransformer).Assembly);
		}
		public override IEnumerable<CompileSource> GetSources(LibraryBuildOptions options)
		{
			foreach (LibrarySourceEntry entry in GetCodes())
			{
				// Every entry gets directive transformation whatever the build kind, and its Uri
				// is kept so that each compiled source stays tied to its entry.
				var text = CSharpCodeScriptTransformer.TransformCompilerDirectives(entry.Text);
				// The traced text is built from the directive-transformed text whenever a build
				// kind above None is set.
				if (options.BuildKind > BuildKind.None)
					text = CSharpCodeTracerTransformer.Transform(options, entry, LanguageVersion, text).ToString();

				yield return new CompileSource(text, entry.Uri);
			}
		}
	}
}
