// Stands in for namespaces of the host SDK that the parts' files import but whose types no caller uses yet.
namespace Rhino.Collections { }
namespace Rhino.UI.Gumball { }
