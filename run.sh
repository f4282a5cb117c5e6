#!/usr/bin/env bash
# bash run.sh：安装所缺软件、启动 MariaDB、建库、构建并在 http://127.0.0.1:8080/ 提供站点，直到停止
# bash run.sh test：同样准备后在后台启动站点，运行 dotnet test，再停止所启动的服务
set -e
cd "$(dirname "$0")"
packages="mono-devel mono-fastcgi-server4 nginx-light mariadb-server"
if ! dpkg -s $packages >/dev/null 2>&1; then
  apt-get update
  apt-get install -y $packages
fi
service mariadb start
mysql -e "CREATE DATABASE IF NOT EXISTS quasalia CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'quasalia'@'localhost' IDENTIFIED BY 'quasalia';
  GRANT ALL ON quasalia.* TO 'quasalia'@'localhost';"
mysql quasalia < db/schema.sql
dotnet build lib -c Release -o src/Bin
mkdir -p run
nginx -p "$PWD" -c conf/nginx.conf
trap 'nginx -p "$PWD" -c conf/nginx.conf -s stop; kill $site 2>/dev/null' EXIT
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
site=$!
if [ "$1" != test ]; then
  wait $site
  exit
fi
for i in $(seq 60); do
  curl -sf -o /dev/null http://127.0.0.1:8080/Login.aspx && break
  sleep 1
done
dotnet test tests
