// The using lines the part's files leave to the project.
global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Threading.Tasks;
global using Rhino.Runtime.Code;
global using Rhino.Runtime.Code.Languages;
global using Rhino.Runtime.Code.Storage;
global using Rhino.Runtime.Code.Environments;
global using Rhino.Runtime.Code.Editing;
global using Rhino.Runtime.Code.Text;
global using Rhino.Runtime.Code.Diagnostics;
global using Eto.Forms;
global using Eto.Drawing;
// Eto.Forms has a Theme type too; the part's files mean the editor's theme.
global using Theme = RhinoCodeEditor.Themes.Theme;
