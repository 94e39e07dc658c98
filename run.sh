#!/bin/bash
# Starts the recorder as the README says: builds it, installs it on "\Storage Card" (/Storage Card), starts the
# stand-in boards on a pseudo-terminal pair for COM0: and runs PMT59.exe under Mono (on $DISPLAY, or Xvfb without one).
set -e
cd "$(dirname "$0")"
dotnet build SELVETIX/PMT59.csproj -nologo -v q && dotnet build stubs/Boards/Boards.csproj -nologo -v q
mkdir -p "/Storage Card" /tmp/selvetix
cp -r SELVETIX/bin/Debug/net48/. "/Storage Card/"
socat pty,raw,echo=0,link=/tmp/selvetix/com0 pty,raw,echo=0,link=/tmp/selvetix/board0 & SOCAT=$!
while [ ! -e /tmp/selvetix/board0 ]; do sleep 0.1; done
mono stubs/Boards/bin/Debug/net48/Boards.exe /tmp/selvetix/board0 ${BOARDS:+--boards $BOARDS} </dev/null & BOARD=$!
trap 'kill $BOARD $SOCAT 2>/dev/null' EXIT
export MONO_IOMAP=all SELVETIX_COM0=${SELVETIX_COM0:-/tmp/selvetix/com0}
cd "/Storage Card"
if [ -n "$DISPLAY" ]; then mono PMT59.exe; else xvfb-run -a -s "-screen 0 800x600x24 ${XVFB_FBDIR:+-fbdir $XVFB_FBDIR}" mono PMT59.exe; fi
