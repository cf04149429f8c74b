// Stand-in for the Add-in Express runtime (AddinExpress.MSO): the module, ribbon controls and
// Outlook event classes that the add-in uses, with the members it calls. Nothing is registered
// with Office and nothing is raised by itself: the host (stubs/OutlookHost) raises each event
// through the Raise methods.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public enum ADXOfficeHostApp { ohaOutlook }
    public enum ADXRibbons { msrOutlookMailCompose }
    public enum ADXRibbonXControlSize { RibbonControlSizeRegular, RibbonControlSizeLarge }
    public enum ADXRibbonControlPropertyType { Enabled, Visible, Caption, Image }
    public enum ADXOlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderDrafts = 16 }

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);
    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);

    public interface IRibbonControl
    {
        object Context { get; }
        string Id { get; }
    }

    public class ADXAddinModule : Component
    {
        public static ADXAddinModule CurrentInstance { get; private set; }
        public object HostApplication { get; set; }
        public string AddinName { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public event ADXEvents_EventHandler AddinStartupComplete;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls()
        {
        }

        /// <summary>
        /// The body is empty in this stub, so nothing is registered. Add-in Express registers the
        /// add-in with Office here.
        /// </summary>
        public static void ADXRegister(Type t)
        {
        }

        /// <summary>
        /// The body is empty in this stub, so nothing is unregistered. Add-in Express removes the
        /// add-in's registration with Office.
        /// </summary>
        public static void ADXUnregister(Type t)
        {
        }

        public void RaiseAddinStartupComplete()
        {
            if (AddinStartupComplete != null) AddinStartupComplete(this, EventArgs.Empty);
        }
    }

    public abstract class ADXRibbonControl : Component
    {
        protected ADXRibbonControl(IContainer container)
        {
            Visible = true;
            if (container != null) container.Add(this);
        }

        public string Id { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public abstract class ADXRibbonImageControl : ADXRibbonControl
    {
        protected ADXRibbonImageControl(IContainer container) : base(container)
        {
            Image = -1;
        }

        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
            Controls = new List<ADXRibbonControl>();
        }

        public string IdMso { get; set; }
        public List<ADXRibbonControl> Controls { get; private set; }
        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        public object RaisePropertyChanging(ADXRibbonControlPropertyType type, object context, object value)
        {
            var e = new ADXRibbonPropertyChangingEventArgs(type, context, value);
            if (PropertyChanging != null) PropertyChanging(this, e);
            return e.Value;
        }
    }

    public class ADXRibbonGroup : ADXRibbonImageControl
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
            Controls = new List<ADXRibbonControl>();
        }

        public List<ADXRibbonControl> Controls { get; private set; }
    }

    public class ADXRibbonMenu : ADXRibbonImageControl
    {
        public ADXRibbonMenu(IContainer container) : base(container)
        {
            Controls = new List<ADXRibbonControl>();
        }

        public List<ADXRibbonControl> Controls { get; private set; }
    }

    public class ADXRibbonMenuSeparator : ADXRibbonControl
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonButton : ADXRibbonImageControl
    {
        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        public event ADXRibbonOnAction_EventHandler OnClick;

        public void RaiseClick(object context)
        {
            if (OnClick != null) OnClick(this, new RibbonControl(Id, context), false);
        }

        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, object context)
            {
                Id = id;
                Context = context;
            }

            public object Context { get; private set; }
            public string Id { get; private set; }
        }
    }

    public class ADXRibbonPropertyChangingEventArgs : EventArgs
    {
        public ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType propertyType, object context, object value)
        {
            PropertyType = propertyType;
            Context = context;
            Value = value;
        }

        public ADXRibbonControlPropertyType PropertyType { get; private set; }
        public object Context { get; private set; }
        public object Value { get; set; }
    }

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public ADXOlItemSendEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
        public bool Cancel { get; set; }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public event ADXOlInspector_EventHandler InspectorActivate;
        public event ADXOlInspector_EventHandler InspectorClose;
        public event ADXOlItemSend_EventHandler ItemSend;
        public event ADXOlExplorer_EventHandler ExplorerActivate;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event ADXOlExplorer_EventHandler ExplorerClose;

        public void RaiseInspectorActivate(object inspector, string folderName)
        {
            if (InspectorActivate != null) InspectorActivate(this, inspector, folderName);
        }

        public void RaiseInspectorClose(object inspector, string folderName)
        {
            if (InspectorClose != null) InspectorClose(this, inspector, folderName);
        }

        /// <summary>
        /// Returns whether a handler cancelled the send.
        /// </summary>
        public bool RaiseItemSend(object item)
        {
            var e = new ADXOlItemSendEventArgs(item);
            if (ItemSend != null) ItemSend(this, e);
            return e.Cancel;
        }

        public void RaiseExplorerActivate(object explorer)
        {
            if (ExplorerActivate != null) ExplorerActivate(this, explorer);
        }

        public void RaiseExplorerSelectionChange(object explorer)
        {
            if (ExplorerSelectionChange != null) ExplorerSelectionChange(this, explorer);
        }

        public void RaiseExplorerClose(object explorer)
        {
            if (ExplorerClose != null) ExplorerClose(this, explorer);
        }
    }

    /// <summary>
    /// Events of one Outlook item. ConnectTo moves the class to another item; the host raises the
    /// events of an item on every class connected to it.
    /// </summary>
    public abstract class ADXOutlookItemEvents
    {
        private static readonly List<ADXOutlookItemEvents> connected = new List<ADXOutlookItemEvents>();

        protected ADXOutlookItemEvents(ADXAddinModule module)
        {
        }

        public object ItemObj { get; private set; }

        /// <summary>
        /// In this stub ConnectTo only records the item and adds this instance to a static list,
        /// ignoring eventClassReleasesComObject. Add-in Express connects to the events of the COM
        /// item instead.
        /// </summary>
        public void ConnectTo(object item, bool eventClassReleasesComObject)
        {
            lock (connected)
            {
                ItemObj = item;
                if (!connected.Contains(this)) connected.Add(this);
            }
        }

        public abstract void ProcessAttachmentAdd(object attachment);

        public static void RaiseAttachmentAdd(object item, object attachment)
        {
            foreach (var events in ConnectedTo(item)) events.ProcessAttachmentAdd(attachment);
        }

        private static List<ADXOutlookItemEvents> ConnectedTo(object item)
        {
            lock (connected)
            {
                return connected.FindAll(x => ReferenceEquals(x.ItemObj, item));
            }
        }
    }

    /// <summary>
    /// Events of the items of one default folder.
    /// </summary>
    public abstract class ADXOutlookItemsEvents
    {
        private static readonly List<ADXOutlookItemsEvents> connected = new List<ADXOutlookItemsEvents>();

        protected ADXOutlookItemsEvents(ADXAddinModule module)
        {
        }

        public ADXOlDefaultFolders FolderType { get; private set; }

        /// <summary>
        /// In this stub ConnectTo only records the folder kind and ignores
        /// eventClassReleasesComObject. Add-in Express connects to the events of the folder's Items
        /// collection.
        /// </summary>
        public void ConnectTo(ADXOlDefaultFolders folder, bool eventClassReleasesComObject)
        {
            lock (connected)
            {
                FolderType = folder;
                if (!connected.Contains(this)) connected.Add(this);
            }
        }

        public abstract void ProcessItemMove(object item);

        public static void RaiseItemMove(ADXOlDefaultFolders folder, object item)
        {
            List<ADXOutlookItemsEvents> targets;
            lock (connected)
            {
                targets = connected.FindAll(x => x.FolderType == folder);
            }
            foreach (var events in targets) events.ProcessItemMove(item);
        }
    }
}
