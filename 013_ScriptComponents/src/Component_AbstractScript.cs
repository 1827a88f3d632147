using Grasshopper.Kernel;

namespace ScriptComponents
{
    /// <summary>
    /// Base of a script component that keeps its script in a ScriptSource, carries its own tooltip
    /// text and description and opens its editor on a double click (GenericScriptAttributes).
    /// </summary>
    public abstract class Component_AbstractScript : GH_Component
    {
        protected Component_AbstractScript(string name, string nickname, string description)
            : base(name, nickname, description, "Maths", "Script")
        {
        }

        public ScriptSource ScriptSource { get; set; } = new ScriptSource();

        public string TooltipText { get; set; } = string.Empty;

        public string TooltipDesc { get; set; } = string.Empty;

        public override void CreateAttributes()
        {
            m_attributes = new GenericScriptAttributes(this);
        }

        public abstract void ShowScriptEditor();
    }
}
