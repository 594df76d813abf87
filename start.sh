#!/bin/sh
# Starts the stand-in TV server (stubs/RemoteTvServer) on 127.0.0.1 and the program pointed at it,
# building both first when they are not built yet. Runs the program under Xvfb when there is no
# display and stops the server when the program ends. Further options go to the program, e.g.
#   ./start.sh -trace
# PORT and SSDP_PORT choose the server's HTTP and SSDP ports (default 8000 and 1900).
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8000}
SSDP_PORT=${SSDP_PORT:-1900}
APP=WELTETIX.RemoteTvApp/bin/Debug/net48/WELTETIX.RemoteTvApp.exe
SERVER=stubs/RemoteTvServer/bin/Debug/net48/RemoteTvServer.exe

if [ ! -f "$APP" ] || [ ! -f "$SERVER" ]; then
  dotnet build RemoteTv.sln
fi

mono "$SERVER" -port "$PORT" -ssdpport "$SSDP_PORT" &
SERVER_PID=$!
trap 'kill $SERVER_PID 2>/dev/null; wait $SERVER_PID' EXIT
for i in 1 2 3 4 5 6 7 8 9 10; do
  curl -s -o /dev/null "http://127.0.0.1:$PORT/DistanTV.php" && break
  sleep 1
done

export UPNP_SSDP_ADDRESS="127.0.0.1:$SSDP_PORT"
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then
  mono "$APP" -host 127.0.0.1 -port "$PORT" "$@"
else
  xvfb-run -a -s "-screen 0 1280x1024x24" mono "$APP" -host 127.0.0.1 -port "$PORT" "$@"
fi
