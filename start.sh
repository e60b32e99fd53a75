#!/usr/bin/env bash
# Builds if needed and starts the program (under Xvfb where no display is set), with what it needs:
# the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1 holding the program's database, made on a first
# start by the program's own classes (DBVersionInfo.Bootstrap, then DALRINOR.Entity.Storage.TSQL's script engine running
# VELVATEC.ZENMEDOR.Core/DatabaseScripts), and Azurite for the cloud features.
# The program's settings (Mono's user.config) are pointed at them before each start.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
EXE=$ROOT/VELVATEC.ZENMEDOR/bin/Debug/VELVATEC.ZENMEDOR.exe
BIN=$(dirname "$EXE")
RUN=$ROOT/.run
PORT=${ZENMEDOR_SQL_PORT:-14300}
DB=ZENMEDOR
LOGIN=ZENMEDORUser
ADMIN=admin

if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v csharp >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel mono-csharp-shell libgdiplus xvfb xauth >/dev/null
fi
[ -f "$EXE" ] && [ -f stubs/SqlServer/bin/Debug/SqlServer.dll ] || dotnet build Backend.sln -v q -nologo

# The SQL Server stand-in, its data kept in .run/sqlserver, its login's password made once.
mkdir -p "$RUN/sqlserver"
[ -f "$RUN/sqlserver.login" ] || { od -An -N9 -tx1 /dev/urandom | tr -d ' \n' > "$RUN/sqlserver.login"; chmod 600 "$RUN/sqlserver.login"; }
PW=$(cat "$RUN/sqlserver.login")
if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then
  echo "port $PORT is taken: set ZENMEDOR_SQL_PORT to a free one" >&2; exit 1
fi
FIRST=0; [ -f "$RUN/sqlserver/$DB.sqlite" ] || FIRST=1
dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --port "$PORT" --data "$RUN/sqlserver" --user "$LOGIN" --password "$PW" \
  > "$RUN/sqlserver.log" 2>&1 &
SQLPID=$!
AZURITE_DATA=$RUN/azurite-data; mkdir -p "$AZURITE_DATA"  # the online backups and cloud files kept across starts
. stubs/start-azurite.sh
trap 'kill $SQLPID 2>/dev/null; stop_azurite' EXIT INT TERM
for _ in $(seq 1 150); do (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.2; done
SERVER="127.0.0.1,$PORT"

USERENC=
if [ "$FIRST" = 1 ]; then
  echo "Making the program's database $DB on the stand-in, with its first power user $ADMIN..."
  # The first user's password, made once like the login's; the user's row keeps its hash, as the program's forms do.
  [ -f "$RUN/$ADMIN.login" ] || { od -An -N9 -tx1 /dev/urandom | tr -d ' \n' > "$RUN/$ADMIN.login"; chmod 600 "$RUN/$ADMIN.login"; }
  UPW=$(cat "$RUN/$ADMIN.login")
  (cd "$BIN" && csharp -r:System.Data -r:DALRINOR.Common.PCL.dll -r:DALRINOR.Common.DB.PCL.dll -r:DALRINOR.Entity.Storage.TSQL.dll -r:VELVATEC.ZENMEDOR.Core.dll -e "
    System.AppDomain.CurrentDomain.AssemblyResolve += (s, a) => new System.Reflection.AssemblyName(a.Name).Name == \"System.Resources.Extensions\"
      ? System.Reflection.Assembly.LoadFrom(\"$BIN/System.Resources.Extensions.dll\") : null;
    var master = new DALRINOR.Entity.Storage.TSQL.SqlDBConnectionInfo(\"$SERVER\", \"master\", \"$LOGIN\", \"$PW\", false);
    DALRINOR.Common.DB.PCL.DALUtils.Inline.ExecuteNonQuery(master, \"CREATE DATABASE [$DB]\");
    var ci = new DALRINOR.Entity.Storage.TSQL.SqlDBConnectionInfo(\"$SERVER\", \"$DB\", \"$LOGIN\", \"$PW\", false);
    DALRINOR.Common.DB.PCL.DbDAL.Common = new DALRINOR.Entity.Storage.TSQL.ScriptEngine.CommonDbDAL(ci);
    DALRINOR.Common.DB.PCL.DbDAL.Db = new DALRINOR.Entity.Storage.TSQL.ScriptEngine.CommonDbUtilsDAL(ci);
    var release = (DALRINOR.Common.PCL.ApplicationReleaseVersionAttribute)System.Attribute.GetCustomAttribute(
      System.Reflection.Assembly.LoadFrom(\"$EXE\"), typeof(DALRINOR.Common.PCL.ApplicationReleaseVersionAttribute));
    var version = new VELVATEC.ZENMEDOR.Core.DBVersionInfo(release.Version);
    version.Bootstrap(ci);
    new DALRINOR.Entity.Storage.TSQL.ScriptEngine.ScriptEngine<VELVATEC.ZENMEDOR.Core.Script>(version, ci,
      \"$ROOT/VELVATEC.ZENMEDOR.Core/DatabaseScripts\", new System.Threading.SynchronizationContext()).ExecuteScripts();
    VELVATEC.ZENMEDOR.Core.CoreDBUtils.ZENMEDOROverseer = new VELVATEC.ZENMEDOR.Core.ZENMEDOROverseer(ci, null, null);
    var admin = new VELVATEC.ZENMEDOR.Core.ZENMEDORUserInfo { UserName = \"$ADMIN\", IsPowerUser = true };
    admin.Password = DALRINOR.Common.PCL.Security.Security.CreateHashString(admin.UserName, \"$UPW\");
    admin.Save();
    print(\"database made; $ADMIN's password is in $RUN/$ADMIN.login\");") || { rm -f "$RUN/sqlserver/$DB.sqlite"; echo "making the database failed" >&2; exit 1; }
  # The settings keep the password the row keeps, encrypted as Utils does.
  USERENC=$(cd "$BIN" && csharp -r:DALRINOR.Common.PCL.dll -e "print(DALRINOR.Common.PCL.Security.Security.ReversableEncrypt(\"$ADMIN\",
    DALRINOR.Common.PCL.Security.Security.CreateHashString(\"$ADMIN\", \"$UPW\")))" | tail -1)
fi

# Point the program's settings at the stand-in and Azurite (Mono keeps user settings in this user.config).
ENC=$(cd "$BIN" && csharp -r:DALRINOR.Common.PCL.dll -e "print(DALRINOR.Common.PCL.Security.Security.ReversableEncrypt(\"$LOGIN\", \"$PW\"))" | tail -1)
HASH=$(printf %s "file://$(readlink -f "$EXE")" | sha1sum | cut -d' ' -f1)
CFG="$HOME/.local/share/VELVATEC/$(basename "$EXE")_Url_$HASH/user.config"
mkdir -p "$(dirname "$CFG")"
python3 - "$CFG" "$SERVER" "$DB" "$LOGIN" "$ENC" "${AZURITE_CONNECTION_STRING:-UseDevelopmentStorage=true}" "$ADMIN" "$USERENC" <<'PY'
import os, sys, xml.etree.ElementTree as ET
cfg, server, db, login, enc, azure, user, userenc = sys.argv[1:]
SYS = "System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
NAME = "VELVATEC.ZENMEDOR.Properties.Settings"
root = ET.parse(cfg).getroot() if os.path.exists(cfg) and os.path.getsize(cfg) else ET.Element("configuration")
def child(parent, tag):
    found = parent.find(tag)
    return found if found is not None else ET.SubElement(parent, tag)
sections = child(root, "configSections")
group = sections.find("sectionGroup[@name='userSettings']")
if group is None:
    group = ET.SubElement(sections, "sectionGroup", name="userSettings", type="System.Configuration.UserSettingsGroup, " + SYS)
if group.find("section[@name='%s']" % NAME) is None:
    ET.SubElement(group, "section", name=NAME, type="System.Configuration.ClientSettingsSection, " + SYS, requirePermission="false")
settings = child(child(root, "userSettings"), NAME)
for name, value in [("ZENMEDORServer", server), ("ZENMEDORDatabase", db), ("ZENMEDORUser", login),
                    ("ZENMEDORUserPassword", enc), ("AzureConnectionString", azure), ("UpdatesConnString", azure)] + (
                   [("UserName", user), ("UserPassword", userenc)] if userenc else []):  # the first user, made on a first start
    setting = settings.find("setting[@name='%s']" % name)
    if setting is None:
        setting = ET.SubElement(settings, "setting", name=name, serializeAs="String")
        ET.SubElement(setting, "value")
    setting.find("value").text = value
ET.ElementTree(root).write(cfg, encoding="utf-8", xml_declaration=True)
PY

# Application.Restart (a theme change, a layout reset) starts the program anew and ends the running copy: every copy
# carries ZENMEDOR_START in its environment, and the script waits for them all before its exit trap stops the servers.
LAUNCH='ZENMEDOR_START=$$ mono "$@"; rc=$?; while grep -qsxz "ZENMEDOR_START=$$" /proc/[0-9]*/environ; do sleep 1; done; exit $rc'
if [ -z "${DISPLAY:-}" ]; then xvfb-run -a bash -c "$LAUNCH" bash "$EXE" "$@"; else bash -c "$LAUNCH" bash "$EXE" "$@"; fi
