/*
 * Holds an Outlook COM Folder so other code can pass it around as a FolderAccessor.
 */
using Microsoft.Office.Interop.Outlook;

namespace AgentOutlookAddIn.ComAccessors
{
    /// <summary>
    /// Outlook Folder COM Wrapper
    /// </summary>
    public class FolderAccessor
    {

        public Folder OutlookFolder { get; set; }

        public FolderAccessor(Folder _folder)
        {
            OutlookFolder = _folder;
        }
    }
}
