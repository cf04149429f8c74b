/*
 * Reads and builds a nested XML shape in which an obj element holds att elements, each named by an
 * id attribute and carrying a val, obj or list child. The lookup methods search all descendants
 * and return the first match, either the att's payload or the matched element itself. The GetVal
 * helpers return joined text. The Format methods build request objects with type user-defined, a
 * name att naming the operation, and a param obj whose class attribute and att children carry the
 * arguments.
 */
using System.Linq;
using System.Xml.Linq;


namespace AgentOutlookAddIn {
    class XmlBuilder {

        /// <summary>
        /// Returns the text of the payload found by GetElementByAttInDs, or null when nothing
        /// matches. For an obj or list payload, Value is the text of all its descendants joined
        /// together.
        /// </summary>
        public static string GetValByAttInDs(XElement element, string att) {
            XElement e = GetElementByAttInDs(element, att);
            if(e != null) {
                return e.Value;
            }
            return null;
        }


        /// <summary>
        /// A null document yields null rather than throwing. A document without a root also passes
        /// null on, so it yields null too.
        /// </summary>
        public static XElement GetElementByAttInDs(XDocument document, string att) {
            if(document == null) {
                return null;
            }
            return GetElementByAttInDs(document.Root, att);
        }

        public static XElement GetElementByAttInDs(XElement element, string att) {
            if(element == null) {
                return null;
            }
            // The search runs in document order over all descendants, so a nested att with the
            // same id can match before a later top-level one. Each att checked before the match
            // must have an id attribute, because its Value is read directly.
            XElement e = element.Descendants()
                              .FirstOrDefault(x => x.Name == "att" &&
                                                   x.Attribute("id").Value == att);
            if(e == null) {
                return null;
            }
            // The payload is picked in a fixed order: val, then obj, then list. An att with none
            // of these yields null, the same as no match. Example: <att id="x"><obj/></att>
            // searched for "x" returns the obj element.
            if(e.Element("val") != null) {
                return e.Element("val");
            }
            if(e.Element("obj") != null) {
                return e.Element("obj");
            }
            if(e.Element("list") != null) {
                return e.Element("list");
            }
            return null;
        }

        /// <summary>
        /// The val text must equal value exactly, as an ordinal, case-sensitive comparison.
        /// Example: att "name" with value "copyLink" finds the name att built by FormatCopyLinkXml.
        /// </summary>
        public static XElement GetElementWithAttInDs(XElement element, string att, string value) {

            // Unlike GetElementByAttInDs this returns the att element itself, not its payload. A
            // null element throws, and an att whose id matches but which has no "val" child is
            // skipped.
            XElement e = element.Descendants()
                .FirstOrDefault(x => x.Name == "att" &&
                                     x.Attribute("id").Value == att &&
                                     (string)x.Element("val") == value);
            return e;
        }

        /// <summary>
        /// Returns the element that carries the id, whether it is an att or an obj, and returns
        /// null when none does.
        /// </summary>
        public static XElement GetElementByValInDs(XElement element, string value) {
            // Matches any descendant by its "id" attribute regardless of element name; a
            // descendant without an "id" attribute is skipped.
            XElement e = element.Descendants()
                .FirstOrDefault(x => (string)x.Attribute("id") == value );
            return e;
        }




        #region reuse code
        /// <summary>
        /// 此方法简单贴切，推荐使用
        /// </summary>
        public static string GetValByAttInDs(XDocument document, string att) {
            // Delegates to the XElement overload on the root, so unlike
            // GetElementByAttInDs(XDocument), a null document throws here.
            return GetValByAttInDs(document.Root, att);
        }

        public static string GetVal(XDocument document) {
            // Value joins the text of every descendant, so for a nested obj the result is all val
            // texts run together.
            return document.Root.Value;
        }

        public static string GetVal(XElement element) {
            return element.Value;
        }
        #endregion reuse code






		/// <summary>
		/// filesync get file synced
		/// </summary>
		public static XElement FormatGetFileSyncedXml(string path) {
			// The param obj carries the path and a fixed isDirectory value of false.
			XElement xml =
			new XElement("obj",
				new XElement("att",
				    new XAttribute("id", "type"),
				    new XElement("val", "user-defined")
				),
				new XElement("att",
				    new XAttribute("id", "name"),
				    new XElement("val", "getFileSynced")
				),
				new XElement("att",
					new XAttribute("id", "param"),
					new XElement("obj",
						new XAttribute("class", "FileStatusParams"),
						new XElement("att",
							new XAttribute("id", "path"),
							new XElement("val", path)
						),
						new XElement("att",
							new XAttribute("id", "isDirectory"),
							new XElement("val", "false")
						)
					)
				)
			);
			return xml;
		}

		/// <summary>
		/// CloudFilesSync isInCloudSync
		/// </summary>
		public static XElement FormatIsInCloudSyncXml(string path) {
			XElement xml =
			new XElement("obj",
				new XElement("att",
					new XAttribute("id", "type"),
					new XElement("val", "user-defined")
				),
				new XElement("att",
					new XAttribute("id", "name"),
					new XElement("val", "isInCloudSync")
				),
				new XElement("att",
					new XAttribute("id", "param"),
					new XElement("obj",
						new XAttribute("class", "CloudSyncParams"),
						new XElement("att",
							new XAttribute("id", "path"),
							new XElement("val", path)
						)
					)
				)
			);
			return xml;
		}

		/// <summary>
		/// CloudFilesSync add syn
		/// </summary>
		public static XElement FormatAddToSyncXml(string path) {
			// Besides the path, the param fixes type to attachmentsFolder and merge to true.
			XElement xml =
			new XElement("obj",
				new XElement("att",
					new XAttribute("id", "type"),
					new XElement("val", "user-defined")
				),
				new XElement("att",
					new XAttribute("id", "name"),
					new XElement("val", "addSpecialFolderToCloudSync")
				),
				new XElement("att",
					new XAttribute("id", "param"),
					new XElement("obj",
						new XAttribute("class", "AddSpecialFolderToCloudSyncParam"),
						new XElement("att",
							new XAttribute("id", "path"),
							new XElement("val", path)
						),
						new XElement("att",
							new XAttribute("id", "type"),
							new XElement("val", "attachmentsFolder")
						),
						new XElement("att",
							new XAttribute("id", "merge"),
							new XElement("val", "true")
						)
					)
				)
			);
			return xml;
		}

		/// <summary>
		/// registerEvent
		/// </summary>
		public static XElement FormatRegisterEventXml(string cosumerId, string eventId, bool active) {
			// Both calls use the same param shape; active only switches the name between
			// registerEvent and unregisterEvent.
			XElement xml =
			new XElement("obj",
				new XElement("att",
					new XAttribute("id", "type"),
					new XElement("val", "user-defined")
				),
				new XElement("att",
					new XAttribute("id", "name"),
					new XElement("val", active ? "registerEvent" : "unregisterEvent")
				),
				new XElement("att",
					new XAttribute("id", "param"),
					new XElement("obj",
						new XAttribute("class", "eventRegistrationParam"),
						new XElement("att",
							new XAttribute("id", "consumerId"),
							new XElement("val", cosumerId)
						),
						new XElement("att",
							new XAttribute("id", "eventId"),
							new XElement("val", eventId)
						)
					)
				)
			);
			return xml;
		}


		/// <summary>
		/// consumeEvents
		/// </summary>
		public static XElement FormatConsumeEvents() {
			// Takes no arguments, because the consumer id is fixed as outlook.
			XElement xml =
			new XElement("obj",
				new XElement("att",
					new XAttribute("id", "type"),
					new XElement("val", "user-defined")
				),
				new XElement("att",
					new XAttribute("id", "name"),
					new XElement("val", "consumeEvent")
				),
				new XElement("att",
					new XAttribute("id", "param"),
					new XElement("obj",
						new XAttribute("class", "eventsSessionParam"),
						new XElement("att",
							new XAttribute("id", "consumerId"),
							new XElement("val", "outlook")
						)
					)
				)
			);
			return xml;
		}

		/// <summary>
		/// Copy Link Cloud Sync
		/// </summary>
		public static XElement FormatCopyLinkXml(string path, double expiaryDays) {
			// expiresOn is the local current time plus expiaryDays, written in the sortable "s"
			// pattern yyyy-MM-ddTHH:mm:ss with no time zone. Because the count is a double,
			// fractions work: 0.5 adds twelve hours, and a negative count gives a past time.
			XElement xml =
			new XElement("obj",
				new XElement("att",
					new XAttribute("id", "type"),
					new XElement("val", "user-defined")
				),
				new XElement("att",
					new XAttribute("id", "name"),
					new XElement("val", "copyLink")
				),
				new XElement("att",
					new XAttribute("id", "param"),
					new XElement("obj",
						new XAttribute("class", "InvitePublicMethodParam"),
						new XElement("att",
							new XAttribute("id", "path"),
							new XElement("val", path)
						),
						new XElement("att",
							new XAttribute("id", "mode"),
							new XElement("val", "ReadOnly")
						),
						new XElement("att",
							new XAttribute("id", "expiresOn"),
							new XElement("val", System.DateTime.Now.AddDays(expiaryDays).ToString("s"))
						)
					)
				)
			);
			return xml;
		}
    }
}
