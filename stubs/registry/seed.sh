#!/bin/sh
# Windows always has HKCU\Software\Microsoft\Windows\CurrentVersion\Internet Settings, which
# GlobalSetting reads; Mono's registry starts empty, so the key is seeded from internet-settings.xml.
KEY="$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/internet settings"
if [ ! -f "$KEY/values.xml" ]; then
	mkdir -p "$KEY" && cp "$(dirname "$0")/internet-settings.xml" "$KEY/values.xml"
fi
