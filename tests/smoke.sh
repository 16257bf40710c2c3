#!/usr/bin/env bash
# The test of the start: runs the Lamp stand-in and the app as the README does, loads the page in
# headless Chromium and checks what it shows.
set -uo pipefail
cd "$(dirname "$0")/.."
work=$(mktemp -d)
setsid dotnet run --project stubs/LampBackend --urls http://localhost:5001 > "$work/lamp.log" 2>&1 &
lamp=$!
setsid dotnet run --project src/Midario/Lanvito/Genie/Kitchen/UI --urls http://localhost:5000 > "$work/app.log" 2>&1 &
app=$!
trap 'kill -- -$lamp -$app 2>/dev/null; wait 2>/dev/null; rm -rf "$work"' EXIT

expected=("Kitchen 0.1" "AskMainCourse" "AskDessert" "Paths: Fish, Pasta, FreeResponse, No Response" "background-color:#7b1fa2")
for attempt in $(seq 1 40); do
    sleep 5
    rm -rf "$work/profile"
    timeout 60 chromium --headless --no-sandbox --disable-gpu --disable-background-networking --user-data-dir="$work/profile" \
        --virtual-time-budget=15000 --dump-dom http://localhost:5000 > "$work/page.html" 2>/dev/null
    missing=()
    for text in "${expected[@]}"; do
        grep -qF "$text" "$work/page.html" || missing+=("$text")
    done
    [ ${#missing[@]} -eq 0 ] && break
done

if [ ${#missing[@]} -eq 0 ]; then
    echo "1 passed, 0 failed"
else
    printf 'missing from the page: %s\n' "${missing[@]}"
    tail -n 20 "$work/lamp.log" "$work/app.log"
    echo "0 passed, 1 failed"
    exit 1
fi
