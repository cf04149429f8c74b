/*
 * Holds one sync status read from the server, along with a localized description and an Ok flag
 * that separates working states from failed ones. Deserialize parses the value by enum name; on
 * failure it sets the status to NotInitialized and rethrows. Changed fires only through OnChange,
 * so callers decide when to notify.
 */
using AgentOutlookAddIn.Resources;
using AgentOutlookAddIn.ServerEvents;

namespace AgentOutlookAddIn.NetworkObjects
{
    public class SyncStatus : IDeserializable
    {
        /// <summary>
        /// Members are numbered from zero in declaration order, which is how numeric text passed to
        /// Enum.Parse maps onto them.
        /// </summary>
        public enum StatusEnum {
            Off,
            NotInitialized,
            InitializingConnection,
            ConnectingFolders,
            Connected,
            ClocksOutOfSync,
            ConnectionFailed,
            InternalError,
            InvalidConfiguration,
            VolumeUnavailable,
            NoFolder,
            DisconnectedPortal,
            ServiceUnavailable,
            Unlicensed,
            //new statuses
            Synced,
            Syncing,
            Scanning,
            UpgradingDataBase,
            // global states
	        OutOfQuota, 
	        RejectedByPolicy,
	        // per file states
		    FailedFilesInReadOnlyFolder,
            ShouldSupportWinNtAcl
        };
 
        public delegate void EventHandler(object sender, System.EventArgs e);
        public event EventHandler Changed;        
        
        public override string ToString()
        {
            // Every named status has its own localized text; only a value outside the enum, such
            // as one parsed from the number 99, reaches the UNKNOWN default.
            switch (this.Status)
            {
                case StatusEnum.Off:
                    return LocaleLanguage.SYNCISOFF;
                case StatusEnum.NotInitialized:
                    return LocaleLanguage.NOTINITIALIZED;
                case StatusEnum.InitializingConnection:
                    return LocaleLanguage.INITIALIZINGCONNECTION;
                case StatusEnum.ConnectingFolders:
                    return LocaleLanguage.CONNECTINGFOLDERS;
                case StatusEnum.Connected:
                    return LocaleLanguage.CONNECTED;
                case StatusEnum.ClocksOutOfSync:
                    return LocaleLanguage.CLOCKSOUTOFSYNC;
                case StatusEnum.ConnectionFailed:
                    return LocaleLanguage.CONNECTIONFAILED;
                case StatusEnum.InternalError:
                    return LocaleLanguage.INTERNALERROR;
                case StatusEnum.InvalidConfiguration:
                    return LocaleLanguage.INVALIDCONFIGURATION;
                case StatusEnum.VolumeUnavailable:
                    return LocaleLanguage.VOLUMEUNAVAILABLE;
                case StatusEnum.NoFolder:
                    return LocaleLanguage.NOFOLDER;
                case StatusEnum.DisconnectedPortal:
                    return LocaleLanguage.DISCONNECTEDPORTAL;
                case StatusEnum.ServiceUnavailable:
                    return LocaleLanguage.SERVICEUNAVAILABLE;
                case StatusEnum.Unlicensed:
                    return LocaleLanguage.UNLICENSED;
                case StatusEnum.Scanning:
                    return LocaleLanguage.SCANNING;
                case StatusEnum.Synced:
                    return LocaleLanguage.SYNCED;
                case StatusEnum.Syncing:
                    return LocaleLanguage.SYNCING;
                case StatusEnum.UpgradingDataBase:
                    return LocaleLanguage.UPGRADINGDATABASE;
                case StatusEnum.OutOfQuota:
                    return LocaleLanguage.OUTOFQUOTA;
                case StatusEnum.RejectedByPolicy:
                    return LocaleLanguage.REJECTEDBYPOLICY;
                case StatusEnum.FailedFilesInReadOnlyFolder:
                    return LocaleLanguage.FAILEDFILESINREADONLYFOLDER;
                case StatusEnum.ShouldSupportWinNtAcl:
                    return LocaleLanguage.ACLS_NOT_SUPPORTED_FOR_SYNC;
                default:
                    return LocaleLanguage.UNKNOWN;
            }
        }

        public StatusEnum Status
        {
            get;
            set;
        }

        /// <summary>
        /// True for the connecting, connected and syncing phases, and also for the quota, policy,
        /// ACL and read-only-folder states. Off, NotInitialized, ClocksOutOfSync, ConnectionFailed,
        /// InternalError, InvalidConfiguration, VolumeUnavailable, NoFolder, DisconnectedPortal,
        /// ServiceUnavailable and Unlicensed give false, as does any undefined value.
        /// </summary>
        public bool Ok
        {
            get {
                return this.Status == StatusEnum.InitializingConnection ||
                    this.Status == StatusEnum.ConnectingFolders ||
                    this.Status == StatusEnum.Connected ||
                    this.Status == StatusEnum.Synced ||
                    this.Status == StatusEnum.Syncing ||
                    this.Status == StatusEnum.Scanning ||
                    this.Status == StatusEnum.UpgradingDataBase ||
                    this.Status == StatusEnum.OutOfQuota ||
                    this.Status == StatusEnum.RejectedByPolicy || 
                    this.Status == StatusEnum.ShouldSupportWinNtAcl ||
                    this.Status == StatusEnum.FailedFilesInReadOnlyFolder;
            }
        }

        public void Deserialize(System.Xml.Linq.XElement element)
        {
            try
            {
                // Enum.Parse is case-sensitive here, so "connected" fails while "Connected"
                // succeeds; numeric text is accepted even when it names no member.
                this.Status = (StatusEnum)System.Enum.Parse(typeof(StatusEnum), DataSetParser.GetVal(element));
            }
            catch (System.ArgumentException e)
            {
                // The status is reset before rethrowing, so a failed read never keeps the previous
                // state; a null value also lands here because ArgumentNullException derives from
                // ArgumentException.
                this.Status = StatusEnum.NotInitialized;
                throw e;
            }
        }

        public virtual void OnChange()
        {
            if (Changed != null) Changed(this, new System.EventArgs());
        }
    }
}
