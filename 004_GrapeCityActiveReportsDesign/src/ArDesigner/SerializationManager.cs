/*
 * Converts report designer components to and from an XML document with an ActiveReportsClipboardV1
 * root element, for use by copy and paste, plain streams and cloning. Report controls write their
 * own state into "Control" elements, which are then tagged with Type and Modifiers attributes.
 * Other components are written by a separate serialization manager and read back through the
 * host's type resolution service. On reading, every control is created through the designer host,
 * so it is sited and named on the design surface before its XML state is applied. The clipboard
 * form also stores the primary selection's name on the root, and the ContainsCSC attribute records
 * whether any cross-section control was copied.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.SectionReportModel;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
using RichTextBox = GrapeCity.ActiveReports.SectionReportModel.RichTextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
	/// <summary>
	/// Holds only the designer host, and every read creates components through it, so deserialized
	/// controls join the host's container rather than standing alone.
	/// </summary>
	internal class SerializationManager
	{
        private readonly IDesignerHost _host;
		private static readonly Attribute[] propertyAttributes = { DesignOnlyAttribute.No };
		/// <summary>
		/// Root attribute holding "True" or "False"; HasCSCInClipboard parses it back with
		/// Boolean.Parse.
		/// </summary>
		private const string CSCAttributeName = "ContainsCSC";
		private const string TypeAttributeName = "Type";
		private const string ModifiersAttributeName = "Modifiers";

        public SerializationManager(IDesignerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Writes the full CLR type name, e.g. the namespace-qualified TextBox; GetTypeFromString
        /// strips that namespace prefix and lowercases the rest, so it matches the "textbox" case.
        /// </summary>
        private static XmlAttribute CreateTypeAttribute(ARControl control, XmlDocument document)
        {
            XmlAttribute typeAttr = document.CreateAttribute(TypeAttributeName);
            typeAttr.Value = control.GetType().FullName;
            return typeAttr;
        }

        /// <summary>
        /// Reads the design-time Modifiers property through TypeDescriptor and falls back to
        /// MemberAttributes.Private when the control has none, so the attribute is always written,
        /// as an enum name that SetControlModifiers can pass to Enum.Parse.
        /// </summary>
        private static XmlAttribute CreateModifiersAttribute(ARControl control, XmlDocument document)
        {
            XmlAttribute modifiersAttr = document.CreateAttribute(ModifiersAttributeName);

            PropertyDescriptor property = System.ComponentModel.TypeDescriptor.GetProperties(control).Find(ModifiersAttributeName, true);
            object modifiersValue = property?.GetValue(control) ?? MemberAttributes.Private;
            modifiersAttr.Value = modifiersValue.ToString();

            return modifiersAttr;
        }

		/// <summary>
		/// The stream is rewound to 0 so the caller can read it at once; the caller owns and must
		/// dispose it.
		/// </summary>
		public MemoryStream Serialize(IComponent[] controls)
		{
			XmlDocument doc = SerializeToXmlDocument(controls);

			MemoryStream memStream = new MemoryStream();
			doc.Save(memStream);

			memStream.Position = 0;
			return memStream;
		}

        /// <summary>
        /// The root is loaded through an XmlReader with DTD processing off and no resolver, so the
        /// fixed header string is parsed without external lookups.
        /// </summary>
        private static XmlDocument SerializeToXmlDocument(IComponent[] controls)
        {
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (var reader = XmlReader.Create(new StringReader(@"<?xml version=""1.0"" encoding=""UTF-8"" ?><ActiveReportsClipboardV1></ActiveReportsClipboardV1>"), settings))
            {
                //this throws the XmlException "Root element is missing"
                //if you use the XmlDcoument.Load(String path) to load the
                //Xml String
                doc.Load(reader);
            }

            XmlNode rootNode = doc.DocumentElement;

            bool containsCrossSection = false;

            foreach (var control in controls)
            {
                if (control is ARControl arControl)
                {
                    var entry = (XmlElement)doc.CreateNode(XmlNodeType.Element, "Control", "GrapeCity");
                    ((IPersistControl)arControl).WriteXml(entry);
                    // Appended after WriteXml, so if the control wrote a same-named attribute,
                    // XmlAttributeCollection.Append replaces it with these values.
                    entry.Attributes.Append(CreateTypeAttribute(arControl, doc));
                    entry.Attributes.Append(CreateModifiersAttribute(arControl, doc));
                    rootNode.AppendChild(entry);

                    // The |= accumulates across the loop, so one CrossSectionControl anywhere in
                    // the array makes the flag true; an empty array leaves it "False".
                    containsCrossSection |= arControl is CrossSectionControl;
                }
                else
                {
                    // Each non-control component gets its own manager and name table, so names are
                    // not shared between components here, unlike SerializeTrayItems; a null node
                    // is simply not appended.
                    GrapeCity.ActiveReports.SerializationManager manager = new GrapeCity.ActiveReports.SerializationManager();

                    Hashtable nameTable = new Hashtable();
                    XmlNode componentNode = manager.WriteObject(doc, nameTable, control);

                    if (componentNode != null)
                        rootNode.AppendChild(componentNode);
                }
            }

            // Written only after the loop, because the flag depends on every component.
            XmlAttribute cscAttr = doc.CreateAttribute(CSCAttributeName);
            cscAttr.Value = containsCrossSection.ToString();
            rootNode.Attributes.Append(cscAttr);
            return doc;
        }

		/// <summary>
		/// Every component goes through the general manager with a single shared name table, and no
		/// ContainsCSC attribute is written. The Select is lazy, so WriteObject runs only while the
		/// foreach below appends the nodes.
		/// </summary>
		public Stream SerializeTrayItems(IComponent[] controls)
		{
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (var reader = XmlReader.Create(new StringReader(@"<?xml version=""1.0"" encoding=""UTF-8"" ?><ActiveReportsClipboardV1></ActiveReportsClipboardV1>"), settings))
			{
				//this throws the XmlException "Root element is missing"
				//if you use the XmlDcoument.Load(String path) to load the
				//Xml String
				doc.Load(reader);
			}

			XmlNode rootNode = doc.DocumentElement;
			var manager = new GrapeCity.ActiveReports.SerializationManager();
			var nameTable = new Hashtable();
            
            var componentNodes = controls.Select(component => manager.WriteObject(doc, nameTable, component)).Where(node => node != null);

			foreach (var componentNode in componentNodes)
				rootNode.AppendChild(componentNode);

			var memStream = new MemoryStream();
			doc.Save(memStream);

			memStream.Position = 0;
			return memStream;
		}

        private static string SafeGetAttributeValue(XmlAttribute attribute)
        {
            if (attribute != null)
                return attribute.Value;
            return null;
        }

        /// <summary>
        /// Returns null when the stream is not well-formed XML. CloseInput is false, so the
        /// caller's stream stays open after reading. No primary selection name is passed, so the
        /// ref value is never set here. adjustName may rewrite each stored name before the control
        /// is created.
        /// </summary>
        public IList<ARControl> Deserialize(Stream stream, Func<string, string> adjustName = null)
		{
			ARControl primarySelection = null;
            var doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                CloseInput = false
            };
            using (XmlReader reader = XmlReader.Create(stream, settings))
			{
				try
				{
					doc.Load(reader);
				}
				catch (Exception)
				{
					return null;
				}
			}

			return DeserializeFromXmlDocument(doc, null, ref primarySelection, adjustName);
		}

		/// <summary>
		/// When primarySelectionName is null or empty the ref argument is left untouched; otherwise
		/// it receives the last control whose requested name matches.
		/// </summary>
		IList<ARControl> DeserializeFromXmlDocument(XmlDocument xmlDoc, string primarySelectionName, ref ARControl primarySelection, Func<string, string> adjustName)
		{
			bool isPrimarySelectionExist = !string.IsNullOrEmpty(primarySelectionName);
			XmlNodeList children = xmlDoc.DocumentElement.ChildNodes;
			// The result holds one control per child node that has a Type attribute, in document
			// order, so Clone can take index 0 as the copy of its single input.
			var controls = new List<ARControl>(children.Count);
			
			for (int index = 0; index < children.Count; index++)
			{
				XmlNode node = children[index];
				// Tray items written through the library manager carry a lowercase "type" instead
				// of the Type attribute; they are skipped here.
				XmlAttribute typeAttribute = node.Attributes?[TypeAttributeName];
				if (typeAttribute == null)
					continue;
				string type = typeAttribute.Value;
                string modifiers = SafeGetAttributeValue(node.Attributes[ModifiersAttributeName]);
                string controlName = SafeGetAttributeValue(node.Attributes["Name"]);
                if (adjustName != null)
                    controlName = adjustName(controlName);
                // CreateControl drops the requested name if it clashes with an existing component,
                // and the host then chooses one.
                ARControl control = CreateControl(type, controlName);
                if (modifiers != null)
                    SetControlModifiers(control, modifiers);

                // The Name attribute in the source XML is overwritten with the name the host
                // assigned, so ReadXml below does not bring back a clashing or unadjusted name.
                // This changes the caller's document in place.
                XmlNode nameNode = node.Attributes["Name"];
				if (nameNode != null)
					nameNode.Value = control.Name;

                ((IPersistControl) control).ReadXml(node);

				controls.Add(control);

				// Compares the requested, possibly adjusted, name rather than control.Name, so a
				// control renamed by the host on a clash still counts as the primary selection.
				if (isPrimarySelectionExist && String.Equals(primarySelectionName, controlName, StringComparison.CurrentCulture))
					primarySelection = control;
			}
			return controls;
		}

		/// <summary>
		/// Enum.Parse throws for text that is not a MemberAttributes name; a control without a
		/// Modifiers property is left unchanged.
		/// </summary>
		private static void SetControlModifiers(ARControl control, string modifiers)
		{
			PropertyDescriptor property = System.ComponentModel.TypeDescriptor.GetProperties(control).Find(ModifiersAttributeName, true);
			property?.SetValue(control, Enum.Parse(typeof(MemberAttributes), modifiers));
		}

		/// <summary>
		/// The requested name is kept only when the host is an IContainer and no existing site name
		/// equals it ignoring case; e.g. asking for "TextBox1" while "textbox1" exists makes the
		/// host generate a name instead.
		/// </summary>
		private ARControl CreateControl(string controlTypeName, string controlName)
		{
			if (_host is IContainer container && !String.IsNullOrEmpty(controlName))
			{
				var isAllowName = true;
				foreach (IComponent rp in container.Components)
				{
					if (String.Compare(rp.Site.Name, controlName, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						isAllowName = false;
						break;
					}
				}

				controlName = isAllowName ? controlName : null;
			}
			else
			{
				controlName = null;
			}

			if (controlName == null)
				return (ARControl)_host.CreateComponent(GetTypeFromString(controlTypeName));

			return (ARControl)_host.CreateComponent(GetTypeFromString(controlTypeName), controlName);
		}

		/// <summary>
		/// controlNames must hold one entry per child node, or null is returned; a null entry lets
		/// the host choose that component's name. Types come from the lowercase "type" attribute
		/// via ITypeResolutionService, and one name list is shared across all ReadObject calls.
		/// </summary>
		public IComponent[] DeserializeTrayItems(System.IO.Stream stream, string[] controlNames)
		{
			var doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                CloseInput = false
            };
            using (XmlReader reader = XmlReader.Create(stream, settings))
			{
				try
				{
					doc.Load(reader);
				}
				catch (Exception)
				{
					return null;
				}
			}

			XmlNodeList children = doc.DocumentElement.ChildNodes;

			IComponent[] components = new IComponent[children.Count];
			var manager = new GrapeCity.ActiveReports.SerializationManager();

			var nameList = new ArrayList();

		    // This check runs after loading but before any component is created, so a count
		    // mismatch leaves the host untouched.
		    if (components.Length != controlNames.Length)
		    {
		        return null;
		    }

            ITypeResolutionService ts = (ITypeResolutionService)_host.GetService(typeof(ITypeResolutionService));

            for (int i = 0; i < children.Count; i++)
			{
				XmlNode node = children[i];
				string typeStr = node.Attributes["type"].Value;

				string controlName = controlNames[i];
				IComponent component;
                
				if (controlName != null)
				{
                    component = _host.CreateComponent(ts.GetType(typeStr), controlName);
				}
				else
				{
                    component = _host.CreateComponent(ts.GetType(typeStr));
				}

				manager.ReadObject(component, node, nameList, ts);
				components[i] = component;
			}

			return components;
		}

		/// <summary>
		/// Any failure, including the clipboard being held by another process, is swallowed, so a
		/// failed copy leaves no trace. Passing true to SetDataObject keeps the data on the
		/// clipboard after the application exits.
		/// </summary>
		public void SetClipboard(IComponent[] controls, string primarySelectionName)
		{
            try
            {
                XmlDocument doc = SerializeToXmlDocument(controls);

                doc.DocumentElement.SetAttribute("primarySelectionName", primarySelectionName);

                using (var xmlStream = new MemoryStream())
                {
                    doc.Save(xmlStream);

                    // Stored as a raw byte array under a custom format name; GetClipboardControls
                    // and HasCSCInClipboard read it back by the same name.
                    var dataObject = new DataObject("BF71D0F6-E746-11E1-BD07-D4076288709B", xmlStream.ToArray());
                    Clipboard.SetDataObject(dataObject, true);
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// Returns null when the clipboard has no data in this format. Unlike Deserialize,
		/// malformed XML is not caught here and the exception reaches the caller. The report's
		/// IsSerializing flag is raised for the whole read and reset in the finally block even when
		/// loading throws.
		/// </summary>
		public IList<ARControl> GetClipboardControls(out ARControl primarySelection)
		{
			primarySelection = null;

            IDataObject dataObject = Clipboard.GetDataObject();

            var data = dataObject.GetData("BF71D0F6-E746-11E1-BD07-D4076288709B") as byte[];
            if (data == null)
                return null;

            SectionReport sectionReport = null;
            if (_host != null)
            {
                sectionReport = _host.RootComponent as SectionReport;
                if (sectionReport != null)
                {
                    //disable AssignValidNames to process chart data consumers
                    sectionReport.IsSerializing = true;
                }
            }

            try
            {
			var doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (XmlReader reader = XmlReader.Create(new MemoryStream(data), settings))
			{
				doc.Load(reader);
			}

			string primarySelectionName = null;
			// A missing attribute leaves the name null, which turns off primary selection
			// matching.
			if (doc.DocumentElement.HasAttribute("primarySelectionName"))
				primarySelectionName = doc.DocumentElement.GetAttribute("primarySelectionName");

			var controls = DeserializeFromXmlDocument(doc, primarySelectionName, ref primarySelection, null);

            return controls;
            }
            finally
            {
                if (sectionReport != null)
                {
                    sectionReport.IsSerializing = false;
                }
            }
		}

		/// <summary>
		/// Also accepts a second format name, but GetClipboardControls reads only the XML format,
		/// so true here does not guarantee that a paste yields controls.
		/// </summary>
		public static bool ControlsAvailable
		{
			get
			{
				IDataObject dataObject = Clipboard.GetDataObject();
                if (dataObject == null)
                    return false;
				return dataObject.GetDataPresent("BF71D0F6-E746-11E1-BD07-D4076288709B") ||
				       dataObject.GetDataPresent("CF_ARDESIGNERCOMPONENTS");
			}
		}

		public static bool HasCSCInClipboard()
		{
			// Returns false for absent data or unparsable XML.
			var data = Clipboard.GetDataObject().GetData("BF71D0F6-E746-11E1-BD07-D4076288709B") as byte[];
			if (data == null)
				return false;

			XmlDocument doc = new XmlDocument();
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                using (XmlReader reader = XmlReader.Create(new MemoryStream(data), settings))
			    {
				    doc.Load(reader);
			    }
            }
            catch (Exception)
            {
                return false;
            }
			return Boolean.Parse(doc.DocumentElement.Attributes[CSCAttributeName].Value);
		}

		/// <summary>
		/// Lowercases with the invariant culture and strips the model namespace prefix, so "Label"
		/// and its fully qualified name map to the same type. Some types have two spellings, such
		/// as "richtext" and "richtextbox", and any name outside the list yields null.
		/// </summary>
		public static Type GetTypeFromString(string controlTypeName)
		{
            controlTypeName = controlTypeName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (controlTypeName.StartsWith("GrapeCity.ActiveReports.SectionReportModel.", StringComparison.InvariantCultureIgnoreCase))
                controlTypeName = controlTypeName.Substring("GrapeCity.ActiveReports.SectionReportModel.".Length);
			switch (controlTypeName)
			{
				case "line":
					return typeof (Line);
				case "label":
					return typeof (Label);
				case "textbox":
					return typeof (TextBox);
				case "richtext":
				case "richtextbox":
					return typeof (RichTextBox);
				case "picture":
					return typeof (Picture);
				case "shape":
					return typeof (Shape);
				case "checkbox":
					return typeof (CheckBox);
				case "barcode":
					return typeof (Barcode);
				case "subreport":
					return typeof (SubReport);
				case "chart":
				case "chartcontrol":
					return typeof (ChartControl);
                case "oleobject":
                    return typeof (OleObject);
                case "pagebreak":
                    return typeof (PageBreak);
                case "reportinfo":
                    return typeof (ReportInfo);
                case "customcontrol":
                    return typeof (CustomControl);
                case "crosssectionbox":
                    return typeof (CrossSectionBox);
                case "crosssectionline":
                    return typeof (CrossSectionLine);
                case "inputfieldtext":
                    return typeof(InputFieldText);
                case "inputfieldcheckbox":
                    return typeof(InputFieldCheckBox);
			}
			return null;
		}

		/// <summary>
		/// Round-trips one control through the same XML used for copy and paste without touching
		/// the clipboard. Index 0 is the copy because the single input yields one Type-tagged node.
		/// While the original is still in the host's container its name clashes, so the copy gets a
		/// host-generated name.
		/// </summary>
		public ARControl Clone(ARControl controlOrginal)
		{
			ARControl primarySelection = null;
			IComponent[] comparr = new ARControl[] { controlOrginal };
			var doc = SerializeToXmlDocument(comparr);
			return DeserializeFromXmlDocument(doc, null, ref primarySelection, null)[0];
		}
	}
}
