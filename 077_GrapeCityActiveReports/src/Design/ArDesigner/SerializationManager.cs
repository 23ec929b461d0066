/*
 * Converts designer components to and from XML for clipboard paste, tray items and cloning. Report
 * controls are written as Control elements through IPersistControl, with Type and Modifiers
 * attributes. Other components are written by the report library's SerializationManager.
 * Everything sits under one root element that also records whether any cross-section control is
 * included. Reading reverses this: each typed node becomes a component created by the designer
 * host, which keeps a stored name only when no existing component uses it, and is then filled from
 * the node. The clipboard methods carry the document as a byte array, and Clone runs a control
 * through one round trip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
	/// <summary>
	/// SerializationManager is used to serialize/deserialize report controls to/fom a stream.
	/// </summary>
	internal class SerializationManager
	{
		/// <summary>
		/// Host that creates every deserialized component and whose existing components are checked
		/// for name clashes.
		/// </summary>
		private readonly IDesignerHost _host;

		public SerializationManager(IDesignerHost host)
		{
			_host = host;
		}

		/// <summary>
		/// Type and Modifiers are written on each control element and read back during
		/// deserialization; ContainsCSC is written on the root element.
		/// </summary>
		private const string CSCAttributeName = "ContainsCSC";
		private const string TypeAttributeName = "Type";
		private const string ModifiersAttributeName = "Modifiers";
		/// <summary>
		/// Clipboard format names; serialized controls are stored under the first, and
		/// ControlsAvailable accepts either.
		/// </summary>
		private const string ControlsClipboardFormat = "BF71D0F6-E746-11E1-BD07-D4076288709B";
		private const string ComponentsClipboardFormat = "CF_ARDESIGNERCOMPONENTS";

		private static readonly Attribute[] propertyAttributes = new Attribute[] { DesignOnlyAttribute.No };

		/// <summary>
		/// Creates an XML type attribute for a control
		/// </summary>
		/// <param name="control">The control to generate the type attribute for</param>
		/// <param name="doc">The document to add the attribute to</param>
		private static XmlAttribute CreateTypeAttribute(ARControl control, XmlDocument doc)
		{
			XmlAttribute attr = doc.CreateAttribute(TypeAttributeName);
			attr.Value = control.GetType().FullName;
			return attr;
		}

		/// <summary>
		/// Creates an XML modifiers attribute for a control
		/// </summary>
		/// <param name="control">The control to generate the modifiers attribute for</param>
		/// <param name="doc">The document to add the attribute to</param>
		private static XmlAttribute CreateModifiersAttribute(ARControl control, XmlDocument doc)
		{
			XmlAttribute attr = doc.CreateAttribute(ModifiersAttributeName);
			var descriptor = TypeDescriptor.GetProperties(control).Find(ModifiersAttributeName, true);
			// A control without a Modifiers property falls back to Private, so every control
			// element carries this attribute.
			attr.Value = (descriptor?.GetValue(control) ?? MemberAttributes.Private).ToString();
			return attr;
		}

		public MemoryStream Serialize(IComponent[] components)
		{
			var serializerDoc = SerializeToXmlDocument(components);
			MemoryStream stream = new MemoryStream();
			serializerDoc.Save(stream);

			// The stream is rewound so the caller reads the document from its start.
			stream.Position = 0;
			return stream;
		}

		private static XmlDocument SerializeToXmlDocument(IComponent[] components)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsClipboardV1></ActiveReportsClipboardV1>");
			XmlNode root = doc.DocumentElement;

			bool containsCSC = false;

			foreach (IComponent c in components)
			{
				if (c is ARControl control)
				{
					var element = (XmlElement)doc.CreateNode(XmlNodeType.Element, "Control", "GrapeCity");
					((IPersistControl)control).WriteXml(element);

					element.Attributes.Append(CreateTypeAttribute(control, doc));
					element.Attributes.Append(CreateModifiersAttribute(control, doc));

					root.AppendChild(element);
					// Stays true once any control is a CrossSectionControl; HasCSCInClipboard
					// reads this flag back from the root.
					containsCSC = control is CrossSectionControl || containsCSC;
				}
				else
				{
					// Each non-control component gets its own serializer and name table, and
					// components that produce no node are dropped.
					var serializationManager = new ActiveReports.SerializationManager();
					var nameTable = new Hashtable();
					XmlNode node = serializationManager.WriteObject(doc, nameTable, c);

					if (node != null)
						root.AppendChild(node);
				}
			}

			var attr = doc.CreateAttribute(CSCAttributeName);
			attr.Value = containsCSC.ToString();
			root.Attributes.Append(attr);

			return doc;
		}

		public Stream SerializeTrayItems(IComponent[] items)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsClipboardV1></ActiveReportsClipboardV1>");
			XmlNode root = doc.DocumentElement;

			var serializationManager = new ActiveReports.SerializationManager();
			var nameTable = new Hashtable();
			// Unlike SerializeToXmlDocument, one name table is shared by all items, and items that
			// write no node are left out, so the root can have fewer children than there were
			// items.
			foreach (var node in items.Select(b =>
			{
				return serializationManager.WriteObject(doc, nameTable, b);
			}).Where(f => f != null))
			{
				root.AppendChild(node);
			}

			var stream = new MemoryStream();
			doc.Save(stream);

			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Returns null for a missing attribute, so callers can skip the matching step.
		/// </summary>
		private static string SafeGetAttributeValue(XmlAttribute xmlAttribute)
		{
			if (xmlAttribute != null)
				return xmlAttribute.Value;
			return null;
		}

		/// <summary>
		/// Deserializes a stream to a list of report controls
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="nameFilter">filter to use when recreating component names</param>
		/// <returns>The list of deserialized report controls</returns>
		public IList<ARControl> Deserialize(Stream stream, Func<string, string> nameFilter = null)
		{
			ARControl pastedControl = null;
			XmlDocument doc = new XmlDocument();
			XmlTextReader reader = new XmlTextReader(stream);
			// With no resolver, external resources referenced by the document are not loaded.
			reader.XmlResolver = null;

			try
			{
				doc.Load(reader);
				reader.Close();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex);
				// Malformed XML is logged and turned into a null result, so callers check for null
				// instead of catching.
				return null;
			}

			// No primary name is passed, so pastedControl stays null and only the list is used.
			return DeserializeFromXmlDocument(doc, null, ref pastedControl, nameFilter);
		}

		private IList<ARControl> DeserializeFromXmlDocument(XmlDocument doc, string primaryName, ref ARControl pastedControl, Func<string, string> nameFilter)
		{
			// The primary control is looked up only for a non-empty name, and the match uses the
			// name after nameFilter, compared case-sensitively.
			bool findPrimaryControl = !string.IsNullOrEmpty(primaryName);

			XmlNodeList nodeList = doc.DocumentElement.ChildNodes;
			// The result holds one control for each child node of the root that has a Type
			// attribute, in document order.
			var controls = new List<ARControl>(nodeList.Count);
			for (int i = 0; i < nodeList.Count; i++)
			{
				XmlNode node = nodeList[i];
				// Nodes without the Type attribute, such as tray components, are skipped.
				XmlAttribute typeAttribute = node.Attributes?[TypeAttributeName];
				if (typeAttribute == null)
					continue;
				string type = typeAttribute.Value;
				string modifiers = SafeGetAttributeValue(node.Attributes[ModifiersAttributeName]);
				string name = SafeGetAttributeValue(node.Attributes["Name"]);
				// The filter runs before the clash check in CreateControl, so its result is the
				// name the host is asked to use.
				if (nameFilter != null)
					name = nameFilter(name);
				var control = CreateControl(type, name);
				if (modifiers != null)
					SetControlModifiers(control, modifiers);

				var persistControl = (IPersistControl)control;
				// Example: pasting "TextBox1" while a component of that name exists makes
				// CreateControl drop the name, so the host picks another. Overwriting the XML
				// attribute keeps ReadXml from restoring "TextBox1".
				XmlNode nameNode = node.Attributes["Name"];
				if (nameNode != null)
					nameNode.Value = control.Name;//we reassign the name in CreateControl

				// ReadXml runs only after the control has been created and sited by the host.
				persistControl.ReadXml(node);
				controls.Add(control);

				if (findPrimaryControl && string.Equals(primaryName, name, StringComparison.CurrentCulture))
				{
					pastedControl = control;
				}
			}

			return controls;
		}

		private static void SetControlModifiers(ARControl control, string modifiers)
		{
			var descriptor = TypeDescriptor.GetProperties(control).Find(ModifiersAttributeName, true);
			descriptor?.SetValue(control, Enum.Parse(typeof(MemberAttributes), modifiers, false));
		}

		/// <summary>
		/// A stored name is kept only when the host is an IContainer and no site name matches it
		/// ignoring case. For example, "label1" clashes with an existing "Label1" and becomes null,
		/// which lets the host choose the name.
		/// </summary>
		private ARControl CreateControl(string type, string name)
		{
			var container = _host as IContainer;
			if (container != null && !string.IsNullOrEmpty(name))
			{
				var callable=true;
				foreach (var component in container.Components)
				{
					if (string.Compare(((IComponent) component).Site.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						callable = false;
						break;
					}
				}
				name = callable ? name : null;
			}
			else
			{
				name = null;
			}

			if (name == null)
				return (ARControl) _host.CreateComponent(GetTypeFromString(type));
			return (ARControl) _host.CreateComponent(GetTypeFromString(type), name);
		}

		/// <summary>
		/// Deserializes a stream to a list of report trayitems
		/// </summary>
		/// <param name="stream">The stream containing the XML to deserialize</param>
		/// <param name="names">An array of component names used to name the deserialized components</param>
		/// <returns>The list of deserialized components</returns>
		public IComponent[] DeserializeTrayItems(Stream stream, string[] names)
		{
			var doc = new XmlDocument();
			var reader = new XmlTextReader(stream);
			reader.XmlResolver = null;

			try
			{
				doc.Load(reader);
				reader.Close();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex);
				return null;
			}

			var nodeList = doc.DocumentElement.ChildNodes;
			var components = new IComponent[nodeList.Count];

			var serializationManager = new ActiveReports.SerializationManager();
			var errors = new ArrayList();
			// Each node pairs with the name at the same index; differing counts give null before
			// any component is created.
			if (components.Length != names.Length)
				return null;

			var typeResolver = (ITypeResolutionService)_host.GetService(typeof(ITypeResolutionService));
			for (int i = 0; i < nodeList.Count; i++)
			{
				XmlNode node = nodeList[i];
				// Tray nodes use a lowercase "type" attribute, unlike the "Type" on control
				// elements, and are resolved through the host's ITypeResolutionService rather than
				// GetTypeFromString.
				var type = node.Attributes["type"].Value;
				var name = names[i];

				IComponent component;
				// A null entry in names lets the host choose the component's name.
				if (name != null)
				{
					component = _host.CreateComponent(typeResolver.GetType(type), name);
				}
				else
					component = _host.CreateComponent(typeResolver.GetType(type));

				// Read errors collect in a local list and are not returned to the caller.
				serializationManager.ReadObject(component, node, errors, typeResolver);
				components[i] = component;
			}

			return components;
		}

		public void SetClipboard(IComponent[] components, string primaryName)
		{
			try
			{
				var doc = SerializeToXmlDocument(components);
				//add the primary selection name
				doc.DocumentElement.SetAttribute("primarySelectionName", primaryName);
				using (var stream = new MemoryStream())
				{
					doc.Save(stream);

					// set the clipboard
					Clipboard.SetDataObject(new DataObject(ControlsClipboardFormat, 
						stream.ToArray()), true);
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged; the caller is not told.
				Debug.WriteLine(ex);
			}
		}

		public IList<ARControl> GetClipboardControls(out ARControl primarySelectedControl)
		{
			primarySelectedControl = null;

			var data = Clipboard.GetDataObject();
			// Without data in the controls format, null is returned and primarySelectedControl
			// stays null.
			if (!(data.GetData(ControlsClipboardFormat) is byte[] bytes))
				return null;

			SectionReport report = null;
			if (_host != null)
			{
				report = _host.RootComponent as SectionReport;
				// The root report's IsSerializing flag is raised only around deserialization and
				// lowered afterwards.
				if (report != null)
					report.IsSerializing = true;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(new MemoryStream(bytes));
			// A missing attribute gives a null primary name, which turns the primary lookup off.
			var primaryName = doc.DocumentElement.HasAttribute("primarySelectionName") ? 
				doc.DocumentElement.GetAttribute("primarySelectionName") : null;

			var controls = DeserializeFromXmlDocument(doc, primaryName, ref primarySelectedControl, null);

			if (report != null)
				report.IsSerializing = false;

			return controls;
		}

		public static bool ControlsAvailable
		{
			get
			{
				var data = Clipboard.GetDataObject();
				if (data == null)
					return false;
				// Either format counts as available, although GetClipboardControls reads only the
				// controls format.
				return data.GetDataPresent(ControlsClipboardFormat) || data.GetDataPresent(ComponentsClipboardFormat);
			}
		}

		public static bool HasCSCInClipboard()
		{
			var data = Clipboard.GetDataObject();
			if (!(data.GetData(ControlsClipboardFormat) is byte[] bytes))
				return false;

			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(new MemoryStream(bytes));
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex);
				return false;
			}
			// Parses the "True" or "False" written to the root by SerializeToXmlDocument.
			return bool.Parse(doc.DocumentElement.Attributes[CSCAttributeName].Value);
		}

		#region Utility Methods

		/// <summary>
		/// Converts a string representation of a type into a System.Type
		/// </summary>
		public static Type GetTypeFromString(string type)
		{
			// Matching is case-insensitive, and the model namespace prefix is optional. For
			// example, "GrapeCity.ActiveReports.SectionReportModel.TextBox" becomes "textbox" and
			// maps to TextBox.
			type = type.ToLower(CultureInfo.InvariantCulture);
			if (type.StartsWith(@"GrapeCity.ActiveReports.SectionReportModel.", StringComparison.InvariantCultureIgnoreCase))
				type = type.Substring(@"GrapeCity.ActiveReports.SectionReportModel.".Length);
			switch (type)
			{
				case "textbox":
					return typeof(SectionReportModel.TextBox);
				case "picture":
					return typeof(Picture);
				case "barcode":
					return typeof(Barcode);
				case "label":
					return typeof(SectionReportModel.Label);
				case "shape":
					return typeof(Shape);
				case "chart":
				case "chartcontrol":
					return typeof(ChartControl);
				case "checkbox":
					return typeof(SectionReportModel.CheckBox);
				case "richtext":
				case "richtextbox":
					return typeof(SectionReportModel.RichTextBox);
				case "line":
					return typeof(Line);
				case "pagebreak":
					return typeof(PageBreak);
				case "oleobject":
					return typeof(OleObject);
				case "subreport":
					return typeof(SubReport);
				case "reportinfo":
					return typeof(ReportInfo);
				case "customcontrol":				
					return typeof(CustomControl);
				case "crosssectionbox":
					return typeof(CrossSectionBox);
				case "crosssectionline":
					return typeof(CrossSectionLine);
				case "inputfieldtext":
					return typeof(InputFieldText);
				case "inputfieldcheckbox":
					return typeof(InputFieldCheckBox);
			}
			// Any name not listed above gives null.
			return null;
		}

		/// <summary>
		/// Clones a control
		/// </summary>
		/// <param name="control">The control to clone</param>
		/// <returns>The cloned control</returns>
		public ARControl Clone(ARControl control)
		{
			ARControl dragMockControl = null;
			IComponent[] components = { control };
			var doc = SerializeToXmlDocument(components);
			return DeserializeFromXmlDocument(doc, null, ref dragMockControl, null)[0];
		}
		#endregion
	}
}
