#!/usr/bin/env bash
# Starts the services the tests need, for test.sh, which sources this file before the tests and
# calls stop_services afterwards. The SQL Server stand-in (stubs/SqlServer) runs on 127.0.0.1 with
# its databases as SQLite files in a temporary folder; the tests find it through
# SQLSERVER_STANDIN_PORT, SQLSERVER_STANDIN_USER and SQLSERVER_STANDIN_PASSWORD. Azurite
# (stubs/start-azurite.sh) is started too when that script is present.
# Sourced: it sets no shell options and never exits the caller.

_standin_root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
_standin_dll="$_standin_root/stubs/SqlServer/bin/Debug/SqlServer.dll"

if [ ! -f "$_standin_dll" ]; then
  dotnet build "$_standin_root/stubs/SqlServer/SqlServer.csproj" -v q -nologo >/dev/null 2>&1 \
    || echo "start-services: the SQL Server stand-in did not build" >&2
fi

_standin_port_free() { ! (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

SQLSERVER_STANDIN_USER=sa
SQLSERVER_STANDIN_PASSWORD="StandIn-$(od -An -N6 -tx1 /dev/urandom | tr -d ' \n')"
_standin_dir="$(mktemp -d "${TMPDIR:-/tmp}/sqlserver-standin.XXXXXX")"
_standin_ready=0
SQLSERVER_STANDIN_PORT=14329
# A port found free can be taken before the stand-in binds it: then the next one is tried.
for _attempt in 1 2 3 4 5; do
  SQLSERVER_STANDIN_PORT=$((SQLSERVER_STANDIN_PORT + 1))
  while ! _standin_port_free "$SQLSERVER_STANDIN_PORT" && [ "$SQLSERVER_STANDIN_PORT" -lt 14400 ]; do
    SQLSERVER_STANDIN_PORT=$((SQLSERVER_STANDIN_PORT + 1))
  done
  dotnet "$_standin_dll" --port "$SQLSERVER_STANDIN_PORT" --data "$_standin_dir/data" \
    --user "$SQLSERVER_STANDIN_USER" --password "$SQLSERVER_STANDIN_PASSWORD" >"$_standin_dir/server.log" 2>&1 &
  _standin_pid=$!
  for _i in $(seq 1 150); do
    if ! kill -0 "$_standin_pid" 2>/dev/null; then break; fi
    if grep -q "listening on" "$_standin_dir/server.log" 2>/dev/null \
       && (exec 3<>"/dev/tcp/127.0.0.1/$SQLSERVER_STANDIN_PORT") 2>/dev/null; then _standin_ready=1; break; fi
    sleep 0.2
  done
  [ "$_standin_ready" = 1 ] && break
  kill "$_standin_pid" 2>/dev/null
done
export SQLSERVER_STANDIN_PORT SQLSERVER_STANDIN_USER SQLSERVER_STANDIN_PASSWORD
if [ "$_standin_ready" = 1 ]; then
  echo "start-services: SQL Server stand-in on 127.0.0.1:$SQLSERVER_STANDIN_PORT (log: $_standin_dir/server.log)"
else
  echo "start-services: the SQL Server stand-in did not start:" >&2
  cat "$_standin_dir/server.log" >&2 2>/dev/null
fi

# Azurite (Azure blob storage) for the blob tests, when its start script is there.
[ -f "$_standin_root/stubs/start-azurite.sh" ] && . "$_standin_root/stubs/start-azurite.sh"

stop_services() {
  [ "$(type -t stop_azurite)" = function ] && stop_azurite
  if [ -n "${_standin_pid:-}" ]; then
    kill "$_standin_pid" 2>/dev/null
    for _i in $(seq 1 50); do kill -0 "$_standin_pid" 2>/dev/null || break; sleep 0.1; done
    kill -9 "$_standin_pid" 2>/dev/null
    wait "$_standin_pid" 2>/dev/null
    _standin_pid=
  fi
  [ -n "${_standin_dir:-}" ] && rm -rf "$_standin_dir"
  return 0
}
