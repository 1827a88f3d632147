// Project-level names the part's files use without declaring: `Code.` for the scripting runtime's root namespace and `Url` for System.Uri.
global using System;
global using Code = Rhino.Runtime.Code;
global using Url = System.Uri;
