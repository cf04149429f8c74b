/*
 * Builds the XML request bodies that the add-in posts to the server. Each request is an obj
 * element holding att elements, and each att wraps either a val text element or a nested obj. A
 * user-defined method call carries type "user-defined", the method name and, optionally, a param
 * attribute holding the parameter object. The Format*Xml helpers combine these low-level builders
 * for each server method, and callers post the ToString of the result.
 */
using System;
using System.Xml.Linq;

namespace AgentOutlookAddIn.Network.DataProtocols
{
    class DataSetBuilder
    {
        /// <summary>
        /// For example, a path p gives obj &gt; att id=type/val user-defined, att id=name/val
        /// getFileSynced, and att id=param holding obj class=FileStatusParams with path p and
        /// isDirectory false.
        /// </summary>
        public static XElement FormatGetFileSyncedXml(string path)
        {
            return FormatUserDefinedMethod("getFileSynced", FormatObject("FileStatusParams",
                                                                         FormatAttributeWithVal("path", path),
                                                                         FormatAttributeWithVal("isDirectory","false")));
        }

        public static XElement FormatAddToSyncXml(string path)
        {
            return FormatUserDefinedMethod("addSpecialFolderToCloudSync", FormatObject("AddSpecialFolderToCloudSyncParam",
                                                                                       FormatAttributeWithVal("path", path),
                                                                                       FormatAttributeWithVal("type", "attachmentsFolder"),
                                                                                       FormatAttributeWithVal("merge","true")));
        }

        public static XElement FormatRegisterEventXml(string cosumerId, string eventId )
        {
            return FormatUserDefinedMethod("registerEvent"
                        , FormatObject("eventRegistrationParam"
                                    , FormatAttributeWithVal("consumerId", cosumerId)
                                    , FormatAttributeWithVal("eventId", eventId)));
        }

        public static XElement FormatRegisterEventCloudSync(string cosumerId, string eventId, string path)
        {
            return FormatUserDefinedMethod("registerEvent"
                        , FormatObject("eventRegistrationParam"
                                    , FormatAttributeWithVal("consumerId", cosumerId)
                                    , FormatAttributeWithVal("filter", FormatObject(FormatAttributeWithVal("path", new GeneralPath(path).ToWin(false,false))).ToString())
                                    , FormatAttributeWithVal("eventId", eventId)));
        }



        public static XElement FormatConsumeEvents()
        {
            // The consumer id is the literal "outlook", which is the same id that
            // ServerEventsListener registers events under.
            return FormatUserDefinedMethod("consumeEvent"
                , FormatObject("eventsSessionParam"
                             , FormatAttributeWithVal("consumerId", "outlook")));
        }

        public static XElement FormatCopyLinkXml(string path, double expiaryDays)
        {
            return FormatUserDefinedMethod("copyLink",
                                           FormatObject("InvitePublicMethodParam",
                                                        FormatAttributeWithVal("path", path),
                                                        FormatAttributeWithVal("mode", "ReadOnly"),
                                                        FormatAttributeWithVal("expiresOn", DateTime.Now.AddDays(expiaryDays).ToString("s"))));
        }

        public static XElement FormatGetCloudSyncParams()
        {
            return FormatUserDefinedMethod("getCloudSyncParams");
        }

        public static XElement FormatGetCloudSyncStatus()
        {
            return FormatUserDefinedMethod("getCloudSyncStatus");
        }

        public static XElement FormatGetCloudSyncFolderStatus(string path)
        {
            // Unlike the other parameter objects, this one has no class attribute.
            return FormatUserDefinedMethod("getCloudSyncFolderStatus",
                                           FormatObject(FormatAttributeWithVal("folderPath", path)));
        }

        public static XElement FormatUserDefinedMethod(string name, XElement methodParams)
        {
            return FormatObject(FormatAttributeWithVal("type", "user-defined"),
                                         FormatAttributeWithVal("name", name),
                                         FormatAttribute("param", methodParams));
        }

        public static XElement FormatUserDefinedMethod(string name)
        {
            return FormatObject(FormatAttributeWithVal("type", "user-defined"),
                                         FormatAttributeWithVal("name", name));
        }

        public static XElement FormatValue(string value)
        {
            return new XElement("val", value);
        }

        /// <summary>
        /// Because the content is a params object array, attributes and child elements can be
        /// passed together. XElement adds XAttribute items as attributes and everything else as
        /// children.
        /// </summary>
        public static XElement FormatObject(params object[] content)
        {
            return new XElement("obj", content);
        }

        public static XElement FormatObject(string classId, params object[] content)
        {
            // A string passed first selects this overload, so that string becomes the class
            // attribute and is not added as child text.
            return new XElement("obj", new XAttribute("class", classId), content);
        }

        public static XElement FormatAttribute(string attributeId, XElement value)
        {
            return new XElement("att", new XAttribute("id", attributeId), value);
        }

        public static XElement FormatAttributeWithVal(string attributeId, string value)
        {
            // The value is stored as element text, so XElement escapes characters such as < and &
            // when it serializes.
            return new XElement("att", new XAttribute("id", attributeId), new XElement("val", value));
        }
    }
}
