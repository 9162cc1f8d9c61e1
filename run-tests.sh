#!/usr/bin/env bash
# Builds the solution, then runs the xunit tests under Mono in Xvfb.
# Ends with the line "N passed, N failed"; exits non-zero on a build error or a failed test.
set -u
cd "$(dirname "$0")"
if ! dotnet build TalvaRel.sln -c Release -nologo -v q -clp:ErrorsOnly; then
  echo "0 passed, 1 failed"; exit 1
fi
pkgs=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
runner="${pkgs%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
[ -f "$runner" ] || { echo "no $runner: restore the test project first"; echo "0 passed, 1 failed"; exit 2; }
xml=$(mktemp --suffix=.xml); rm -f "$xml"; trap 'rm -f "$xml"' EXIT
export MONO_IOMAP=all
timeout 1800 xvfb-run -a -s "-screen 0 1280x1024x24" \
  mono "$runner" tests/TalvaRel.Tests/bin/Release/net48/TalvaRel.Tests.dll "$@" -parallel none -noshadow -noappdomain -xml "$xml"
rc=$?
if [ -s "$xml" ]; then
  grep -o '<assembly [^>]*>' "$xml" | awk '
    function n(a) { return match($0, " " a "=\"[0-9]+\"") ? substr($0, RSTART + length(a) + 3, RLENGTH - length(a) - 4) + 0 : 0 }
    { p += n("passed"); f += n("failed") + n("errors") }
    END { printf "%d passed, %d failed\n", p, f }'
else
  echo "0 passed, 1 failed"
fi
exit $rc
