#!/usr/bin/env bash
# End-to-end tests: starts the service as the README does, calls it with curl, then stops it.
cd "$(dirname "$0")/.."
mkdir -p run
bash start.sh > run/start.log 2>&1 &
service=$!
trap 'kill $service 2>/dev/null; wait $service' EXIT
api=http://127.0.0.1:8080/api/GetBrand
for i in $(seq 120); do
  [ "$(curl -s -o /dev/null -w '%{http_code}' -u a:b $api)" = 200 ] && break
  kill -0 $service 2>/dev/null || { cat run/start.log; exit 1; }
  sleep 1
done

pass=0; fail=0
check() {
  if [ "$2" = "$3" ]; then pass=$((pass + 1)); else fail=$((fail + 1)); printf 'FAIL %s\nexpected: %s\ngot:      %s\n' "$1" "$2" "$3"; fi
}
call() { curl -s -w ' %{http_code}' "$@"; }

values=$'[\n  "value1",\n  "value2"\n] 200'
check "GET with credentials" "$values" "$(call -u a:b $api)"
check "GET asked for text/html answers JSON" "$values" "$(call -u a:b -H 'Accept: text/html' $api)"
check "GET by id" '"value" 200' "$(call -u a:b $api/5)"
check "PUT" ' 204' "$(call -u a:b -X PUT -H 'Content-Type: application/json' -d '"v"' $api/5)"
check "DELETE" ' 204' "$(call -u a:b -X DELETE $api/5)"
check "GET without Authorization" ' 401' "$(call $api)"

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
