"""The context a running script works in: the host's document (the node editor's proxy document
while a node-editor script runs, id 2) and values kept between runs."""
import Rhino

id = 1
doc = Rhino.RhinoDoc.ActiveDoc
sticky = dict()
