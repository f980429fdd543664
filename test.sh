#!/usr/bin/env bash
# Installs what a new Debian machine lacks (Mono, Windows Forms for Mono, Xvfb), builds the
# library and its tests, runs the tests under Mono (with Xvfb for the dialog tests) and prints
# "N passed, N failed" alone on its last line.
set -u
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || [ ! -f /usr/lib/mono/4.5/System.Windows.Forms.dll ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq \
    mono-devel libmono-system-windows-forms4.0-cil xvfb xauth >/dev/null || exit 1
fi
dotnet build tests/BellaVia.Tests.csproj -c Release -v q -nologo || exit 1
out=tests/bin/Release/net48
runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
export MONO_IOMAP=all
rm -f "$out/results.xml"
xvfb-run -a mono "$runner" "$out/BellaVia.Tests.dll" -noshadow -xml "$out/results.xml"
rc=$?
count() { grep -o "$1=\"[0-9]*\"" "$out/results.xml" 2>/dev/null | head -1 | tr -dc 0-9; }
total=$(count total); failed=$(count failed); errors=$(count errors); skipped=$(count skipped)
echo "$(( ${total:-0} - ${failed:-0} - ${skipped:-0} )) passed, $(( ${failed:-0} + ${errors:-0} )) failed"
exit $rc
