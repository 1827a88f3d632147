/*
 * Upgrades the obsolete VB script component to Component_VBNET_Script, whose ComponentGuid equals
 * UpgradeTo, by carrying over the duplicated script source and swapping the components in the
 * document.
 */
using System;
using Microsoft.CodeAnalysis;
using Grasshopper.Kernel;


namespace ScriptComponents
{
  public class Upgrader_VB : IGH_UpgradeObject
  {
    public DateTime Version
    {
      get { return new DateTime(2011, 11, 30, 21, 00, 00); }
    }
    public Guid UpgradeFrom
    {
      get { return new Guid("{1E9E08FC-C31E-49eb-A36C-90DE5E62E5F5}"); }
    }
    public Guid UpgradeTo
    {
      get { return new Guid("{079BD9BD-54A0-41d4-98AF-DB999015F63D}"); }
    }
    public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
    {
      // A target that is not the obsolete VB component yields null, and so does a failed swap
      // below.
      var oldScripting = target as Component_VBNET_Script_OBSOLETE;
      if (oldScripting == null) { return null; }

      var newScripting = new Component_VBNET_Script();

      newScripting.ScriptSource = oldScripting.m_script.Duplicate();

      if (GH_UpgradeUtil.SwapComponents(oldScripting, newScripting))
      {
        return newScripting;
      }

      // Fail.
      return null;
    }
  }
}
