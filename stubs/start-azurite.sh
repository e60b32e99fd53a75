# Azurite: the served Azure Storage server (npm package azurite) that stands in for Azure blob
# storage in tests and runs. Source this file: it installs Azurite into .run/azurite (git-ignored)
# when missing, starts its blob service on 127.0.0.1 only, and exports
#   AZURITE_BLOB_PORT          the port it listens on
#   AZURITE_CONNECTION_STRING  a connection string for it (Azurite's well-known development account)
# and defines stop_azurite.

_AZURITE_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
_AZURITE_DIR="$_AZURITE_ROOT/.run/azurite"

if [ ! -x "$_AZURITE_DIR/node_modules/.bin/azurite-blob" ]; then
	command -v npm >/dev/null || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq nodejs npm >/dev/null; }
	npm install --prefix "$_AZURITE_DIR" azurite@3.37.0 --no-audit --no-fund --loglevel=error >/dev/null
fi

AZURITE_BLOB_PORT="${AZURITE_BLOB_PORT:-10000}"
if (exec 3<>"/dev/tcp/127.0.0.1/$AZURITE_BLOB_PORT") 2>/dev/null; then
	# The port is taken: let the system pick a free one.
	AZURITE_BLOB_PORT="$(node -e 'const s=require("net").createServer();s.listen(0,"127.0.0.1",()=>{console.log(s.address().port);s.close();})')"
fi
export AZURITE_BLOB_PORT

# Its data: in AZURITE_DATA when set (start.sh keeps it under .run across starts), else a temporary folder removed at the stop.
_AZURITE_DATA="${AZURITE_DATA:-$(mktemp -d)}"
"$_AZURITE_DIR/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort "$AZURITE_BLOB_PORT" \
	-l "$_AZURITE_DATA" --skipApiVersionCheck --loose --silent >"$_AZURITE_DATA.log" 2>&1 &
AZURITE_PID=$!

for _i in $(seq 1 60); do
	(exec 3<>"/dev/tcp/127.0.0.1/$AZURITE_BLOB_PORT") 2>/dev/null && break
	sleep 0.5
done

export AZURITE_CONNECTION_STRING="DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;BlobEndpoint=http://127.0.0.1:$AZURITE_BLOB_PORT/devstoreaccount1;"

stop_azurite() {
	kill "$AZURITE_PID" 2>/dev/null
	# Azurite's graceful close can wait on idle connections: after 5 s it is killed outright.
	for _i in $(seq 1 50); do kill -0 "$AZURITE_PID" 2>/dev/null || break; sleep 0.1; done
	kill -9 "$AZURITE_PID" 2>/dev/null
	wait "$AZURITE_PID" 2>/dev/null
	[ -n "${AZURITE_DATA:-}" ] || rm -rf "$_AZURITE_DATA" "$_AZURITE_DATA.log"
}
