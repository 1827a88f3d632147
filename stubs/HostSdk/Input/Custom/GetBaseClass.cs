// Stands in for the host SDK's Rhino.Input.Custom.GetBaseClass: the prompt, options and result every command-line get shares.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;

namespace Rhino.Input.Custom
{
  public abstract class GetBaseClass : IDisposable
  {
    readonly List<KeyValuePair<string, ICommandLineOptionValue>> m_options = new List<KeyValuePair<string, ICommandLineOptionValue>>();
    string m_prompt = string.Empty;
    string m_prompt_default;
    bool m_accept_nothing;
    CommandLineOption m_option;
    internal Result m_result = Result.Cancel;

    public void SetCommandPrompt(string prompt)
    {
      m_prompt = prompt;
    }

    public void SetCommandPromptDefault(string defaultValue)
    {
      m_prompt_default = defaultValue;
    }

    public void AcceptNothing(bool enable)
    {
      m_accept_nothing = enable;
    }

    /// <summary>Success when the last get ended with an answer (Enter included, when accepted), else Cancel.</summary>
    public Result CommandResult()
    {
      return m_result;
    }

    int AddOption(string englishName, ICommandLineOptionValue value)
    {
      m_options.Add(new KeyValuePair<string, ICommandLineOptionValue>(englishName, value));
      return m_options.Count;
    }

    public int AddOption(string englishOption) { return AddOption(englishOption, new PlainOption(false)); }
    public int AddOption(string englishName, string englishValue, bool hiddenOption) { return AddOption(englishName, new PlainOption(hiddenOption)); }

    /// <summary>The option the last get was answered with.</summary>
    public CommandLineOption Option() { return m_option; }

    /// <summary>Whether other commands may run while the get waits; the command line runs none anyway.</summary>
    public void EnableTransparentCommands(bool enable) { }

    public int AddOptionDouble(string englishName, ref OptionDouble numberValue) { return AddOption(englishName, numberValue); }
    public int AddOptionInteger(string englishName, ref OptionInteger intValue) { return AddOption(englishName, intValue); }
    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) { return AddOption(englishName, toggleValue); }

    /// <summary>The prompt as the command line shows it: text, default and options with their values.</summary>
    internal string PromptText(string extra = null)
    {
      string text = m_prompt + extra;
      if (!string.IsNullOrEmpty(m_prompt_default))
        text += " <" + m_prompt_default + ">";
      if (m_options.Count > 0)
        text += " ( " + string.Join("  ", m_options.Where(o => !(o.Value is PlainOption { Hidden: true })).Select(o => o.Value is PlainOption ? o.Key : o.Key + "=" + o.Value.Text)) + " )";
      return text;
    }

    internal bool AcceptsNothing { get { return m_accept_nothing; } }

    /// <summary>
    /// Reads a line naming an option: "Name=Value", or "Name" (a toggle flips, other options read the
    /// value from the next line). Names match whole or by a unique start, ignoring case. False when
    /// the line names no option.
    /// </summary>
    internal bool TryOption(string line)
    {
      int equals = line.IndexOf('=');
      string name = (equals < 0 ? line : line.Substring(0, equals)).Trim();
      var matches = m_options.Where(o => string.Equals(o.Key, name, StringComparison.OrdinalIgnoreCase)).ToList();
      if (matches.Count == 0)
        matches = m_options.Where(o => o.Key.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToList();
      if (name.Length == 0 || matches.Count != 1)
        return false;
      ICommandLineOptionValue option = matches[0].Value;
      m_option = new CommandLineOption(m_options.IndexOf(matches[0]) + 1, matches[0].Key);
      string value = equals < 0 ? null : line.Substring(equals + 1).Trim();
      if (value == null && option.Flip())
        return true;
      if (value == null)
        value = CommandLineInput.ReadLine(matches[0].Key + " <" + option.Text + ">");
      if (!string.IsNullOrEmpty(value) && !option.TrySet(value, out string error))
        RhinoApp.WriteLine(error);
      return true;
    }

    public void Dispose()
    {
    }
  }
}
