#!/usr/bin/env bash
# Builds every part and runs the tests under Mono and Xvfb; ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
dotnet build Modules.slnx -nologo -v q || exit 1
runner="$(dotnet nuget locals global-packages -l | sed "s/^global-packages: //")xunit.runner.console/2.9.3/tools/net472"
out=tests/bin/Debug/net48
export MONO_IOMAP=all
# a crash prints its message and managed stack, not a debugger's dump of every thread
export MONO_DEBUG=no-gdb-backtrace
# the runner runs from the build output, so that the program's start-up folder (its config file, doc) is there;
# -noappdomain: no test domain is unloaded at the end, which Mono can time out on, losing the results
cp -n "$runner"/* "$out"/
# A run that ends without results (Mono's runtime crashed, or the run hung past 15 minutes) is run once more;
# a test that fails is never run again. A hung run gets SIGQUIT first, on which Mono writes every thread's
# stack to run.log; the script then names the test that did not finish and shows its thread's stack.
for attempt in 1 2; do
  rm -f "$out/results.xml"
  timeout -s QUIT -k 30 900 xvfb-run -a mono --debug "$out/xunit.console.exe" "$out/Tests.exe" -noshadow -noappdomain -verbose -xml "$out/results.xml" "$@" > "$out/run.log" 2>&1
  status=$?
  grep -av -e '\[STARTING\]$' -e '\[FINISHED\] Time:' -e '^"' -e '^  at ' "$out/run.log"
  [ -f "$out/results.xml" ] && break
  echo "Run $attempt ended without results (exit code $status) in:"
  grep -ao '[^ ]* \[STARTING\]$' "$out/run.log" | cut -d' ' -f1 | grep -vxF -f <(grep -ao '[^ ]* \[FINISHED\]' "$out/run.log" | cut -d' ' -f1)
  awk -v RS= '/^"/ && / Tests\./' "$out/run.log" | head -25
done
if [ -f "$out/results.xml" ]; then
  total=$(grep -o 'total="[0-9]*"' "$out/results.xml" | head -1 | grep -o '[0-9]*')
  failed=$(grep -o 'failed="[0-9]*"' "$out/results.xml" | head -1 | grep -o '[0-9]*')
  errors=$(grep -o 'errors="[0-9]*"' "$out/results.xml" | head -1 | grep -o '[0-9]*')
  skipped=$(grep -o 'skipped="[0-9]*"' "$out/results.xml" | head -1 | grep -o '[0-9]*')
  failed=$((failed + errors))
  echo "$((total - failed - skipped)) passed, $failed failed"
else
  echo "0 passed, 1 failed"
  status=1
fi
exit $status
