#!/usr/bin/env bash
# Builds the program, then runs it under mono as its users do, with the stand-ins of stubs/ on PATH,
# each run in a fresh folder with its commands on standard input; checks what it printed and wrote.
# Run as root: the elevation checks expect root, and the refused runs switch to the user "nobody".
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/src" -nologo -v q > /dev/null || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
chmod 755 "$work"
cp "$root"/src/bin/Debug/net48/calrinia-license-server-helper.exe* "$work"
export PATH="$root/stubs:$PATH" STUB_SERVICES_DIR="$work/services"
passed=0
failed=0
as=""

# run COMMAND...: runs the program in a fresh folder ($dir) as root, or as "nobody" when $as is set;
# what it printed goes to $out, its exit code to $rc
run()
{
    dir=$(mktemp -d -p "$work")
    chown 65534:65534 "$dir"
    out=$(cd "$dir" && printf '%s\n' "$@" | timeout 60 $as mono "$work/calrinia-license-server-helper.exe" 2>&1)
    rc=$?
}

# check NAME TEST...: counts the test, printing NAME when it fails
check()
{
    local name=$1
    shift
    if "$@"
    then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAIL: $name"
    fi
}
has() { grep -qF -- "$1" <<< "$out"; }
count() { grep -cF -- "$1" <<< "$out"; }
state() { cat "$STUB_SERVICES_DIR/calrinia-license-server/state" 2> /dev/null; }

run -help -quit
check "start-up prints the intro" has "Calrinia License Server Setup v0.6"
check "start-up prints the elevation notice" has "You are running with elevation/administrative privileges"
check "-help lists the functions" has "-genlic     - This generates the .lic file required to point Calrinia Space to the license server."
check "-quit ends the program with exit code 0" [ "$rc" = 0 ]

run -genlic site-a 127.0.0.1 -genlic site-b 127.0.0.2 -quit
check "-genlic writes each licence under its name" eval '[ "$(cat "$dir/site-a_for_client.lic")" = "SERVER 127.0.0.1 ANY" ] && [ "$(cat "$dir/site-b_for_client.lic")" = "SERVER 127.0.0.2 ANY" ]'

run -chammy -quit
check "-chammy prints the picture" has "+########## -###+++++++++++++++#+++++##########++####"

uuid=$(rlmutil.exe rlmhostid -q uuid)
run -uuid -quit
check "-uuid prints the machine's UUID" eval '[[ $uuid =~ ^[0-9A-Fa-f]{8}(-[0-9A-Fa-f]{4}){3}-[0-9A-Fa-f]{12}$ ]] && has "$uuid"'
run "-uuid /save" -quit
check "-uuid /save prints the UUID and writes it to <machine name>_UUID.txt" eval 'has "$uuid" && [ "$(cat "$dir/$(hostname)_UUID.txt")" = "$uuid" ]'

# opening the web interface, the last step of -regsvc, throws under Mono: its exit code is not checked
run -chkadm -regsvc
check "-chkadm prints the elevation notice again" [ "$(count "You are running with elevation")" = 2 ]
check "-regsvc installs and starts the service" eval 'has "rlm: service calrinia-license-server installed" && has "Your service has been resgistered" && [ "$(state)" = RUNNING ]'

as="setpriv --reuid=65534 --regid=65534 --clear-groups"
run -chkadm -regsvc -delsvc -quit
as=""
check "without elevation, -chkadm says so" [ "$(count "You are running without elevation")" = 2 ]
check "without elevation, -regsvc and -delsvc are refused and the service is left as it was" eval '[ "$(count "This operation requires elevation")" = 2 ] && ! has "Attempting to start" && ! has "We have stopped" && [ "$(state)" = RUNNING ]'

run -delsvc -quit
check "-delsvc stops and removes the service" eval 'has "STATE: STOPPED" && has "rlm: service calrinia-license-server deleted" && [ ! -e "$STUB_SERVICES_DIR/calrinia-license-server" ]'

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
