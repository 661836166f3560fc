#!/usr/bin/env bash
# Runs the example against the licence service stand-in, on a free loopback port, and the sample
# device; stops the stand-in again. Build first: dotnet build OOBHelper.slnx
set -euo pipefail
cd "$(dirname "$0")/.."
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
export SystemRoot="$PWD/example/bin/Debug/net48/SystemRoot"
mono stubs/LicenseServer/bin/Debug/net48/LicenseServer.exe "$port" &
server=$!
trap 'kill $server' EXIT
for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
mono example/bin/Debug/net48/Example.exe "http://127.0.0.1:$port/" 127.0.0.1 "192.0.2.50,2001:db8::50" root password
