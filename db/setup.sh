#!/usr/bin/env bash
# Installs PostgreSQL from Debian when it is missing, starts the cluster, (re)creates the role and the
# database that src/BrariVan.config names and applies db/schema.sql. Run as root.
set -euo pipefail
cd "$(dirname "$0")/.."

connection=$(sed -n 's/.*Name="ConnectionString" Value="\([^"]*\)".*/\1/p' src/BrariVan.config)
setting() { echo "$connection" | tr ';' '\n' | sed -n "s/^$1=//p"; }
database=$(setting Database); user=$(setting Username); password=$(setting Password); port=$(setting Port)

if ! ls /etc/postgresql/*/main >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi

version=$(ls /etc/postgresql | sort -n | tail -n 1)
pg_ctlcluster "$version" main status >/dev/null || pg_ctlcluster "$version" main start
until pg_isready -q -h localhost -p "$port"; do sleep 1; done

as_postgres() { runuser -u postgres -- psql -p "$port" -v ON_ERROR_STOP=1 -q "$@"; }
as_postgres -c "DROP DATABASE IF EXISTS $database WITH (FORCE)"
as_postgres -c "DO \$\$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = '$user') THEN CREATE ROLE $user LOGIN; END IF;
    ALTER ROLE $user PASSWORD '$password';
END \$\$"
as_postgres -c "CREATE DATABASE $database OWNER $user"
PGPASSWORD="$password" psql -h localhost -p "$port" -U "$user" -d "$database" -v ON_ERROR_STOP=1 -q -f db/schema.sql
echo "Database $database ready on localhost:$port"
