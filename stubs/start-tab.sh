#!/usr/bin/env bash
# Starts the settings tab as the home server console would, with the stand-ins in stubs/: builds
# if needed, lays out the run folder with the server's shares, starts the media server stand-in
# there as Windows starts the service, runs the console stand-in, and ends the server after it.
set -eu
root=$(cd "$(dirname "$0")/.." && pwd)
bin=bin/Debug/net48
server="$root/stubs/MediaServer/$bin/MediaServer.exe"
host="$root/stubs/ConsoleHost/$bin/ConsoleHost.exe"
dotnet build "$root/HomeServer.slnx" -v q -nologo > /dev/null || dotnet build "$root/HomeServer.slnx" -v q -nologo

run="$root/run"
mkdir -p "$run/D:/shares/"{Music,Photos,Videos,Public}
cd "$run"
for f in Music/track01.mp3 Music/track02.flac Photos/beach.jpg Photos/garden.png Videos/holiday.mp4; do
  [ -e "D:/shares/$f" ] || printf 'sample\n' > "D:/shares/$f"
done

: > server.log
mono "$server" > server.log 2>&1 &
pid=$!
trap 'kill $pid 2>/dev/null || true' EXIT
for i in $(seq 100); do grep -q serving server.log && break; sleep 0.2; done
cat server.log

if [ -z "${DISPLAY:-}" ]; then xvfb-run -a mono "$host"; else mono "$host"; fi
