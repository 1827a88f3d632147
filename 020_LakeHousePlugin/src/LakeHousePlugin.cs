using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace LakeHousePlugin
{
    ///<summary>
    /// Rhino command to run the AreaTakeOff.py script
    ///</summary>
    public class LakeHouseAreaTakeOffCommand : Rhino.Commands.Command
    {
        public LakeHouseAreaTakeOffCommand()
        {
            // Rhino only creates one instance of command objects per session.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static LakeHouseAreaTakeOffCommand Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "LakeHouseAreaTakeOff";

        ///<summary>
        /// Called by Rhino when the command is run.
        ///</summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Get the path to the AreaTakeOff.py script next to the plug-in assembly
            var pythonScriptPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "AreaTakeOff.py");
            
            // Get the path to the Python interpreter in the Rhino 8 scripts folder of the user's application data
            var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The interpreter path is fixed to the version 8 folder, so another version's scripts
            // folder is never used.
            var rhinoPythonPath = System.IO.Path.Combine(appDataFolder, "TelteRa", "Rhinoceros", "8.0", "scripts", "python.exe");
            
            // Run the Python script
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = rhinoPythonPath,
                Arguments = "\"" + pythonScriptPath + "\"",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            // Any failure to start or read the process, such as a missing python.exe at the
            // computed path, is caught and reported instead of escaping the command.
            try
            {
                var process = System.Diagnostics.Process.Start(psi);
                // Stderr is read asynchronously while stdout is read synchronously, so neither
                // pipe buffer can fill and block the child; reading both synchronously one after
                // the other can deadlock.
                var errorTask = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                string error = errorTask.Result;
                // Both streams have reached end here, but waiting ensures the process has fully
                // exited before its output is reported.
                process.WaitForExit();
                
                // Write output and error to the Rhino command line
                RhinoApp.WriteLine(output);
                // Text on stderr is shown but does not turn the result into a failure; the exit
                // code is not checked either.
                if (!string.IsNullOrEmpty(error))
                {
                    RhinoApp.WriteLine("Error: " + error);
                }
                
                // Success only means the script ran and its output was read, not that the take-off
                // itself succeeded.
                return Result.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Failed to run Python script: " + ex.Message);
                return Result.Failure;
            }
        }
    }

    ///<summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    ///</summary>
    [Guid("cd6199ab-5d23-46d0-a0b8-7a7a1ed4e403")]
    public class LakeHousePlugin : PlugIn
    {
      public LakeHousePlugin()
      {
        // Rhino creates this object once, so the static reference points at the loaded plug-in.
        Instance = this;
      }

      ///<summary>Gets the only instance of the LakeHousePlugin plug-in.</summary>
      public static LakeHousePlugin Instance { get; private set; }
    }
}
