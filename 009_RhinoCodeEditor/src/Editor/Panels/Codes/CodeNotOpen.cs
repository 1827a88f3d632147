/*
 * Custom exception type with the usual constructors, including the protected serialization
 * constructor that rebuilds an instance from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace RhinoCodeEditor.Editor.Panels.Codes;

[Serializable]
class CodeNotOpen : Exception
{
    public CodeNotOpen() { }

    public CodeNotOpen(string message)
        : base(message)
    {
    }

    public CodeNotOpen(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected CodeNotOpen(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
