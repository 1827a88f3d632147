# Runs once when the IronPython language is ready: the host's assemblies become importable and the
# script context module is loaded before any script runs.
import clr
clr.AddReference("RhinoCommon")
import scriptcontext
import rhinocompat
