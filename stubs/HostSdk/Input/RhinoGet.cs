// Stands in for the host SDK's Rhino.Input.RhinoGet: whether a command-line get is waiting for its answer, and numbers read from the command line.
using System;
using System.Globalization;
using Rhino.Commands;

namespace Rhino.Input
{
  public static class RhinoGet
  {
    public static bool InGet(RhinoDoc doc)
    {
      return CommandLineInput.IsReading;
    }

    /// <summary>Reads a number within the limits: Success with it, Nothing on Enter when accepted (the number, shown as the default, is kept), Cancel when input ends.</summary>
    public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber, double lowerLimit, double upperLimit)
    {
      double number = 0;
      Result rc = Read(prompt, acceptNothing, outputNumber.ToString(CultureInfo.InvariantCulture),
        line => double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number >= lowerLimit && number <= upperLimit);
      if (rc == Result.Success)
        outputNumber = number;
      return rc;
    }

    /// <summary>Reads a whole number within the limits, as GetNumber reads a number.</summary>
    public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber, int lowerLimit, int upperLimit)
    {
      int number = 0;
      Result rc = Read(prompt, acceptNothing, outputNumber.ToString(CultureInfo.InvariantCulture),
        line => int.TryParse(line, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && number >= lowerLimit && number <= upperLimit);
      if (rc == Result.Success)
        outputNumber = number;
      return rc;
    }

    // Asks until a line parses, Enter is accepted or input ends.
    static Result Read(string prompt, bool acceptNothing, string defaultText, Func<string, bool> parse)
    {
      while (true)
      {
        string line = CommandLineInput.ReadLine(acceptNothing ? prompt + " <" + defaultText + ">" : prompt);
        if (line == null)
          return Result.Cancel;
        if (line.Length == 0 && acceptNothing)
          return Result.Nothing;
        if (parse(line))
          return Result.Success;
        RhinoApp.WriteLine("Invalid number: " + line);
      }
    }
  }
}
