"""Names older IronPython scripts import, kept for them."""
import scriptcontext

def is_rhino_document():
    """True when the script works in the host's document (not the node editor's)."""
    return scriptcontext.id == 1
