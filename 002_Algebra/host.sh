#!/bin/bash
# Serves Algebra in the foreground: ASP.NET under fastcgi-mono-server4, behind nginx on 127.0.0.1:${PORT:-8091}.
cd "$(dirname "$0")"
t=/tmp/algebra-nginx
mkdir -p $t
sed "s|PORT|${PORT:-8091}|; s|ROOT|$PWD|" nginx.conf > $t/nginx.conf
fastcgi-mono-server4 /applications=/:$PWD/ /socket=tcp:127.0.0.1:9091 &
nginx -p $t/ -c $t/nginx.conf &
trap 'kill $(jobs -p)' EXIT
wait
