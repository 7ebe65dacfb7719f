#!/usr/bin/env bash
# Builds and starts the program with its stand-ins: the IRIS panel on 127.0.0.1:4001 (TCP, and
# USB through the driver stand-in) and the update server on 127.0.0.1:8765. Arguments go to the
# program (a .TDF file to open). Needs DISPLAY (e.g. xvfb-run -a bash start.sh).
set -u
cd "$(dirname "$0")"
dotnet build RallaTro.slnx -nologo -v q || exit 1
mono stubs/IrisPanel/bin/Debug/net48/IrisPanel.exe 4001 & panel=$!
python3 -m http.server 8765 --bind 127.0.0.1 --directory stubs/update >/dev/null 2>&1 & update=$!
trap 'kill $panel $update 2>/dev/null' EXIT
cd RallaTro.Desktop/bin/Debug/net48
MONO_IOMAP=all mono RallaTro.Desktop.exe "$@"
# Language restarts the program (Application.Restart) as a new process in this process group:
# the stand-ins stay until the last one ends.
while pgrep -g $(ps -o pgid= $$) -f RallaTro.Desktop.exe >/dev/null; do sleep 1; done
