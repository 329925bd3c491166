#!/usr/bin/env bash
# Makes throw-away certificates for the self host in the folder given (default: certificates):
# a CA (ca.crt), a server certificate for localhost (server.p12) and a client certificate
# (client.p12, client.crt + client.key), PKCS#12 with the legacy algorithms that Mono reads.
#   bash SelfHost/make-certificates.sh DIR [PASSWORD]
set -euo pipefail
dir=${1:-certificates}
password=${2:-test}
mkdir -p "$dir" && cd "$dir"
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=SelfHost Test CA" -keyout ca.key -out ca.crt 2>/dev/null
for name in server client; do
    if [ $name = server ]; then
        subject=/CN=localhost; extensions="subjectAltName=DNS:localhost\nextendedKeyUsage=serverAuth"
    else
        subject=/CN=testuser; extensions="extendedKeyUsage=clientAuth"
    fi
    openssl req -newkey rsa:2048 -nodes -subj "$subject" -keyout $name.key -out $name.csr 2>/dev/null
    openssl x509 -req -in $name.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 30 -out $name.crt \
        -extfile <(printf "$extensions\n") 2>/dev/null
    openssl pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 \
        -in $name.crt -inkey $name.key -passout "pass:$password" -out $name.p12
done
