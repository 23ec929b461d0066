/*
 * Copies report controls and component-tray items to and from XML, backing the designer's
 * clipboard, paste and clone operations. Controls become GrapeCity-namespaced Control elements
 * with Type and Modifiers attributes under an ActiveReportsClipboardV1 root that carries a
 * ContainsCSC flag, while other components are written by the report library's own serialization
 * manager. Reading goes back through the designer host, which creates each component so it is
 * sited and named before its XML properties are applied. SetClipboard and GetClipboardControls
 * move the same document through the Windows clipboard as bytes under a custom format, with the
 * primary selection's name stored on the root.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Controls.Design;
using SectionReportModel = GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
    internal class SerializationManager
    {
        public SerializationManager(IDesignerHost host)
        {
            _host = host;
        }

        private static readonly System.Attribute[] propertyAttributes = new System.Attribute[] { DesignOnlyAttribute.No };
        private readonly IDesignerHost _host;

        /// <summary>
        /// Root attribute recording whether any serialized control is a CrossSectionControl;
        /// HasCSCInClipboard reads it back with bool.Parse, so its value is True or False text.
        /// </summary>
        private const string CSCAttributeName = "ContainsCSC";
        private const string TypeAttributeName = "Type";
        private const string ModifiersAttributeName = "Modifiers";

        /// <summary>
        /// Stores the full type name, e.g. GrapeCity.ActiveReports.SectionReportModel.TextBox,
        /// which GetTypeFromString later reduces to textbox to pick the type.
        /// </summary>
        private static XmlAttribute CreateTypeAttribute(SectionReportModel.ARControl c, XmlDocument doc)
        {
            XmlAttribute type = doc.CreateAttribute(TypeAttributeName);
            type.Value = c.GetType().FullName;
            return type;
        }

        /// <summary>
        /// A control with no Modifiers property is written as Private, so every control node gets a
        /// Modifiers value that SetControlModifiers can parse back.
        /// </summary>
        private static XmlAttribute CreateModifiersAttribute(SectionReportModel.ARControl c, XmlDocument doc)
        {
            XmlAttribute modifiers = doc.CreateAttribute(ModifiersAttributeName);
            var modifiersPropertyDescriptor = TypeDescriptor.GetProperties(c).Find(ModifiersAttributeName, true);
            modifiers.Value = (modifiersPropertyDescriptor?.GetValue(c) ?? MemberAttributes.Private).ToString();
            return modifiers;
        }

        /// <summary>
        /// The stream is rewound to position 0 so a caller can read the document from the start
        /// without seeking.
        /// </summary>
        public MemoryStream Serialize(IComponent[] components)
        {
            XmlDocument doc = SerializeToXmlDocument(components);
            MemoryStream stream = new MemoryStream();
            doc.Save(stream);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Each non-control component gets a fresh name table and goes straight under the root; any
        /// for which WriteObject returns null is dropped. ContainsCSC is appended after the loop
        /// because it accumulates over all controls: one cross-section control among many sets it
        /// to True.
        /// </summary>
        private static XmlDocument SerializeToXmlDocument(IComponent[] components)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsClipboardV1></ActiveReportsClipboardV1>");
            XmlNode root = doc.DocumentElement;
            bool containsCSC = false;
            foreach (IComponent component in components)
            {
                SectionReportModel.ARControl ctrl = component as SectionReportModel.ARControl;
                if (ctrl != null)
                {
                    // The node is created empty, WriteXml fills it, and the Type and Modifiers
                    // attributes are appended after that.
                    XmlElement controlNode = (XmlElement)doc.CreateNode(XmlNodeType.Element, "Control", "GrapeCity");
                    ((IPersistControl)ctrl).WriteXml(controlNode);
                    controlNode.Attributes.Append(CreateTypeAttribute(ctrl, doc));
                    controlNode.Attributes.Append(CreateModifiersAttribute(ctrl, doc));
                    root.AppendChild(controlNode);
                    containsCSC |= ctrl is SectionReportModel.CrossSectionControl;
                }
                else
                {
                    var asm = new GrapeCity.ActiveReports.SerializationManager();
                    Hashtable nameTable = new Hashtable();
                    XmlNode node = asm.WriteObject(doc, nameTable, component);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }
            }

            XmlAttribute containsCSCAttribute = doc.CreateAttribute(CSCAttributeName);
            containsCSCAttribute.Value = containsCSC.ToString();
            root.Attributes.Append(containsCSCAttribute);
            return doc;
        }

        /// <summary>
        /// Unlike SerializeToXmlDocument, this method shares one name table across all tray
        /// components and adds no Type, Modifiers or ContainsCSC attributes.
        /// </summary>
        public Stream SerializeTrayItems(IComponent[] components)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsClipboardV1></ActiveReportsClipboardV1>");
            XmlNode root = doc.DocumentElement;

            var asm = new GrapeCity.ActiveReports.SerializationManager();
            Hashtable nameTable = new Hashtable();

            foreach (XmlNode node in components.Select(component => asm.WriteObject(doc, nameTable, component)).Where(node => node != null))
            {
                root.AppendChild(node);
            }
            var stream = new MemoryStream();
            doc.Save(stream);
            stream.Position = 0;
            return stream;
        }

        private static string SafeGetAttributeValue(XmlAttribute attribute)
        {
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// Returns null instead of throwing when the stream is not well-formed XML.
        /// nameConflictResolve may rename each pasted control before the host checks that name for
        /// uniqueness.
        /// </summary>
        public IList<SectionReportModel.ARControl> Deserialize(Stream stream, Func<string, string> nameConflictResolve = null)
        {
            SectionReportModel.ARControl unused = null; // Not really needed but will not compile without this variable
            XmlDocument doc = new XmlDocument();
            XmlTextReader reader = new XmlTextReader(stream);
            // A null resolver keeps the reader from fetching any external DTD or entity the XML
            // refers to.
            reader.XmlResolver = null;
            try
            {
                doc.Load(reader);
                reader.Close();
            }
            catch (Exception)
            {
                // nothing to report
                return null;
            }

            return DeserializeFromXmlDocument(doc, null, ref unused, nameConflictResolve);
        }

        /// <summary>
        /// For each node with a Type attribute, the name is read and passed through
        /// nameConflictResolve, the host creates the control, the modifiers are applied, and then
        /// the rest of the XML is read. The primary item is matched against that XML-derived name,
        /// so it is still found when the host gave the control a different name.
        /// </summary>
        private IList<SectionReportModel.ARControl> DeserializeFromXmlDocument(XmlDocument doc, string primarySelectionName, ref SectionReportModel.ARControl primaryItem, Func<string, string> nameConflictResolve)
        {
            bool checkForPrimaryItem = !string.IsNullOrEmpty(primarySelectionName);

            // Children without a Type attribute, such as tray components, are skipped. The result
            // keeps the same order as the nodes.
            XmlNodeList controlNodes = doc.DocumentElement.ChildNodes;
            var newControls = new List<SectionReportModel.ARControl>(controlNodes.Count);
            for (int i = 0; i < controlNodes.Count; i++)
            {
                XmlNode node = controlNodes[i];
                XmlAttribute typeAttribute = node.Attributes?[TypeAttributeName];
                if (typeAttribute == null)
                    continue;
                string type = typeAttribute.Value;
                string modifiers = SafeGetAttributeValue(node.Attributes[ModifiersAttributeName]);
                string name = SafeGetAttributeValue(node.Attributes["Name"]);
                if (nameConflictResolve != null)
                    name = nameConflictResolve(name);
                var ctrl = CreateControl(type, name);
                if (modifiers != null)
                    SetControlModifiers(ctrl, modifiers);
                // The node's Name is overwritten with the name the host actually assigned before
                // ReadXml reads the node, so any name ReadXml takes from the node matches the
                // control's site.
                XmlNode name1 = node.Attributes["Name"];
                if (name1 != null) name1.Value = ctrl.Name;
                ((IPersistControl)ctrl).ReadXml(node);
                newControls.Add(ctrl);
                if (checkForPrimaryItem)
                {
                    if (string.Equals(primarySelectionName, name, StringComparison.CurrentCulture))
                    {
                        primaryItem = ctrl;
                    }
                }
            }

            return newControls;
        }

        /// <summary>
        /// Enum.Parse turns the stored text back into a MemberAttributes value and throws if the
        /// text names no member; a control without a Modifiers property is left unchanged.
        /// </summary>
        private static void SetControlModifiers(SectionReportModel.ARControl ctrl, string modifiers)
        {
            var modifiersPropertyDescriptor = TypeDescriptor.GetProperties(ctrl).Find(ModifiersAttributeName, true);
            modifiersPropertyDescriptor?.SetValue(ctrl, Enum.Parse(typeof(MemberAttributes), modifiers));
        }

        /// <summary>
        /// The requested name is dropped when it is empty, when the host is not an IContainer, or
        /// when it matches, ignoring case, the site name of any component already in the container;
        /// the host then creates the control without a name. For example, pasting textBox1 next to
        /// an existing TextBox1 takes the unnamed path.
        /// </summary>
        private SectionReportModel.ARControl CreateControl(string type, string name)
        {
            var container = _host as IContainer;
            if (container != null && !string.IsNullOrEmpty(name))
            {
                // Verify that the name is unique
                bool isUnique = true;
                foreach (object o in container.Components)
                {
                    if (string.Compare(((IComponent)o).Site.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        isUnique = false;
                        break;
                    }
                }

                name = isUnique ? name : null;
            }
            else
            {
                name = null;
            }

            if (name == null)
            {
                return (SectionReportModel.ARControl) _host.CreateComponent(GetTypeFromString(type));
            }
            else
            {
                return (SectionReportModel.ARControl) _host.CreateComponent(GetTypeFromString(type), name);
            }
        }

        /// <summary>
        /// names must hold one entry per child node, in the same order; a length mismatch returns
        /// null before anything is created, and a null entry lets the host name that component.
        /// Each node's lowercase type attribute is resolved through the host's
        /// ITypeResolutionService, and ReadObject then fills the created component.
        /// </summary>
        public IComponent[] DeserializeTrayItems(Stream stream, string[] names)
        {
            XmlDocument doc = new XmlDocument();
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            try
            {
                doc.Load(reader);
                reader.Close();
            }
            catch (Exception)
            {
                return null;
            }

            XmlNodeList controlNodes = doc.DocumentElement.ChildNodes;
            IComponent[] controls = new IComponent[controlNodes.Count];
            var asm = new GrapeCity.ActiveReports.SerializationManager();
            Hashtable nameTable = new Hashtable();
            ArrayList errorList = new ArrayList();

            if (controls.Length != names.Length)
                return null;

            var tr = (ITypeResolutionService) _host.GetService(typeof (ITypeResolutionService));

            for (int i = 0; i < controlNodes.Count; i++)
            {
                var node = controlNodes[i];
                string controltype = node.Attributes["type"].Value;
                string name = names[i];
                IComponent c;

                if (name != null)
                    c = _host.CreateComponent(tr.GetType(controltype), name);
                else
                    c = _host.CreateComponent(tr.GetType(controltype));
                asm.ReadObject(c, node, errorList);
                controls[i] = c;
            }

            return controls;
        }

        /// <summary>
        /// Any exception is swallowed, so a failed copy gives the caller no signal.
        /// </summary>
        public void SetClipboard(IComponent[] components, string primarySelectionName)
        {
            try
            {
                var doc = SerializeToXmlDocument(components);
                doc.DocumentElement.SetAttribute("primarySelectionName", primarySelectionName);
                using (var stream = new MemoryStream())
                {
                    doc.Save(stream);
                    // Passing true asks Windows to keep the data on the clipboard after this
                    // application exits; the bytes are the whole XML document, including the
                    // primarySelectionName attribute.
                    Clipboard.SetDataObject(new DataObject("BF71D0F6-E746-11E1-BD07-D4076288709B", stream.ToArray()), true);
                }
            }
            catch (Exception)
            {
                // nothing to report
            }
        }

        /// <summary>
        /// Returns null when the clipboard holds nothing under the designer's format. primaryItem
        /// is reset first, so it stays null unless a control's XML name equals the stored
        /// primarySelectionName.
        /// </summary>
        public IList<SectionReportModel.ARControl> GetClipboardControls(out SectionReportModel.ARControl primaryItem)
        {
            primaryItem = null;
            byte[] data = Clipboard.GetDataObject().GetData("BF71D0F6-E746-11E1-BD07-D4076288709B") as byte[];
            if (data == null)
            {
                // nothing to report
                return null;
            }
            SectionReport report = null;
            if (_host != null)
            {
                report = _host.RootComponent as SectionReport;
                // IsSerializing stays true while the controls are rebuilt.
                if (report != null) report.IsSerializing = true;
            }

            // The finally block clears IsSerializing even if loading or rebuilding throws, so the
            // report is not left in that mode.
            try
            {
                var doc = new XmlDocument();
                doc.Load(new MemoryStream(data));
                // A missing attribute yields null, which turns off the primary-item search.
                String primarySelectionName = doc.DocumentElement.HasAttribute("primarySelectionName") ? doc.DocumentElement.GetAttribute("primarySelectionName") : null;
                return DeserializeFromXmlDocument(doc, primarySelectionName, ref primaryItem, null);
            }
            finally
            {
                if (report != null) report.IsSerializing = false;
            }
        }

        /// <summary>
        /// True when the clipboard holds either the designer's XML format or the
        /// CF_ARDESIGNERCOMPONENTS format, although GetClipboardControls reads only the former.
        /// </summary>
        public static bool ControlsAvailable
        {
            get
            {
                IDataObject data = Clipboard.GetDataObject();
                if (data == null)
                    return false;
                return data.GetDataPresent("BF71D0F6-E746-11E1-BD07-D4076288709B") || data.GetDataPresent("CF_ARDESIGNERCOMPONENTS");
            }
        }

        /// <summary>
        /// Returns false when no designer data is present or when the data is not valid XML;
        /// otherwise it reports the ContainsCSC flag written by SerializeToXmlDocument.
        /// </summary>
        public static bool HasCSCInClipboard()
        {
            byte[] data = Clipboard.GetDataObject().GetData("BF71D0F6-E746-11E1-BD07-D4076288709B") as byte[];
            if (data == null)
            {
                // nothing to report
                return false;
            }
            var doc = new XmlDocument();
            try
            {
                doc.Load(new MemoryStream(data));
            }
            catch (Exception)
            {
                //nothing to report
                return false;
            }
            return bool.Parse(doc.DocumentElement.Attributes[CSCAttributeName].Value);
        }

        /// <summary>
        /// Creates a Type for the specified control type.
        /// </summary>
        public static Type GetTypeFromString(string type)
        {
            // Lowercasing first lets every case label match regardless of the input's case, and
            // the prefix check also ignores case, so
            // GrapeCity.ActiveReports.SectionReportModel.CheckBox becomes checkbox. Some types
            // accept two spellings, such as chart or chartcontrol; any unlisted name, including
            // one fully qualified in another namespace, returns null.
            type = type.ToLower(CultureInfo.InvariantCulture);
            if (type.StartsWith("GrapeCity.ActiveReports.SectionReportModel.",StringComparison.InvariantCultureIgnoreCase))
            {
                type = type.Substring("GrapeCity.ActiveReports.SectionReportModel.".Length);
            }

            switch (type)
            {
                case "textbox": return typeof (SectionReportModel.TextBox);
                case "picture": return typeof (SectionReportModel.Picture);
                case "barcode": return typeof (SectionReportModel.Barcode);
                case "label": return typeof (SectionReportModel.Label);
                case "shape": return typeof (SectionReportModel.Shape);
                case "chart":
                case "chartcontrol": return typeof(SectionReportModel.ChartControl);
                case "checkbox": return typeof(SectionReportModel.CheckBox);
                case "richtextbox":
                case "richtext": return typeof(SectionReportModel.RichTextBox);
                case "pagebreak": return typeof(SectionReportModel.PageBreak);
                case "line": return typeof(SectionReportModel.Line);
                case "reportinfo": return typeof(SectionReportModel.ReportInfo);
                case "oleobject": return typeof(SectionReportModel.OleObject);
                case "subreport": return typeof(SectionReportModel.SubReport);
                case "customcontrol": return typeof(SectionReportModel.CustomControl);
                case "crosssectionbox": return typeof(SectionReportModel.CrossSectionBox);
                case "crosssectionline": return typeof(SectionReportModel.CrossSectionLine);
                case "inputfieldtext": return typeof(SectionReportModel.InputFieldText);
                case "inputfieldcheckbox": return typeof(SectionReportModel.InputFieldCheckBox);
            }
            return null;
        }

        /// <summary>
        /// Round-trips the control through the same XML used for the clipboard, so the copy is a
        /// new host-created component returned as the only list entry. When the original is sited
        /// in the same container, its name is not unique, so the copy is created without a
        /// requested name.
        /// </summary>
        public SectionReportModel.ARControl Clone(SectionReportModel.ARControl ctrl)
        {
            SectionReportModel.ARControl result = null;

            IComponent[] components = new SectionReportModel.ARControl[] { ctrl };
            XmlDocument doc = SerializeToXmlDocument(components);

            return DeserializeFromXmlDocument(doc, null, ref result, null)[0];
        }
    }
}
