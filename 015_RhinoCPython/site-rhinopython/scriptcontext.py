"""The document a running script works in: the prelude of every Python 3 script sets it before
the script runs and clears it after."""

doc = None
