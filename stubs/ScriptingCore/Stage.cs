// Stands in for the scripting runtime's stage helpers: short ids for folders it creates, and the progress it reports.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Rhino.Runtime.Code
{
  public sealed class Stage
  {
    /// <summary>Eight hex digits of a hash of the seed.</summary>
    public string CreateUniqueId(string seed)
    {
      using (var sha = SHA1.Create())
        return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Take(4).Select(b => b.ToString("x2")));
    }
  }

  public sealed class ProgressReport
  {
    public float Value { get; }
    public string Message { get; }
    /// <summary>The last report of the work (its progress has reached one).</summary>
    public bool IsComplete => Value >= 1f;

    public ProgressReport(float progress, string message)
    {
      Value = progress;
      Message = message;
    }
  }
}
