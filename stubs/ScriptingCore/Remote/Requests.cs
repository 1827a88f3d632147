// Stands in for the scripting runtime's script server requests: a script to run (its title names its language) and a job for an endpoint, each read from one JSON line.
using System.Text.Json;

namespace Rhino.Runtime.Code.Remote.Requests
{
  /// <summary>A script a client sends: its title (a file name, whose extension names the language when the text has no "#!" line) and text. What it wrote is its output.</summary>
  public sealed class ScriptExecRequest
  {
    public string Title { get; }
    public string Text { get; }
    public string Output { get; set; } = string.Empty;

    public ScriptExecRequest(string title, string text)
    {
      Title = title;
      Text = text;
    }
  }

  /// <summary>Work for a named endpoint of the host, with its payload.</summary>
  public sealed class JobRequest
  {
    public string Endpoint { get; }
    public object Payload { get; }

    public JobRequest(string endpoint, object payload)
    {
      Endpoint = endpoint;
      Payload = payload;
    }
  }

  public static class RequestReader
  {
    /// <summary>A request of one line: {"script": {"title", "text"}} or {"job": {"endpoint", "payload"}}; null for any other.</summary>
    public static object Read(string line)
    {
      using (var json = JsonDocument.Parse(line))
      {
        var root = json.RootElement;
        if (root.TryGetProperty("script", out var script))
          return new ScriptExecRequest(GetString(script, "title"), GetString(script, "text"));
        if (root.TryGetProperty("job", out var job))
          return new JobRequest(GetString(job, "endpoint"), GetString(job, "payload"));
        return null;
      }
    }

    static string GetString(JsonElement element, string name) =>
      element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
  }
}
