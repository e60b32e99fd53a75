#!/usr/bin/env bash
# Builds if needed and starts the program (under Xvfb where no display is set).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
EXE=020_VELVATECZENMEDOR/bin/Debug/VELVATEC.ZENMEDOR.exe
if [ ! -f 020_VELVATECZENMEDOR/VELVATEC.ZENMEDOR.csproj ]; then
  echo "The program part (020) is not in the build yet: nothing to start." >&2
  exit 1
fi
[ -f "$EXE" ] || dotnet build Backend.sln -v q -nologo
if [ -z "${DISPLAY:-}" ]; then exec xvfb-run -a mono "$EXE" "$@"; else exec mono "$EXE" "$@"; fi
