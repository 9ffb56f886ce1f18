#!/bin/bash
# Builds every part and runs the tests under Mono (an X display is needed for Windows Forms).
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
if [ -z "$DISPLAY" ]; then
	exec xvfb-run -a "$0" "$@"
fi
dotnet build CodePlus.slnx -nologo -v q -clp:ErrorsOnly
# The SQL Server stand-in on 127.0.0.1,14330 with the sample databases, fresh for each run.
SQLDATA=$(mktemp -d)
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll --port 14330 --data "$SQLDATA" \
	--user sa --password 'CodePlus#2004' --script shop=stubs/SqlServer/shop.sql \
	--script GuestBook=RallaNor.CodePlus.Web.DAL/sql/GuestBook.sql &
SQLPID=$!
trap 'kill $SQLPID; rm -rf "$SQLDATA"; "$ROOT/stubs/web/start.sh" stop' EXIT
stubs/web/start.sh
stubs/registry/seed.sh
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 0.2; done
export MONO_IOMAP=all
cd tests/CodePlus.Tests/bin/Debug/net48
set +e
mono CodePlus.Tests.exe | tee /tmp/codeplus-tests.log
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' /tmp/codeplus-tests.log |
	awk '{ print $1 - $2 - $3 " passed, " $2 + $3 " failed" }'
exit $rc
