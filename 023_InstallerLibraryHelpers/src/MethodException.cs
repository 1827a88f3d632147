/*
 * Exception whose Message is prefixed with " - File.Method\n" taken from the caller. When one
 * MethodException wraps another, Message grows into a trail of callers while OriginalMessage keeps
 * the innermost message.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace InstallerLibrary.Helpers;

public class MethodException : Exception
{
    public string OriginalMessage { get; set; }

    public MethodException()
    {
    }

    public MethodException(string message, Exception inner) : base(message, inner)
    {

    }

    public MethodException(string message,
    [CallerMemberName] string methodName = null,
    [CallerFilePath] string sourceFile = null)
    : base(GetErrorMessage(message, methodName, sourceFile))
    {
    }

    public MethodException(Exception inner,
    [CallerMemberName] string methodName = null,
    [CallerFilePath] string sourceFile = null)
    : base(GetErrorMessage(inner, methodName, sourceFile))
    {
        // Copying OriginalMessage from an inner MethodException keeps the first failure's text
        // through any number of wraps.
        if (inner is MethodException mex)
            this.OriginalMessage = mex.OriginalMessage;
        else
            this.OriginalMessage = inner.Message;
    }
    public static string GetErrorMessage(string message, string methodName, string sourceFile) => " - " + Path.GetFileNameWithoutExtension(sourceFile) + "." + methodName + "\n" + message;

    public static string GetErrorMessage(Exception ex, string methodName, string sourceFile) => GetErrorMessage(ex.Message, methodName, sourceFile);
}
