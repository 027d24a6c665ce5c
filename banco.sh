#!/usr/bin/env bash
# Installs PostgreSQL 15 from Debian's packages when it is missing, starts it on 127.0.0.1 only,
# creates the user that the app connects with and, when it does not exist yet, the database
# (restaurante, or the name given as $1) loaded from src/BaseDeDados/esquema.sql.
set -euo pipefail
cd "$(dirname "$0")"
banco="${1:-restaurante}"
usuario=garcom
senha=garcom

if [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql-15
fi
[ -d /etc/postgresql/15/main ] || pg_createcluster 15 main
conf=/etc/postgresql/15/main/conf.d/restaurante.conf
if [ ! -f $conf ]; then
    echo "listen_addresses = '127.0.0.1'" > $conf
    pg_ctlcluster 15 main stop >/dev/null 2>&1 || true
fi
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start

# SQL reads the values as psql variables (:'nome' quotes a value, :"nome" a name).
sql() { runuser -u postgres -- psql -qtA -v usuario="$usuario" -v senha="$senha" -v banco="$banco" <<< "$1"; }
if [ -z "$(sql "SELECT 1 FROM pg_roles WHERE rolname = :'usuario'")" ]; then
    sql "CREATE ROLE :\"usuario\" LOGIN PASSWORD :'senha'"
fi
if [ -z "$(sql "SELECT 1 FROM pg_database WHERE datname = :'banco'")" ]; then
    runuser -u postgres -- createdb -O "$usuario" "$banco"
    PGPASSWORD=$senha psql -h 127.0.0.1 -U "$usuario" -d "$banco" -v ON_ERROR_STOP=1 -q -f src/BaseDeDados/esquema.sql
    echo "banco $banco criado"
fi
echo "PostgreSQL em 127.0.0.1:5432, banco $banco"
