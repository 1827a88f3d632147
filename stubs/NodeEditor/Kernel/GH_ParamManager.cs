// Stands in for the node editor's Grasshopper.Kernel.GH_InputParamManager and GH_OutputParamManager: how a component registers its parameters.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Kernel
{
  public abstract class GH_ParamManager
  {
    protected readonly GH_Component m_owner;

    protected GH_ParamManager(GH_Component owner)
    {
      m_owner = owner;
    }

    public abstract int AddParameter(IGH_Param param);

    /// <summary>How many parameters this side of the component has.</summary>
    public abstract int ParamCount { get; }

    public int RegisterParam(IGH_Param param) => AddParameter(param);

    public int AddParameter(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
    {
      param.Name = name;
      param.NickName = nickname;
      param.Description = description;
      param.Access = access;
      return AddParameter(param);
    }

    public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
      AddParameter(new Param_String(), name, nickname, description, access);

    public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) =>
      AddParameter(new Param_Boolean(), name, nickname, description, access);
  }

  public class GH_InputParamManager : GH_ParamManager
  {
    public GH_InputParamManager(GH_Component owner) : base(owner) { }

    public override int AddParameter(IGH_Param param)
    {
      m_owner.Params.RegisterInputParam(param);
      return m_owner.Params.Input.Count - 1;
    }

    public override int ParamCount => m_owner.Params.Input.Count;
  }

  public class GH_OutputParamManager : GH_ParamManager
  {
    public GH_OutputParamManager(GH_Component owner) : base(owner) { }

    public override int AddParameter(IGH_Param param)
    {
      m_owner.Params.RegisterOutputParam(param);
      return m_owner.Params.Output.Count - 1;
    }

    public override int ParamCount => m_owner.Params.Output.Count;
  }
}
