#!/usr/bin/env bash
# Test certificates, not real ones: puts the stand-in user certificate "FISKAL 1" (with its key)
# into the current user's Mono My store, and the CIS stand-in's signing certificate into Trust.
set -e
cd "$(dirname "$0")/certs"
certmgr -importKey -c -p fiskal My fiskal1.p12 > /dev/null
certmgr -add -c My fiskal1.cer > /dev/null
certmgr -add -c Trust cis-stub.cer > /dev/null
