#!/usr/bin/env bash
# Builds the program, starts the SQL Server stand-in and runs each job as a user would.
cd "$(dirname "$0")" && dotnet build src/CustomerDetails -v q -nologo || exit 1
python3 stubs/sqlserver.py src/CustomerDetails/CustomerData.sql & trap "kill $!" EXIT
until (: </dev/tcp/127.0.0.1/1433) 2>/dev/null; do sleep 0.2; done
export CUSTOMERDATA='Data Source=127.0.0.1;Initial Catalog=CustomerData'
run() { printf '%s\n' "$@" | dotnet src/CustomerDetails/bin/Debug/net10.0/CustomerDetails.dll; }
pass=0 fail=0
ok() { if [ $? = 0 ]; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }
out=$(run 'Zoë Ångström' zoe@x.org 5); [[ $out == *'Save Data Successfully!'* ]]; ok save
out=$(run Bob bob@x.org 7); [[ $out == *$'Bob\nbob@x.org\n7\n\nZoë Ångström\nzoe@x.org\n5' ]]; ok list
out=$(run Cy cy@x.org abc); [[ $out == *"Error: The input string 'abc'"* && $out != *Save* && $(run Di d@x.org 1) != *Cy* ]]; ok error
echo "$pass passed, $fail failed"
[ $fail = 0 ]
