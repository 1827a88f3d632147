# Stands in for the CAD host's Python script library (rhinoscriptsyntax): the functions the project's scripts call, on the host SDK.
import Rhino
import System
import scriptcontext


def _point(point):
    """A Point3d from a sequence of two or three numbers."""
    coords = [float(c) for c in point]
    if len(coords) == 2:
        coords.append(0.0)
    return Rhino.Geometry.Point3d(coords[0], coords[1], coords[2])


def _line(id):
    """The line of the line object with the id in the document."""
    return scriptcontext.doc.Objects.FindId(System.Guid(str(id))).Geometry.Line


def MessageBox(message):
    """Shows the message; returns 1, the OK button."""
    Rhino.UI.Dialogs.ShowMessage(str(message), "", Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Information)
    return 1


def AddCircle(center, radius):
    """Adds a circle around the center on a plane parallel to the world xy plane; returns its id."""
    c = _point(center)
    plane = Rhino.Geometry.Plane(c, Rhino.Geometry.Point3d(c.X + 1, c.Y, c.Z), Rhino.Geometry.Point3d(c.X, c.Y + 1, c.Z))
    return scriptcontext.doc.Objects.AddCircle(Rhino.Geometry.Circle(plane, float(radius)))


def AddLine(start, end):
    """Adds a line between the points; returns its id."""
    return scriptcontext.doc.Objects.AddLine(_point(start), _point(end))


def LineLineIntersection(lineA, lineB):
    """The closest points of the two line objects' (endless) lines, as a tuple (on lineA, on lineB); None when they are parallel."""
    a, b = _line(lineA), _line(lineB)
    d1 = [a.To.X - a.From.X, a.To.Y - a.From.Y, a.To.Z - a.From.Z]
    d2 = [b.To.X - b.From.X, b.To.Y - b.From.Y, b.To.Z - b.From.Z]
    r = [a.From.X - b.From.X, a.From.Y - b.From.Y, a.From.Z - b.From.Z]
    dot = lambda u, v: u[0] * v[0] + u[1] * v[1] + u[2] * v[2]
    aa, ab, bb, ar, br = dot(d1, d1), dot(d1, d2), dot(d2, d2), dot(d1, r), dot(d2, r)
    det = aa * bb - ab * ab
    if abs(det) <= 1e-12 * aa * bb:
        return None
    s = (ab * br - bb * ar) / det
    t = (aa * br - ab * ar) / det
    pa = Rhino.Geometry.Point3d(a.From.X + s * d1[0], a.From.Y + s * d1[1], a.From.Z + s * d1[2])
    pb = Rhino.Geometry.Point3d(b.From.X + t * d2[0], b.From.Y + t * d2[1], b.From.Z + t * d2[2])
    return pa, pb


def GetReal(message="Number", number=None):
    """Prompts on the command line for a number (Enter takes the default, when there is one); None when cancelled."""
    rc, value = Rhino.Input.RhinoGet.GetNumber(message or "Number", number is not None, float(number or 0), float("-inf"), float("inf"))
    if rc == Rhino.Commands.Result.Success or rc == Rhino.Commands.Result.Nothing:
        return value
    return None


def GetInteger(message=None, number=None, minimum=None):
    """Prompts on the command line for a whole number (Enter takes the default, when there is one); None when cancelled."""
    lower = System.Int32.MinValue if minimum is None else int(minimum)
    rc, value = Rhino.Input.RhinoGet.GetInteger(message or "Number", number is not None, int(number or 0), lower, System.Int32.MaxValue)
    if rc == Rhino.Commands.Result.Success or rc == Rhino.Commands.Result.Nothing:
        return value
    return None


def AddInterpCurve(points):
    """Adds a curve through the points (kept as the points it passes through); returns its id."""
    through = System.Collections.Generic.List[Rhino.Geometry.Point3d]()
    for point in points:
        through.Add(_point(point))
    return scriptcontext.doc.Objects.AddCurve(Rhino.Geometry.PolylineCurve(through))
