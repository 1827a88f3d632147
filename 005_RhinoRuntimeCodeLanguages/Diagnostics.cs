// The namespace IronPython2/IronPython.cs imports; the language uses none of its members.
namespace Rhino.Runtime.Code.Languages.IronPython2.Diagnostics { }
