/*
 * Registers a Grasshopper upgrade from components with the older ID to Component_CSNET_Script,
 * copying over the script source and swapping the new component into the document.
 */
using System;
using Grasshopper.Kernel;

namespace ScriptComponents
{
    public class Upgrader_CS : IGH_UpgradeObject
    {
        public DateTime Version => new DateTime(2011, 11, 30, 21, 0, 0);

        public Guid UpgradeFrom => new Guid("{F5E3456B-DCFC-4faa-AC4E-7804CB75EE6D}");

        public Guid UpgradeTo => new Guid("{A9A8EBD2-FFF5-4c44-A8F5-739736D129BA}");

        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            // Any other object type is refused with null.
            if (!(target is Component_CSNET_Script_OBSOLETE cs))
            {
                return null;
            }

            var csUpgraded = new Component_CSNET_Script();

            // The new component gets a duplicate of the old script, and null is returned if
            // SwapComponents fails.
            csUpgraded.ScriptSource = cs.m_script.Duplicate();

            if (GH_UpgradeUtil.SwapComponents(cs, csUpgraded))
            {
                return csUpgraded;
            }

            return null;
        }
    }
}
