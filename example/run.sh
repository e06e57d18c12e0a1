#!/usr/bin/env bash
# The README's example: starts the update server stand-in on a free port of 127.0.0.1, then the example on
# the descriptor and G-code program beside this script, with the updater stand-in. TEMP is example/tmp.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build example/Example.csproj -nologo -v q
mkdir -p example/tmp
export TEMP="$PWD/example/tmp" UPDATER_ARGS_FILE="$PWD/example/tmp/updater-args.txt"
rm -f "$UPDATER_ARGS_FILE"
coproc SERVER { exec python3 stubs/update_server.py 0 2.0 http://127.0.0.1/AutoUpdate.zip; }
trap 'kill $SERVER_PID' EXIT
read -r _ _ port <&"${SERVER[0]}"
MONO_IOMAP=all xvfb-run -a mono example/bin/Debug/net48/Example.exe example/machine.xml example/part.gcode "http://127.0.0.1:$port/" stubs/updater
sleep 1
if [ -f "$UPDATER_ARGS_FILE" ]; then echo "The updater was started with:"; cat "$UPDATER_ARGS_FILE"; fi
