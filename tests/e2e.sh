#!/usr/bin/env bash
# End-to-end tests: starts the service as the README does, calls it with curl, then stops it.
cd "$(dirname "$0")/.."
mkdir -p run
bash start.sh > run/start.log 2>&1 &
service=$!
trap 'kill $service 2>/dev/null; wait $service' EXIT
api=http://127.0.0.1:8080/api/GetBrand
for i in $(seq 300); do
  [ "$(curl -s -o /dev/null -w '%{http_code}' -u sap_api:sap_api $api)" = 200 ] && break
  kill -0 $service 2>/dev/null || { cat run/start.log; exit 1; }
  sleep 1
done

pass=0; fail=0
check() {
  if [ "$2" = "$3" ]; then pass=$((pass + 1)); else fail=$((fail + 1)); printf 'FAIL %s\nexpected: %s\ngot:      %s\n' "$1" "$2" "$3"; fi
}
call() { curl -s -w ' %{http_code}' "$@"; }

values=$'[\n  "value1",\n  "value2"\n] 200'
check "GET with credentials" "$values" "$(call -u sap_api:sap_api $api)"
check "GET asked for text/html answers JSON" "$values" "$(call -u sap_api:sap_api -H 'Accept: text/html' $api)"
check "GET by id" '"value" 200' "$(call -u sap_api:sap_api $api/5)"
check "PUT" ' 204' "$(call -u sap_api:sap_api -X PUT -H 'Content-Type: application/json' -d '"v"' $api/5)"
check "DELETE" ' 204' "$(call -u sap_api:sap_api -X DELETE $api/5)"
check "GET without Authorization" ' 401' "$(call $api)"
check "GET with a wrong password" ' 401' "$(call -u sap_api:wrong $api)"

# POST stores each row not yet in brand_data; the values are new on every run.
n=$(date +%s%N)
list='{"BrandList":[{"Brand":"B1","Variant":"V1","Sku":"S1","Objectid":"O'$n'"},{"Brand":"B2","Variant":null,"Sku":"S2","Objectid":"O'$n'"}]}'
echoed='{
  "BrandList": [
    {
      "Brand": "B1",
      "Variant": "V1",
      "Sku": "S1",
      "Objectid": "O'$n'"
    },
    {
      "Brand": "B2",
      "Variant": null,
      "Sku": "S2",
      "Objectid": "O'$n'"
    }
  ]
} 201'
log=src/logs/$(date +%-m-%-d-%Y).log
rows() { sqlite3 run/brand_data.db "select brand, variant, sku, added_date <> '' from brand_data where objectid = 'O$n' order by brand"; }
logged() { tail -c +$(( $1 + 1 )) $log | grep -o 'Insert Affected Rows.' | sort -u | tr '\n' ' '; }
size=$(stat -c %s $log 2>/dev/null || echo 0)
check "POST two rows echoes the list" "$echoed" "$(call -u sap_api:sap_api -H 'Content-Type: application/json' -d "$list" $api)"
check "POST stores both rows, null as ''" $'B1|V1|S1|1\nB2||S2|1' "$(rows)"
check "POST logs the inserts" 'Insert Affected Rows1 ' "$(logged $size)"
size=$(stat -c %s $log)
check "POST again echoes the list" "$echoed" "$(call -u sap_api:sap_api -H 'Content-Type: application/json' -d "$list" $api)"
check "POST again adds no row" $'B1|V1|S1|1\nB2||S2|1' "$(rows)"
check "POST again logs no insert" 'Insert Affected Rows0 ' "$(logged $size)"

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
