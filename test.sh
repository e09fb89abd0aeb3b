#!/usr/bin/env bash
# Baut Bibliothek, Stand-ins und Tests und führt die xunit-Tests unter mono aus.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Gartetix.GartetixX.Data.Tests/Gartetix.GartetixX.Data.Tests.csproj -c Release -nologo -v q
runner="$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3" -path '*net48*' -name xunit.console.exe | head -1)"
# eigenes HOME je Lauf: AdminSettings liegt in der Registry, die mono unter $HOME/.mono ablegt
HOME="$(mktemp -d)" xvfb-run -a mono "$runner" tests/Gartetix.GartetixX.Data.Tests/bin/Release/net48/Gartetix.GartetixX.Data.Tests.dll -parallel none "$@"
