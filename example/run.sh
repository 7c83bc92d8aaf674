#!/usr/bin/env bash
# Builds, starts the portal stand-in on a free port with the account alice:secret, runs the example with
# the arguments given here, then stops the stand-in and exits with the example's exit code.
# Usage: example/run.sh user password projectName sceneFile [file ...]
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
work=$(mktemp -d)
dotnet build "$root/MaxUploader.slnx" -nologo -v q > "$work/build.log" || { cat "$work/build.log"; exit 1; }
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
mono "$root/stubs/PortalServer/bin/Debug/net48/PortalServer.exe" "$port" alice:secret > "$work/portal.log" 2>&1 &
portal=$!
trap 'kill $portal; rm -rf "$work"' EXIT
until grep -q listening "$work/portal.log"; do kill -0 $portal; sleep 0.1; done
mkdir "$work/appdata"
status=0
APPDATA="$work/appdata" MONO_IOMAP=all http_proxy="http://127.0.0.1:$port" \
  mono "$root/example/UploadExample/bin/Debug/net48/UploadExample.exe" "$@" || status=$?
exit $status
