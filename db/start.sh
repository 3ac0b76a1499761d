#!/usr/bin/env bash
# Installs MariaDB where it is missing, starts it where it is not running, and creates and loads the
# database that Telnotra.Data needs (database and user telnotra on localhost). Safe to run again.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    service mariadb start
fi

mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS telnotra;
CREATE USER IF NOT EXISTS 'telnotra'@'localhost' IDENTIFIED BY 'telnotra';
GRANT ALL PRIVILEGES ON telnotra.* TO 'telnotra'@'localhost';
SQL

mariadb telnotra < schema.sql
