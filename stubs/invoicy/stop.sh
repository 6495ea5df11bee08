#!/usr/bin/env bash
# Stops what stubs/invoicy/start.sh started, by process id.
exec "$(dirname "$0")/../dotnet-standin.sh" stop invoicy
