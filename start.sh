#!/bin/bash
# Builds the tree, then serves on 127.0.0.1 until Ctrl-C:
#   the CRM Online stand-in with its sample data  http://127.0.0.1:5555/
#   (or with the data file given as the first argument)
#   the AlvoZa external view service (003)        http://127.0.0.1:8080/AlvoZa/ViewService.svc
#   its configuration page                        http://127.0.0.1:8080/AlvoZa/Default.aspx
#   the Ixrelor view proxy service (002)          http://127.0.0.1:8080/Ixrelor/ViewService.svc
# The web applications run under Mono's ASP.NET host, fastcgi-mono-server4 behind nginx.
set -e
cd "$(dirname "$0")"
root=$PWD
export MONO_IOMAP=all MONO_ASPNET_INHIBIT_SETTINGSMAP=1
dotnet build CrmViewServices.slnx -nologo -v q
run=$(mktemp -d)
mkdir -p "$run/tmp" "$run/site"
ln -s "$root/003_AlvoZaCrmExternalViewService/src" "$run/site/AlvoZa"
ln -s "$root/002_IxrelorCrmViewProxyService/src" "$run/site/Ixrelor"
cat > "$run/nginx.conf" <<CONF
daemon off; pid $run/nginx.pid; error_log $run/nginx-error.log;
events {}
http { access_log off; client_body_temp_path $run/tmp; fastcgi_temp_path $run/tmp;
  server { listen 127.0.0.1:8080; root $run/site;
    location / { fastcgi_pass 127.0.0.1:9001; include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } } }
CONF
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
mono stubs/CrmOnlineServer/bin/Debug/net48/CrmOnlineServer.exe http://127.0.0.1:5555/ "${1:-stubs/CrmOnlineServer/sample-data.xml}" &
# Mono 6.8 often crashes when it restarts an application (after Web.config changes); the host
# is then started again, as IIS starts a new worker process.
(cd "$run"; trap 'kill $host; exit' TERM; while true; do
    fastcgi-mono-server4 /socket=tcp:127.0.0.1:9001 \
        /applications=/AlvoZa/:"$root/003_AlvoZaCrmExternalViewService/src/",/Ixrelor/:"$root/002_IxrelorCrmViewProxyService/src/" &
    host=$!; wait $host || true
done) &
nginx -c "$run/nginx.conf" &
echo "Serving on http://127.0.0.1:8080/ - press Ctrl-C to stop."
wait
