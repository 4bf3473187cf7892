#!/usr/bin/env bash
# Starts MariaDB if it is not running, loads db/schema.sql, builds, and runs both test suites;
# exits non-zero on any failure. Run as root: the schema is loaded through MariaDB's root account.
set -euo pipefail
cd "$(dirname "$0")"
mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql < db/schema.sql
dotnet build 003_nUnit/NUnitTests.csproj
(cd 003_nUnit/bin/Debug/net48 && nunit-console -nologo -noresult NUnitTests.dll)
dotnet test 004_nUnit/MSTestTests.csproj
