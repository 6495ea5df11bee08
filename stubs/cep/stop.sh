#!/usr/bin/env bash
# Stops what stubs/cep/start.sh started (the postal-code service's stand-in), by process id.
exec "$(dirname "$0")/../dotnet-standin.sh" stop cep
