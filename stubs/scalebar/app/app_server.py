# Stand-in for Scalebar's app (app/app_server.py): reports that it started, where and with what
# arguments, and opens no window.
import os
import sys

print("app_server started in " + os.getcwd() + " with " + repr(sys.argv), flush=True)
