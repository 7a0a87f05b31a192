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
# The tests run with a temp folder and home of their own: the program's file dialogs show no picture that
# something else left in /tmp (Mono's dialog can hang closing while it makes a thumbnail), and the user's own
# settings and recent projects stay as they were. Where the system allows it they also run in a network of
# their own, so that the remote sync start's fixed port (8000) is free whatever else runs on the machine.
scratch=$(mktemp -d)
trap 'rm -rf "$scratch"' EXIT
export TMPDIR="$scratch" HOME="$scratch/home"
mkdir "$HOME"
netns=()
unshare -n ip link set lo up 2>/dev/null && netns=(unshare -n sh -c 'ip link set lo up && exec "$@"' sh)
# Each test class runs in a Mono of its own, so no window, thread or finalizer that one class leaves behind
# reaches another. A class whose run ends without results (Mono's runtime crashed, or the run hung past
# 15 minutes) is run once more; a test that fails is never run again. A hung run gets SIGQUIT first, on
# which Mono writes every thread's stack to the class's log; the script then names the test that did not
# finish and shows its thread's stack.
# Arguments (such as -method Tests.GpsTest.TsipStuffedSplitAndCorruptPackets) choose the tests of one run instead.
# the first count of this name (the assembly's) in a results file
count() { grep -o "$1=\"[0-9]*\"" "$xml" | head -1 | grep -o '[0-9]*'; }
passed=0 failed=0 status=0
classes=$(grep -ho '^    public class [A-Za-z0-9]*Test$' tests/*.cs | awk '{print $3}')
[ $# -gt 0 ] && classes=Selected
for class in $classes; do
  log="$out/$class.log" xml="$out/$class.xml"
  filter=(-class "Tests.$class")
  [ $# -gt 0 ] && filter=("$@")
  for attempt in 1 2; do
    rm -f "$xml"
    timeout -s QUIT -k 30 900 "${netns[@]}" xvfb-run -a mono --debug "$out/xunit.console.exe" "$out/Tests.exe" -nologo -noshadow -noappdomain -verbose \
      "${filter[@]}" -xml "$xml" > "$log" 2>&1 &
    run=$!
    wait $run
    code=$?
    # timeout leads a process group of its own; what is left in it ends here: a hung runner, which goes on after
    # writing its stacks, and any program that a test started
    [ $code -eq 124 ] && sleep 10
    kill -KILL -- -$run 2>/dev/null
    grep -av -e '\[STARTING\]$' -e '\[FINISHED\] Time:' -e '^"' -e '^  at ' -e '  Discover' -e '^  Starting:' -e '^  Finished:' \
      -e '^=== TEST EXECUTION SUMMARY ===$' -e '^   Tests  Total:' -e '^\s*$' "$log"
    [ -f "$xml" ] && break
    echo "$class: run $attempt ended without results (exit code $code) in:"
    grep -ao '[^ ]* \[STARTING\]$' "$log" | cut -d' ' -f1 | grep -vxF -f <(grep -ao '[^ ]* \[FINISHED\]' "$log" | cut -d' ' -f1)
    awk -v RS= '/^"/ && / Tests\./' "$log" | head -25
  done
  if [ -f "$xml" ]; then
    total=$(count total) bad=$(( $(count failed) + $(count errors) )) skipped=$(count skipped)
    echo "$class: $((total - bad - skipped)) passed, $bad failed"
    passed=$((passed + total - bad - skipped)) failed=$((failed + bad))
    [ "$code" -ne 0 ] && status=$code
  else
    failed=$((failed + 1)) status=1
  fi
done
echo "$passed passed, $failed failed"
exit $status
