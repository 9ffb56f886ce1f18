#!/bin/bash
# Starts the ASP.NET host: Debian's fastcgi-mono-server4 behind nginx on 127.0.0.1:${WEB_PORT:-8080},
# serving the online service stand-in (stubs/CodePlusService) at / and the web controls example
# (examples/WebControlsExample) at /webcontrols, and Debian's tinyproxy on 127.0.0.1:${PROXY_PORT:-8888}
# for Settings' proxy test. "start.sh stop" stops them.
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
RUN=${WEB_RUN:-/tmp/codeplus-web}
PORT=${WEB_PORT:-8080}
FASTCGI=${WEB_FASTCGI_PORT:-9000}
PROXY=${PROXY_PORT:-8888}
if [ -f "$RUN/nginx.pid" ]; then kill "$(cat "$RUN/nginx.pid")" 2>/dev/null; fi
if [ -f "$RUN/fastcgi.pid" ]; then kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null; fi
if [ -f "$RUN/tinyproxy.pid" ]; then kill "$(cat "$RUN/tinyproxy.pid")" 2>/dev/null; fi
[ "$1" = stop ] && exit 0
mkdir -p "$RUN" "$ROOT/examples/WebControlsExample/bin"
cp "$ROOT"/RallaNor.Web.UI.WebControls/bin/Debug/net48/*.dll "$ROOT/examples/WebControlsExample/bin/"
for f in nginx tinyproxy; do
	sed -e "s#@ROOT@#$ROOT#g" -e "s#@RUN@#$RUN#g" -e "s#@PORT@#$PORT#g" -e "s#@FASTCGI@#$FASTCGI#g" \
		-e "s#@PROXY@#$PROXY#g" "$ROOT/stubs/web/$f.conf.in" > "$RUN/$f.conf"
done
tinyproxy -c "$RUN/tinyproxy.conf"
MONO_IOMAP=all fastcgi-mono-server4 /socket=tcp:127.0.0.1:$FASTCGI \
	/applications=/:"$ROOT/stubs/CodePlusService",/webcontrols:"$ROOT/examples/WebControlsExample" \
	> "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf"
for i in $(seq 100); do
	curl -s -o /dev/null "http://127.0.0.1:$PORT/services/codeplus.asmx" && break
	sleep 0.3
done
