using System;
using System.IO;
using System.Linq;
using Grasshopper.GUI.Script;

namespace ScriptComponents
{
    public partial class GH_EdScriptEditor
    {
        /// <summary>
        /// Lists the cached scripts, newest first, in a menu under the link; picking one restores it.
        /// </summary>
        void RestoreCacheLabel_LinkClicked(object sender, EventArgs e)
        {
            var menu = new Eto.Forms.ContextMenu();
            if (Directory.Exists(GH_ScriptEditor.CacheFolder))
            {
                foreach (var path in Directory.GetFiles(GH_ScriptEditor.CacheFolder).OrderByDescending(p => p))
                {
                    var item = new Eto.Forms.ButtonMenuItem { Text = Path.GetFileNameWithoutExtension(path) };
                    item.Click += (s, a) => CacheMenuItemClicked(s, path);
                    menu.Items.Add(item);
                }
            }
            menu.Show(RestoreCacheLabel);
        }
    }
}
