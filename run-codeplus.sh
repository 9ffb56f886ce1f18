#!/bin/sh
# Starts CodePlus under Mono (build first with ./test.sh or `dotnet build CodePlus.slnx`).
cd "$(dirname "$0")"
stubs/registry/seed.sh
export MONO_IOMAP=all
exec mono RALLANOR.CodePlus/bin/Debug/net48/CodePlus.exe "$@"
