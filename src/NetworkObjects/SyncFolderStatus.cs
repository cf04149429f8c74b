/*
 * Holds a synced folder's status read from XML and turns it into localized text and an Ok flag.
 * Deserialize takes the status attribute, or the element's value when that attribute comes back
 * empty, and parses it as a StatusEnum name. Listeners subscribe to Changed, and OnChange raises
 * it. Nothing in this class calls OnChange, so whoever sets Status decides when listeners hear of
 * it.
 */
using System;
using System.Xml.Linq;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn.NetworkObjects
{
    /// <summary>
    /// status, if the status of the folder has changed, it sends changed commands.
    /// </summary>
    public class SyncFolderStatus : IDeserializable
    {
        /// <summary>
        /// all the errors possible
        /// </summary>
        public enum StatusEnum
        {
            /// <summary>
            /// Default value, set by the constructor and after a failed parse; ToString has no case
            /// for it and returns UNKNOWN.
            /// </summary>
            NotSynced,
            ConnectingFolder,
            Connected,
            NoDiskSpace,
            OutOfQuota,
            FolderDisabled,
            InternalError,
            VolumeUnavailable,
            NoPermission,
            FolderNotExists,
            LocalFolderError,
            FolderOffline,
            MacCaseSensitive,
            RejectedByPolicy,
            FailedFilesInReadOnlyFolder,
            ShouldSupportWinNtAcl
        };

        /// <summary>
        /// I am the EventHandler.
        /// </summary>
        public delegate void EventHandler(object sender, EventArgs e);

        /// <summary>
        /// auto property that holds the folder status
        /// </summary>
        public StatusEnum Status { get; set; }

        /// <summary>
        /// Initializes a new instance of the SyncFolderStatus class.
        /// </summary>
        public SyncFolderStatus()
        {
            // Starting as NotSynced means a status that was never read counts as not Ok.
            Status = StatusEnum.NotSynced;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Every named status except NotSynced has its own text; NotSynced and numeric values
            // outside the enum fall through to UNKNOWN.
            switch (Status)
            {
                case StatusEnum.ConnectingFolder:
                    return LocaleLanguage.CONNECTING_FOLDER;
                case StatusEnum.Connected:
                    return LocaleLanguage.CONNECTED;
                case StatusEnum.NoDiskSpace:
                    return LocaleLanguage.NODISKSPACE;
                case StatusEnum.OutOfQuota:
                    return LocaleLanguage.OUTOFQUOTA;
                case StatusEnum.FolderDisabled:
                    return LocaleLanguage.FOLDERDISABLED;
                case StatusEnum.InternalError:
                    return LocaleLanguage.INTERNALERROR;
                case StatusEnum.VolumeUnavailable:
                    return LocaleLanguage.VOLUMEUNAVAILABLE;
                case StatusEnum.NoPermission:
                    return LocaleLanguage.NOPERMISSION;
                case StatusEnum.FolderNotExists:
                    return LocaleLanguage.FOLDERNOTEXISTS;
                case StatusEnum.LocalFolderError:
                    return LocaleLanguage.LOCALFOLDERERROR;
                case StatusEnum.FolderOffline:
                    return LocaleLanguage.FOLDEROFFLINE;
                case StatusEnum.MacCaseSensitive:
                    return LocaleLanguage.MACCASESENSITIVE;
                case StatusEnum.RejectedByPolicy:
                    return LocaleLanguage.REJECTEDBYPOLICY;
                case StatusEnum.FailedFilesInReadOnlyFolder:
                    return LocaleLanguage.FAILEDFILESINREADONLYFOLDER;
                case StatusEnum.ShouldSupportWinNtAcl:
                    return LocaleLanguage.ACLS_NOT_SUPPORTED_FOR_SYNC;
            }
            return LocaleLanguage.UNKNOWN;
        }

        public bool Ok
        {
            get
            {
                // Five states count as usable: ConnectingFolder, Connected, OutOfQuota,
                // RejectedByPolicy and FailedFilesInReadOnlyFolder; all others, NotSynced
                // included, give false.
                switch (Status)
                {
                    case StatusEnum.ConnectingFolder:
                    case StatusEnum.Connected:
                    case StatusEnum.OutOfQuota:
                    case StatusEnum.RejectedByPolicy:
                    case StatusEnum.FailedFilesInReadOnlyFolder:
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// I am the event Changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Called when status changed.
        /// </summary>
        public virtual void OnChange()
        {
            // Raises only when there are subscribers, since invoking a null event throws.
            if (Changed != null) Changed(this, new EventArgs());
        }

        /// <summary>
        /// Deserializes the SyncFolderStatus object
        /// </summary>
        /// <param name="element">the xml element</param>
        public void Deserialize(XElement element)
        {
            string val;
            // When the status attribute lookup yields an empty string, the element's own value is
            // parsed instead.
            if ((val = DataSetParser.GetValByAtt(element, "status")) == "")
                val = DataSetParser.GetVal(element);
            try
            {
                // Enum.Parse here is case-sensitive and also takes numbers: "2" gives Connected,
                // and "99" parses to an unnamed value that ToString shows as UNKNOWN.
                Status = (StatusEnum)Enum.Parse(typeof(StatusEnum), val);
            }
            catch (ArgumentException e)
            {
                // An unknown name resets Status to NotSynced before the ArgumentException goes on
                // to the caller.
                Status = StatusEnum.NotSynced;
                throw e;
            }
        }
    }
}
