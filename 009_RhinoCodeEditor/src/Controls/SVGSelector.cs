/*
 * Handler type for selector events; it receives the SVG selector and an Appearance.
 */
using Eto.GameDevelopment;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.IO.Converters;
using KRhinoCommon = Rhino.Runtime.Code.Display.RhinoCommon;

namespace RhinoCodeEditor.Controls;

public delegate void SVGSelectorEventHandler(SVGSelector selector, Appearance appearance);
