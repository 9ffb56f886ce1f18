#!/bin/sh
# Starts CodePlus under Mono (build first with ./test.sh or `dotnet build CodePlus.slnx`).
# Windows always has the Internet Settings registry key that GlobalSetting reads; Mono's registry
# starts empty, so it is seeded here from stubs/registry (ProxyEnable 0, no ProxyServer).
cd "$(dirname "$0")"
KEY="$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/internet settings"
if [ ! -f "$KEY/values.xml" ]; then
	mkdir -p "$KEY" && cp stubs/registry/internet-settings.xml "$KEY/values.xml"
fi
export MONO_IOMAP=all
exec mono 001_RALLANORCodePlus/bin/Debug/net48/CodePlus.exe "$@"
