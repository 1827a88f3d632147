// Stands in for the scripting runtime's script server: a local named pipe on which a client sends requests (one JSON line each) and reads one JSON line back for each.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using System.Threading;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Logging;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Remote.Requests;

namespace Rhino.Runtime.Code.Remote.Server
{
  public abstract class PipeServer
  {
    readonly ILogger m_logger;
    Thread m_thread;
    volatile bool m_stopping;

    /// <summary>The pipe's name: one per host process.</summary>
    public string PipeName { get; } = $"rhinocode_remotepipe_{System.Diagnostics.Process.GetCurrentProcess().Id}";

    public IPlatform Platform { get; }

    protected PipeServer(IPlatform platform, ILogger logger)
    {
      Platform = platform;
      m_logger = logger;
    }

    /// <summary>Listens on the pipe on a thread of its own, one client at a time.</summary>
    public void Start()
    {
      m_stopping = false;
      m_thread = new Thread(Listen) { IsBackground = true, Name = PipeName };
      m_thread.Start();
      m_logger.Info($"Script server listening on {PipeName}");
    }

    /// <summary>Stops listening (a client connecting now is not served).</summary>
    public void Stop()
    {
      m_stopping = true;
      // wakes the listener that waits for a client
      try
      {
        using (var wake = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
          wake.Connect(1000);
      }
      catch (Exception) { }
      m_thread?.Join(2000);
    }

    void Listen()
    {
      while (!m_stopping)
      {
        using (var pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1))
        {
          pipe.WaitForConnection();
          if (m_stopping)
            return;
          try
          {
            Serve(pipe);
          }
          catch (IOException e)
          {
            m_logger.Warn($"Script server client left | {e.Message}");
          }
        }
      }
    }

    void Serve(Stream pipe)
    {
      var reader = new StreamReader(pipe, new UTF8Encoding(false));
      var writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
      string line;
      while ((line = reader.ReadLine()) != null)
        writer.WriteLine(Reply(line));
    }

    /// <summary>Runs the request of the line: {"ok": true, "output": ...} when it ran, {"ok": false, "error": ...} when it did not.</summary>
    string Reply(string line)
    {
      try
      {
        switch (RequestReader.Read(line))
        {
          case ScriptExecRequest script:
            ExecScriptRequest(script);
            return JsonSerializer.Serialize(new { ok = true, output = script.Output });
          case JobRequest job:
            ExecJob(job);
            return JsonSerializer.Serialize(new { ok = true, output = string.Empty });
          default:
            return JsonSerializer.Serialize(new { ok = false, error = "unknown request" });
        }
      }
      catch (Exception e)
      {
        m_logger.Error($"Script server request failed | {e}");
        return JsonSerializer.Serialize(new { ok = false, error = e.Message });
      }
    }

    /// <summary>Runs the script in a context of CreateContext; what it writes becomes the request's output.</summary>
    protected virtual void ExecScriptRequest(ScriptExecRequest script)
    {
      var source = new SourceCode(script.Title, script.Text);
      var context = CreateContext();
      using (var output = new MemoryStream())
      {
        context.OutputStream = output;
        context.ErrorStream = output;
        try
        {
          RhinoCode.RunScript(source, context);
        }
        finally
        {
          script.Output = Encoding.UTF8.GetString(output.ToArray());
        }
      }
    }

    /// <summary>The runtime knows no endpoint of its own: the host's server handles them.</summary>
    protected virtual void ExecJob(JobRequest job) => throw new NotSupportedException($"Unknown job endpoint \"{job.Endpoint}\"");

    protected virtual RunContext CreateContext() => new RunContext();
  }
}
