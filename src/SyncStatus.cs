/*
 * Describes a file's sync state as a status plus an error kind. A new instance starts as SYNCING
 * with NO_ERROR until a caller sets other values.
 */
namespace AgentOutlookAddIn
{
    public class SyncStatus
    {
        public StatusEnum Status { get; set; }
        public ErrorEnum Error { get; set; }

        public SyncStatus()
        {
            Status = StatusEnum.SYNCING;
            Error = ErrorEnum.NO_ERROR;
        }

        public enum ErrorEnum
        {
            NO_ERROR, OUT_OF_QUOTA, READ_ONLY, REJECTED_BY_POLICY
        }

        public enum StatusEnum
        {
            SYNCED, SYNCING, NONE, ERROR
        }
    }
}
