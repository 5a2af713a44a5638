#!/usr/bin/env bash
# Runs CMD... beside stubs/SqlServer, the SQL Server stand-in serving DurationClient/test1.sql on
# 127.0.0.1:1433, with Windows sign-in from a Kerberos realm of Debian's krb5 packages on loopback,
# set up in a temporary folder. Exits with CMD's status.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build --nologo -v q
dir=$(mktemp -d)
trap 'kill $server $(cat "$dir/kdc.pid") 2>/dev/null; rm -rf "$dir"' EXIT
realm=SECURITY.TEST port=18088 server=
cat > "$dir/krb5.conf" <<CONF
[libdefaults]
	default_realm = $realm
	dns_canonicalize_hostname = false
	rdns = false
[realms]
	$realm = {
		kdc = 127.0.0.1:$port
		database_name = $dir/principal
		key_stash_file = $dir/stash
		kdc_ports = $port
		kdc_tcp_ports = $port
	}
CONF
export KRB5_CONFIG=$dir/krb5.conf KRB5_KDC_PROFILE=$dir/krb5.conf KRB5CCNAME=FILE:$dir/ccache
kdb5_util create -s -r $realm -P pw >/dev/null
kadmin.local -r $realm -q "addprinc -pw pw $(whoami)" >/dev/null 2>&1
kadmin.local -r $realm -q "addprinc -randkey MSSQLSvc/localhost" >/dev/null 2>&1
krb5kdc -r $realm -P "$dir/kdc.pid"
echo pw | kinit "$(whoami)" >/dev/null
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe DurationClient/test1.sql &
server=$!
until (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; do kill -0 $server; sleep 0.2; done
set +e
"$@"
