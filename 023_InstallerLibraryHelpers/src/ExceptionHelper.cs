/*
 * Builds one error text from an exception and reports it in one of three ways: a Rhino dialog that
 * then turns redraw back on for a document, a Windows Forms message box, or a line on the Rhino
 * command line. All three build the text the same way, using the calling member and file that the
 * compiler fills in through the caller-info attributes. Any exception raised while building or
 * showing the report is caught, and its own message is shown instead.
 */
using System;
using Rhino;
using Rhino.UI;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using MessageBoxWin = System.Windows.Forms.MessageBox;

namespace InstallerLibrary.Helpers;

public class ExceptionHelper
{
    public const string ErrorMessage = "Something went wrong. Error:\n";

    public static void ThrowException(
    RhinoDoc doc,
    Exception exception,
    [CallerMemberName] string methodName = null,
    [CallerFilePath] string sourceFile = null,
    [CallerLineNumber] int lineNumber = 0)
    {
        try
        {
            // A null exception becomes an ArgumentNullException inside the try, so the catch below
            // reports it instead of it reaching the caller.
            if (exception is null)
                throw new ArgumentNullException(nameof(exception));

            var sb = new StringBuilder();
            _ = sb.Append(ErrorMessage);
            // For a MethodException, the innermost message from OriginalMessage comes first, and
            // its full Message, which already carries its own file and method trail, is added at
            // the end. Any other exception contributes only its Message.
            _ = exception is MethodException canBeFormatted ? sb.Append(canBeFormatted.OriginalMessage) : sb.Append(exception.Message);
            _ = sb.Append("\nAt ");
            // Example: a MethodException raised in LogHelper.WriteLine around "Access denied" and
            // reported from Run in Setup.cs gives "Something went wrong. Error:\nAccess denied\nAt
            // - Setup.Run\n - LogHelper.WriteLine\nAccess denied". The two appends leave two
            // spaces after At.
            _ = sb.Append(" - " + Path.GetFileNameWithoutExtension(sourceFile));
            _ = sb.Append('.');
            _ = sb.Append(methodName);
            if (exception is MethodException methodException)
            {
                _ = sb.Append('\n');
                _ = sb.Append(methodException.Message);
            }

            _ = Dialogs.ShowMessage(sb.ToString(), "Error", ShowMessageButton.OK, ShowMessageIcon.Error);
            // Redraw is switched back on and forced after the dialog closes, so views that were
            // frozen before the failure draw again.
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
        }
        catch (System.Exception exx)
        {
            _ = Dialogs.ShowMessage(exx.Message, "Error", ShowMessageButton.OK, ShowMessageIcon.Error);
        }
    }

    public static void ThrowException(
    Exception exception,
    [CallerMemberName] string methodName = null,
    [CallerFilePath] string sourceFile = null,
    [CallerLineNumber] int lineNumber = 0)
    {
        try
        {
            if (exception is null)
                throw new ArgumentNullException(nameof(exception));

            var sb = new StringBuilder();
            _ = sb.Append(ErrorMessage);
            _ = exception is MethodException canBeFormatted ? sb.Append(canBeFormatted.OriginalMessage) : sb.Append(exception.Message);
            _ = sb.Append("\nAt ");
            _ = sb.Append(" - " + Path.GetFileNameWithoutExtension(sourceFile));
            _ = sb.Append('.');
            _ = sb.Append(methodName);
            if (exception is MethodException methodException)
            {
                _ = sb.Append('\n');
                _ = sb.Append(methodException.Message);
            }

            _ = MessageBoxWin.Show(sb.ToString(), "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
        catch (System.Exception exx)
        {
            _ = MessageBoxWin.Show(exx.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            // A failure here is also written to the Rhino command line.
            RhinoApp.WriteLine(exx.Message);
        }
    }


    public static void LogException(
    Exception exception,
    [CallerMemberName] string methodName = null,
    [CallerFilePath] string sourceFile = null,
    [CallerLineNumber] int lineNumber = 0)
    {
        try
        {
            if (exception is null)
                throw new ArgumentNullException(nameof(exception));

            var sb = new StringBuilder();
            _ = sb.Append(ErrorMessage);
            _ = exception is MethodException canBeFormatted ? sb.Append(canBeFormatted.OriginalMessage) : sb.Append(exception.Message);
            _ = sb.Append("\nAt ");
            _ = sb.Append(" - " + Path.GetFileNameWithoutExtension(sourceFile));
            _ = sb.Append('.');
            _ = sb.Append(methodName);
            if (exception is MethodException methodException)
            {
                _ = sb.Append('\n');
                _ = sb.Append(methodException.Message);
            }

            RhinoApp.WriteLine(sb.ToString());
        }
        catch (System.Exception exx)
        {
            RhinoApp.WriteLine(exx.Message);
        }
    }
}
