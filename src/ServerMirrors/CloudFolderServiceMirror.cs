using System;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerEvents.Events;

namespace AgentOutlookAddIn.ServerMirrors
{
    //Notes: because it's read only, we don't need serverTransaction or events to sync to the server
    internal class CloudFolderServiceMirror : CloudFolderService
    {
        readonly ServerMirrors.ServerCommunicationImpl serverCommunication;
        readonly ServerType serverType;

        //Holds all connections to the server events
        public CloudFolderServiceMirror(ServerMirrors.ServerCommunicationImpl serverCommunication, ServerType serverType) :
            base()
        {
            this.serverCommunication = serverCommunication;
            this.serverType = serverType;

            EventSubscribedServices.HandleSubscribedServicesChanged += new EventSubscribedServices.EventHandler(this.EventSubscribedServices_Changed);
            this.serverType.Changed += new ServerType.EventHandler(ServerType_Changed);
        }

        /// <summary>
        /// Only read from the server the folder service if we are on portal mode - 
        /// we need it to perform the sharing, (portal mode = full rest api, desktop mode = limited rest api)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServerType_Changed(object sender, EventArgs e)
        {
            // Reading the folder service needs the full API, so in other modes the state stays as
            // it was.
            if (serverType.TheMode == ServerType.Mode.portal)
            {
                CloudFolderService cloud = serverCommunication.GetCloudFolderService();
                CurrentState = cloud.CurrentState;
                OnChange();
            }
        }

        private void EventSubscribedServices_Changed(object sender, EventArgsDeserializable<CloudFolderService> e)
        {
            // Takes only the state, not the object, so subscribers to this mirror stay attached.
            this.CurrentState = e.TheObject.CurrentState; //fill your object for following checks
            this.OnChange();
        }
    }
}
