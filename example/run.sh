#!/usr/bin/env bash
# Starts the replacement server (stubs/GroupBuyServer), runs the example against it, stops the server.
# Usage: example/run.sh [city search key] [email] [password]
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-18080}
dotnet build stubs/GroupBuyServer -v q -nologo >/dev/null
dotnet build example -v q -nologo >/dev/null
dotnet stubs/GroupBuyServer/bin/Debug/net10.0/GroupBuyServer.dll "$port" >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.2
done
dotnet example/bin/Debug/net10.0/Example.dll "http://127.0.0.1:$port/symbian/" "$@"
