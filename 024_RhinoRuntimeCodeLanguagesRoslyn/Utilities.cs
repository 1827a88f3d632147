// The namespace Core/CSharpSyntaxTraceSprinkler.cs imports; the sprinkler uses none of its members.
namespace Rhino.Runtime.Code.Languages.Roslyn.Utilities { }
