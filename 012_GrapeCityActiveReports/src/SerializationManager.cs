/*
 * Converts a section report's layout to and from an XML document, and in a designer also the other
 * components in the host's container. Writing starts at WriteObject, which emits Property and
 * Event elements through WriteProperties and single values through WriteValue as text, Base64
 * Binary, Reference, InstanceDescriptor or Array nodes. While writing, the nametable records each
 * instance already written, so a sited component is written once at top level and appears
 * elsewhere only as a Reference. Reading makes two passes over the top-level Object nodes. The
 * first creates or looks up each instance and registers it by name, and the second applies
 * properties and events, so a Reference can point at an object defined later in the document. Type
 * names go through a lazily chosen ITypeResolutionService that resolves nothing unless a config
 * setting or test flag enables it, and Binary values through BinaryFormatter are gated the same
 * way.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Data;
using System.Runtime.Serialization.Formatters.Binary;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// Class to handle the serialization and deserialization of section report layout.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public class SerializationManager
    {
        /// <summary>
        /// Fallback name for the report when its Name or its name attribute is null or empty.
        /// GetName and WriteProperties use it when writing, and Deserialize uses it when matching
        /// the first Object node, so the report node can be found again after a round trip.
        /// </summary>
        private const string DefaultReportName = "DefaultReport";
        /// <summary>
        /// Designer host; null in run-time use unless Serialize or Deserialize finds one through
        /// the report's site. Once set it stays for later calls on this instance. Whether it is
        /// null decides references, event binding, CreateComponent versus Activator, and clearing
        /// of the container.
        /// </summary>
        private IDesignerHost host = null;
        private IComponentChangeService componentChangeService = null;
        /// <summary>
        /// Fetched from the host on first use and cached. While host is null it returns null and
        /// tries again on the next read, so charts loaded before a host exists get no change
        /// notifications.
        /// </summary>
        private IComponentChangeService ComponentChangeService
        {
            get
            {
                if (componentChangeService == null)
                {
                    if (host != null)
                    {
                        componentChangeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    }
                }
                return componentChangeService;
            }
        }

        /// <summary>
        /// Its direction depends on the operation. While writing, keys are instances and values are
        /// names (WriteObject sets nametable[value] = name). While reading, keys are names and
        /// values are the created instances, which ReadReferenceDescriptor looks up. Serialize,
        /// Deserialize and ReadComponentTray each start with a fresh table.
        /// </summary>
        Hashtable nametable = new Hashtable();					// Maps instances to names
        /// <summary>
        /// Keyed by name; the reading code checks it for an existing instance before creating a new
        /// one. It is reset to an empty table at the start of each read.
        /// </summary>
        Hashtable componentTable = new Hashtable();				// Maintains remaining component instances to be attached.

        /// <summary>
        /// Filter for TypeDescriptor.GetProperties and GetEvents. Members without a DesignOnly
        /// attribute count as DesignOnly(false), the default, so only members explicitly marked
        /// design-only are left out of the XML.
        /// </summary>
        static readonly Attribute[] propertyAttributes = {
                                                             DesignOnlyAttribute.No
                                                         };

        ///<summary>
        /// Constructor to be used for run time usage of the SerializationManager.
        ///</summary>
        public SerializationManager()
        {

        }

        ///<summary>
        /// Constructor to be used for design time usage of the SerializationManager.
        ///</summary>
        public SerializationManager(IDesignerHost host)
        {
            // Supplying the host here makes CreateComponent, DestroyComponent, Reference nodes and
            // event binding available from the first call.
            this.host = host;
        }

        /// <summary>
        /// Flag to manage availability of the <see cref="BinaryFormatter"/> - for tests only.
        /// </summary>
        internal static bool EnableBinaryFormatterForTests { get; set; }

        /// <summary>
        /// Flag to manage availability of the Legacy Deserialization - for tests only.
        /// </summary>
        internal static bool EnableLegacyDeserializationForTests { get; set; }

        /// <summary>
        /// Write a single object to an XML document.
        /// </summary>
        /// <param name="report">Report whose layout to serialize</param>
        /// <returns>A string containing the serialized object</returns>
        public XmlDocument Serialize(SectionReport report)
        {
            // Without a host from the constructor, the report's own site is asked for one. A
            // report sited in a designer is then written with references and events even when the
            // parameterless constructor was used.
            if (host == null)
            {
                IComponent component = report as IComponent;
                if (component != null)
                {
                    if (component.Site != null)
                    {
                        host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    }
                }
            }
            // The document starts as a declaration and an empty root element. It is parsed through
            // a reader with DTD processing prohibited and no resolver.
            XmlDocument document = new XmlDocument();
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (XmlReader reader = XmlReader.Create(new StringReader("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                "<ActiveReportsLayout></ActiveReportsLayout>"), settings))
            {
                document.Load(reader);
            }
            // The component count is only an initial capacity. Without a host, componentTable is
            // reset here as well.
            if (host != null)
            {
                nametable = new Hashtable(host.Container.Components.Count);
            }
            else
            {
                nametable = new Hashtable();
                componentTable = new Hashtable();
            }
            XmlElement root = document.DocumentElement;
            // The root is marked with Version 4; the reading code shown does not check this
            // attribute.
            XmlAttribute attr = document.CreateAttribute("Version");
            attr.Value = "4";
            root.Attributes.Append(attr);

            // The report is always the first child Object. Deserialize treats the first Object
            // node it meets as the report, whatever its type attribute says.
            document.DocumentElement.AppendChild(
                WriteObject(document, nametable, report));

            // Components referenced from the report's properties are written there only as
            // Reference nodes. Their full definitions are appended here as separate top-level
            // Object nodes. The nametable check skips anything WriteObject has already recorded
            // during this call.
            if (host != null)
            {
                foreach (IComponent component in host.Container.Components)
                {
                    if (component != report)
                    {
                        if (!nametable.ContainsKey(component))
                        {
                            document.DocumentElement.AppendChild(WriteObject(document, nametable, component));
                        }
                    }
                }
            }

            return document;
        }

        /// <summary>
        /// Reconstitute the given xml document.
        /// </summary>
        /// <param name="report">Component whose <paramref name="xmlDocument"/> to deserialize.</param>
        /// <param name="xmlDocument">Xml to deserialize</param>
        /// <returns>Array of errors that occurred during deserialization.</returns>
        public ArrayList Deserialize(SectionReport report, XmlDocument xmlDocument)
        {
            // Stays null until the first Object child is seen. That node is then mapped to the
            // report passed in rather than creating a new instance.
            string reportName = null;
            ArrayList errors = new ArrayList();

            // Same host discovery as in Serialize, through the report's site.
            if (host == null)
            {
                IComponent component = report as IComponent;
                if (component != null && component.Site != null)
                {
                    host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                }
            }
            // In a designer, the container is emptied of everything except the report before
            // loading. Copying to an array first means DestroyComponent does not change the
            // collection being walked.
            if (host != null)
            {
                componentTable = new Hashtable(host.Container.Components.Count);
                // clear the component tray
                ICollection components = host.Container.Components;
                if (components != null)
                {
                    var children = new IComponent[components.Count];
                    components.CopyTo(children, 0);
                    for (int i = children.Length - 1; i > -1; i--)
                    {
                        IComponent component = children[i];
                        if (component != (IComponent)report) host.DestroyComponent(component);
                    }
                }
            }
            else
            {
                componentTable = new Hashtable();
            }
            // An exception in either pass stops deserialization at that point. The exception
            // object itself, not just its message, goes into errors, and whatever was already
            // applied stays in place.
            try
            {
                if (host != null)
                {
                    nametable = new Hashtable(host.Container.Components.Count);
                }
                else
                {
                    nametable = new Hashtable();
                }
                // Lazy, so the setting is read and a service chosen only when the first type name
                // needs resolving. Unless the test flag is set or EnableLegacyDeserialization
                // parses as true, the stub is returned and every GetType yields null. Example: the
                // setting is missing, so IsNullOrWhiteSpace is true and the stub is used; "True"
                // parses to true and the real service is used; "yes" fails TryParse and the stub
                // is used.
                var typeResolutionService = new Lazy<ITypeResolutionService>(() =>
                {
                    string legacyDeserializationConfigValue = SectionReport.ConfigurationManager.Settings.Get("EnableLegacyDeserialization");
                    if (!EnableLegacyDeserializationForTests)
                    {
                        if (string.IsNullOrWhiteSpace(legacyDeserializationConfigValue) || !bool.TryParse(legacyDeserializationConfigValue, out var value) || !value)
                        {
                            return new TypeResolutionServiceStub();
                        }
                    }
                    // Without a host a new TypeResolutionService is built. With a host the host's
                    // own service is asked for, and the as cast yields null if the host offers
                    // none.
                    return host == null ?
                        (ITypeResolutionService)new TypeResolutionService() :
                        host.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
                });
                // First pass: instances only, no properties. Every named component is in nametable
                // before the second pass, so Reference nodes can resolve regardless of document
                // order.
                foreach (XmlNode childNode in xmlDocument.DocumentElement.ChildNodes)
                {
                    // A missing name attribute and an empty one both become DefaultReportName,
                    // mirroring GetName at write time. So a report written without a name is
                    // registered as "DefaultReport".
                    if (reportName == null && childNode.Name.Equals("Object"))
                    {
                        XmlAttribute nameAttr = childNode.Attributes["name"];
                        if (nameAttr == null)
                        {
                            reportName = DefaultReportName;
                        }
                        else if (nameAttr.Value == null || nameAttr.Value == string.Empty)
                        {
                            reportName = DefaultReportName;
                        }
                        else
                        {
                            reportName = nameAttr.Value;
                        }
                        nametable.Add(reportName, report);
                    }
                    else if (childNode.Name.Equals("Object"))
                    {
                        // A non-report node whose type cannot be resolved is recorded and skipped.
                        // References to its name later resolve to null.
                        XmlAttribute typeName = childNode.Attributes["type"];
                        if (typeName == null)
                        {
                            errors.Add("<Object> tag is missing required type attribute");
                        }
                        else
                        {
                            Type type = typeResolutionService.Value.GetType(typeName.Value);
                            if (type == null)
                            {
                                errors.Add(string.Format("Type {0} could not be loaded.", typeName.Value));
                            }
                            else
                            {
                                XmlAttribute nameAttribute = childNode.Attributes["name"];
                                object instance;
                                string tempName = string.Empty;
                                if (nameAttribute != null) tempName = nameAttribute.Value;
                                if (tempName == null) tempName = string.Empty;

                                // Only IComponent types get an instance in this pass. Other types
                                // are passed over silently, and their nodes find nothing in
                                // nametable in the second pass.
                                if (typeof(IComponent).IsAssignableFrom(type))
                                {
                                    // An instance already in componentTable under this name is
                                    // reused. Otherwise a designer creates and sites the
                                    // component, under the given name when there is one and under
                                    // a host-chosen name otherwise. At run time Activator needs a
                                    // public parameterless constructor.
                                    if (componentTable.Contains(tempName))
                                    {
                                        instance = componentTable[tempName];
                                    }
                                    else if (host != null)
                                    {
                                        if (nameAttribute == null || tempName == string.Empty)
                                        {
                                            instance = host.CreateComponent(type);
                                        }
                                        else
                                        {
                                            instance = host.CreateComponent(type, tempName);
                                        }
                                    }
                                    else
                                    {
                                        instance = Activator.CreateInstance(type);
                                    }
                                    // Controls get a back-pointer to the report being loaded
                                    // before their properties are read in the second pass.
                                    if (instance is ARControl)
                                    {
                                        ((ARControl)instance).m_theReport = report;
                                    }
                                    // reset the collection because the collection will be populated again with deserialization.
                                    if (instance is Section)
                                    {
                                        (instance as Section).Controls.Clear();
                                    }
                                    // Hashtable.Add throws ArgumentException when two Object nodes
                                    // share a name, or when a later node repeats the report's
                                    // name. The catch below then records it, and the second pass
                                    // never runs, so no properties are applied at all.
                                    nametable.Add(nameAttribute.Value, instance);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any top-level node other than an Object element is recorded and skipped.
                        // This includes XML comment nodes, whose Name is "#comment".
                        errors.Add(string.Format("Node type {0} is not allowed here.", childNode.Name));
                    }
                }
                // Second pass. The node whose name, after the same empty-to-default mapping,
                // equals reportName is applied to the report; other named nodes go to the instance
                // registered in the first pass. Example: the first node has no name, so reportName
                // is "DefaultReport", and a later node explicitly named "DefaultReport" is also
                // applied to the report.
                foreach (XmlNode childNode in xmlDocument.DocumentElement.ChildNodes)
                {
                    XmlAttribute nameAttr = childNode.Attributes["name"];
                    if (childNode.Name.Equals("Object") && reportName.CompareTo(string.IsNullOrEmpty(nameAttr?.Value) ? DefaultReportName : nameAttr.Value) == 0)
                    {
                        ReadObject(report, childNode, errors, typeResolutionService);
                    }
                    else if (childNode.Name.Equals("Object") && nameAttr != null)
                    {
                        // A name missing from nametable, because its type failed or was not a
                        // component, gives null from the Hashtable indexer. The node is skipped
                        // without a second error.
                        IComponent component = nametable[nameAttr.Value] as IComponent;
                        if (component != null)
                        {
                            ReadObject(component, childNode, errors, typeResolutionService);
                        }
                    }
                    else
                    {
                        // Unnamed Object nodes other than the report also land here and are
                        // reported with the generic message, with Object as the node type.
                        errors.Add(string.Format("Node type {0} is not allowed here.", childNode.Name));
                    }
                }
            }
            catch (Exception e)
            {
                errors.Add(e);
            }
            return errors;
        }

        /// <summary>
        /// Reconstitute a stream into its object.
        /// </summary>
        /// <param name="report">Report whose layout in <paramref name="stream"/>.</param>
        /// <param name="stream">Xml to deserialize.</param>
        /// <returns>Array of errors that occurred during deserialization.</returns>
        public ArrayList Deserialize(SectionReport report, Stream stream)
        {
            // Parses the stream with DTDs prohibited and no resolver. CloseInput false leaves the
            // caller's stream open after loading. Malformed XML throws to the caller here instead
            // of being collected into errors.
            XmlDocument document = new XmlDocument();
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                CloseInput = false
            };
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                document.Load(reader);
            }
            return Deserialize(report, document);
        }

        /// <summary>
        /// Reconstitute a file into its object.
        /// </summary>
        /// <param name="report">Report whose layout in <paramref name="fileName"/>.</param>
        /// <param name="fileName">File path to deserialize.</param>
        /// <returns>Array of errors that occurred during deserialization.</returns>
        public ArrayList Deserialize(SectionReport report, string fileName)
        {
            // The reader opens and closes the file itself. As with the stream overload, parse
            // errors throw instead of being returned in the list.
            XmlDocument document = new XmlDocument();
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                document.Load(reader);
            }
            return Deserialize(report, document);
        }

        /// <summary>
        /// Determines if the given type converter can convert to and from the
        /// given type.
        /// </summary>
        private bool GetConversionSupported(TypeConverter converter, Type conversionType)
        {
            // Requires both directions, because the same converter must read back what it writes.
            // A converter that can only produce a string, or only parse one, does not qualify for
            // the string form, and WriteValue falls through to its next option.
            return converter.CanConvertFrom(conversionType) && converter.CanConvertTo(conversionType);
        }

        /// <summary>
        /// Reads an event from an xml node and adds it to the given instance.
        /// </summary>
        private void ReadEvent(XmlNode childNode, object instance, ArrayList errors)
        {
            // Events bind only in a designer. The event binding service exposes each event as a
            // property whose string value is the handler method name, and without it every Event
            // element becomes an error.
            if (host == null)
            {
                errors.Add("Unable to contact event binding service so we can't bind any events");
                return;
            }
            IEventBindingService eb = host.GetService(typeof(IEventBindingService)) as IEventBindingService;
            if (eb == null)
            {
                errors.Add("Unable to contact event binding service so we can't bind any events");
                return;
            }

            XmlAttribute nameAttr = childNode.Attributes["name"];
            if (nameAttr == null)
            {
                errors.Add("No event name");
                return;
            }
            // The event is looked up by its name attribute among the events TypeDescriptor exposes
            // for this instance. A name not found is reported and skipped.
            EventDescriptor descriptor = TypeDescriptor.GetEvents(instance)[nameAttr.Value];
            if (descriptor == null)
            {
                errors.Add(string.Format("Event {0} does not exist on {1}", nameAttr.Value, instance.GetType().FullName));
                return;
            }
            // Setting the event property to the element's text assigns the handler by name. If the
            // service rejects it, only the exception message is kept.
            PropertyDescriptor property = eb.GetEventProperty(descriptor);
            try
            {
                property.SetValue(instance, childNode.InnerText);
            }
            catch (Exception e)
            {
                errors.Add(e.Message);
            }
        }

        /// <summary>
        /// Reads an instance descriptor from the given stream
        /// </summary>
        private object ReadInstanceDescriptor(XmlNode node, ArrayList errors, Lazy<ITypeResolutionService> typeResolutionService)
        {
            // Rebuilds a value by calling a constructor on the type in the type attribute, with
            // arguments from the Argument children, then applies any Property children. The same
            // message is reused for a missing attribute and for an unresolvable type. With the
            // stub service this always fails and returns null.
            XmlAttribute attr = node.Attributes["type"];
            if (attr == null)
            {
                errors.Add("No member attribute on instance descriptor");
                return null;
            }
            Type descType = typeResolutionService.Value.GetType(attr.Value);
            if (descType == null)
            {
                errors.Add("No member attribute on instance descriptor");
                return null;
            }

            // Get the method arguments.  They'll either be direct values or they'll
            // be reference values.  They could also be other instance descriptors.
            int i = 0;
            // The array is sized by the number of Argument children only, so Property children
            // mixed in do not shift positions. Each Argument's type attribute, which
            // WriteInstanceDescriptor fills with the argument's runtime type, selects the
            // overload. Example: arguments typed System.Int32 and System.String select a
            // constructor taking (int, string).
            Type[] argTypes = null;
            if (node.ChildNodes.Count > 0)
            {
                argTypes = new Type[node.SelectNodes("Argument").Count];
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // childNode could be "Argument", denoting the argument
                    // of the instance descriptor, or "Property", which is any simple
                    // properties setup in case the InstanceDescriptor is partial.
                    if (!childNode.Name.Equals("Argument")) continue;
                    attr = childNode.Attributes["type"];
                    Type argType = typeResolutionService.Value.GetType(attr.Value);
                    if (argType == null)
                    {
                        errors.Add(string.Format("Type {0} could not be loaded.", attr.Value));
                        return null;
                    }
                    argTypes[i++] = argType;
                }
            }

            // Now locate the member.
            MemberInfo mi = descType.GetConstructor(argTypes);
            object[] argValues = null;
            // Each argument is converted again against the parameter type actually found, using
            // that type's converter with no property descriptor, so text goes through
            // ConvertFromInvariantString. A conversion that fails becomes a null argument rather
            // than aborting.
            if (mi is MethodBase)
            {
                ParameterInfo[] parameters = ((MethodBase)mi).GetParameters();
                argValues = new object[parameters.Length];
                i = 0;
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name.Equals("Argument"))
                    {
                        object value;
                        if (!ReadValue(childNode,
                            TypeDescriptor.GetConverter(parameters[i].ParameterType),
                            null, parameters[i].ParameterType, errors, typeResolutionService, out value))
                        {
                            value = null;
                        }
                        argValues[i++] = value;
                    }
                }
                if (i != parameters.Length)
                {
                    errors.Add(string.Format("Member {0} requires {1} arguments, not {2}.", mi.Name, argValues.Length, i));
                    return null;
                }
            }

            InstanceDescriptor id;
            object result;
            try
            {
                // Invoke runs the constructor. Any exception, including an argument mismatch, is
                // reduced to its message, and the whole value becomes null.
                id = new InstanceDescriptor(mi, argValues);
                result = id.Invoke();

            }
            catch (Exception e)
            {
                errors.Add(e.Message);
                return null;
            }
            // Now, process any other properties that have been written out for partial descriptors.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Properties of a partial descriptor are applied after construction through
                // ReadProperty. Nested content, collections and references work here as they do on
                // top-level objects.
                if (childNode.Name.Equals("Property"))
                {
                    ReadProperty(childNode, result, errors, typeResolutionService);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a reference from the given stream
        /// </summary>
        private object ReadReferenceDescriptor(XmlNode node, ArrayList errors)
        {
            // Resolves a Reference against nametable, which during reading maps names to
            // instances. An unknown name returns null without an error; every caller treats null
            // as failure.
            XmlAttribute name = node.Attributes["name"];
            if (name == null)
            {
                errors.Add("No member attribute on instance descriptor");
                return null;
            }
            return nametable[name.Value];
        }

        /// <summary>
        /// Reads properties and events from the xml node and applies them to the object.
        /// </summary>
        public void ReadObject(IComponent component, XmlNode node, ArrayList errors, ITypeResolutionService typeResolutionService)
        {
            // Public entry for callers that already hold a resolution service. It is wrapped in a
            // Lazy that just returns it, so the private overloads see the same shape as
            // Deserialize's lazily chosen service.
            ReadObject(component, node, errors, new Lazy<ITypeResolutionService>(() => typeResolutionService));
        }

        /// <summary>
        /// Reads properties and events from the xml node and applies them to the object.
        /// </summary>
        private void ReadObject(IComponent component, XmlNode node, ArrayList errors, Lazy<ITypeResolutionService> typeResolutionService)
        {
            // Applies one Object node to an existing component. Charts read the whole element,
            // with change notifications around it when a designer supplies the service.
            // IXmlSerializable components read their first child, which is what WriteObject
            // produces for them. All others get their Property and Event children. An exception is
            // kept as its full ToString text.
            try
            {
                if (component is GrapeCity.ActiveReports.SectionReportModel.ChartControl)
                {
                    if (ComponentChangeService != null)
                    {
                        ComponentChangeService.OnComponentChanging(component, null);
                    }
                    IPersistControl persist = component as IPersistControl;
                    if (persist != null)
                    {
                        persist.ReadXml(node as XmlElement);
                    }
                    if (ComponentChangeService != null)
                    {
                        ComponentChangeService.OnComponentChanged(component, null, null, null);
                    }
                }
                else if (component is IXmlSerializable)
                {
                    // A node with no children leaves the component unchanged. Only ChildNodes[0]
                    // is read, and any further children are ignored.
                    if (node.ChildNodes.Count == 0)
                    {
                        return;
                    }

                    using (XmlNodeReader subNodeReader = new XmlNodeReader(node.ChildNodes[0]))
                    {
                        ((IXmlSerializable)component).ReadXml(subNodeReader);
                    }
                }
                else
                {
                    // Children other than Property and Event are ignored here without an error.
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name.Equals("Property"))
                        {
                            ReadProperty(childNode, component, errors, typeResolutionService);
                        }
                        else if (childNode.Name.Equals("Event"))
                        {
                            ReadEvent(childNode, component, errors);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errors.Add(e.ToString());
            }
        }

        /// <summary>
        /// Reads properties and events from the xml node to create an object.
        /// </summary>
        private object ReadObject(XmlNode node, ArrayList errors, Lazy<ITypeResolutionService> typeResolutionService)
        {
            // Creates a new object from a nested Object element reached through ReadValue,
            // returning it or null when type resolution fails.
            object result = null;
            try
            {
                {
                    XmlAttribute typeName = node.Attributes["type"];
                    if (typeName == null)
                    {
                        errors.Add("<Object> tag is missing required type attribute");
                        return null;
                    }
                    Type type = typeResolutionService.Value.GetType(typeName.Value);
                    if (type == null)
                    {
                        errors.Add(string.Format("Type {0} could not be loaded.", typeName.Value));
                        return null;
                    }

                    XmlAttribute nameAttribute = node.Attributes["name"];
                    // The name starts from the name attribute, but the first Property named Name
                    // with non-empty text overrides it. Example: an element with name "a" and a
                    // Name property "b" uses "b".
                    string name = string.Empty;
                    if (nameAttribute != null) name = nameAttribute.Value;
                    if (name == null) name = string.Empty;

                    //if name is empty, use name or key to CreateComponent. 
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name.Equals("Property"))
                        {
                            XmlAttribute propName = childNode.Attributes["name"];
                            if (propName != null && propName.Value == "Name" && childNode.InnerText != string.Empty)
                            {
                                name = childNode.InnerText;
                                break;
                            }
                        }
                    }
                    // With a host, the component is created through it. It is named only when the
                    // element had a name attribute and the final name is non-empty. Example: no
                    // name attribute but a Name property "b" still calls the unnamed
                    // CreateComponent(type). Without a host, Activator needs a public
                    // parameterless constructor.
                    if (typeof(IComponent).IsAssignableFrom(type))
                    {
                        if (componentTable.Contains(name))
                        {
                            result = componentTable[name];
                        }
                        if (host != null)
                        {
                            if (nameAttribute == null || name == string.Empty)
                            {
                                result = host.CreateComponent(type);
                            }
                            else
                            {
                                result = host.CreateComponent(type, name);
                            }
                        }
                        else
                        {
                            result = Activator.CreateInstance(type);
                        }
                    }
                    else
                    {
                        result = Activator.CreateInstance(type);
                    }

                    // A chart is handed the whole element, matching how WriteObject lets a chart
                    // write itself. Other results get their Property and Event children; Event
                    // children error out unless a host is present.
                    if (result is ChartControl)
                    {
                        IPersistControl persist = result as IPersistControl;
                        if (persist != null)
                        {
                            persist.ReadXml(node as XmlElement);
                        }
                    }
                    else
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.Name.Equals("Property"))
                            {
                                ReadProperty(childNode, result, errors, typeResolutionService);
                            }
                            else if (childNode.Name.Equals("Event"))
                            {
                                ReadEvent(childNode, result, errors);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception after construction still returns the partly populated instance,
                // because result is already assigned. The full exception text is recorded.
                errors.Add(e.ToString());
            }
            return result;
        }

        /// <summary>
        /// Reads properties and events from the xml node and applies them to the object.
        /// </summary>
        private object ReadObject(SectionReport report, XmlNode node, ArrayList errors, Lazy<ITypeResolutionService> typeResolutionService)
        {
            // The report already exists, so the type attribute only has to be present; its value
            // is neither resolved nor compared with the report's actual type. Properties and
            // events are applied in document order.
            try
            {
                if (node.Attributes["type"] == null)
                {
                    errors.Add("<Object> tag is missing required type attribute");
                    return report;
                }
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name.Equals("Property"))
                    {
                        ReadProperty(childNode, report, errors, typeResolutionService);
                    }
                    else if (childNode.Name.Equals("Event"))
                    {
                        ReadEvent(childNode, report, errors);
                    }
                }

            }
            catch (Exception e)
            {
                errors.Add(e.ToString());
            }
            return report;
        }

        /// <summary>
        /// Reads a property from the xml node and applies it to the object.
        /// </summary>
        private void ReadProperty(XmlNode node, object instance, ArrayList errors, Lazy<ITypeResolutionService> typeResolutionService)
        {
            // Handles three shapes. Content lists are cleared and refilled from Item and Reference
            // children. Other content values get their nested Property children applied in place.
            // Everything else is read with ReadValue and assigned through the descriptor.
            XmlAttribute nameAttr = node.Attributes["name"];
            if (nameAttr == null)
            {
                errors.Add("Property has no name");
                return;
            }
            string property = nameAttr.Value;
            //Backward Compatibility for Picture Control. Data -> ImageData
            if (instance is Picture && nameAttr.Value == "Data") property = "ImageData";
            // Lookup is by exact name. An unknown name records an error and only this element is
            // skipped, so the rest of the object still loads.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(instance)[property];
            if (descriptor == null)
            {
                errors.Add(string.Format("Property {0} does not exist on {1}", property, instance.GetType().FullName));
                return;
            }
            // StyleSheet properties are recognised by the type's full name and treated as content
            // even without the attribute, mirroring WriteProperties, which forces Content for that
            // type. Content values are changed in place through the current value, and the
            // property setter is not called.
            if (descriptor.Attributes.Contains(DesignerSerializationVisibilityAttribute.Content)
                || descriptor.PropertyType.FullName == "GrapeCity.ActiveReports.StyleSheet")
            {
                object value = descriptor.GetValue(instance);
                if (value is IList)
                {
                    IList list = value as IList;
                    // The list is emptied from the end before refilling, so a reload replaces the
                    // entries rather than appending to them. An Item that then fails just leaves
                    // the list shorter.
                    for (int i = list.Count - 1; i > -1; i--)
                    {
                        list.RemoveAt(i);
                    }
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name.Equals("Item"))
                        {
                            XmlAttribute typeName = childNode.Attributes["type"];
                            if (typeName == null)
                            {
                                errors.Add("Item has no type attribute");
                                continue;
                            }
                            Type type = typeResolutionService.Value.GetType(typeName.Value);
                            if (type == null)
                            {
                                errors.Add(string.Format("Item type {0} could not be found.", typeName.Value));
                                continue;
                            }
                            object itemValue;
                            // Each Item is decoded with its own type's converter and no property
                            // descriptor, so plain text takes the ConvertFromInvariantString path
                            // in ReadValue.
                            if (ReadValue(childNode, TypeDescriptor.GetConverter(type), null, type, errors, typeResolutionService, out itemValue))
                            {
                                try
                                {
                                    ((IList)value).Add(itemValue);
                                }
                                catch (Exception e)
                                {
                                    errors.Add(e.Message);
                                }
                            }
                        }
                        else if (childNode.Name.Equals("Reference"))
                        {
                            object referenceValue = ReadReferenceDescriptor(childNode, errors);
                            if (referenceValue != null)
                            {
                                try
                                {
                                    // Section and control collections are added to through their
                                    // typed Add methods instead of IList.Add. The as cast turns a
                                    // reference of the wrong type into null.
                                    if (value is SectionCollection)
                                    {
                                        (value as SectionCollection).Add(referenceValue as Section);
                                    }
                                    else if (value is ControlCollection)
                                    {
                                        (value as ControlCollection).Add(referenceValue as ARControl);
                                    }
                                    else
                                        ((IList)value).Add(referenceValue);
                                }
                                catch (Exception e)
                                {
                                    errors.Add(e.Message);
                                }
                            }
                        }
                        else
                        {
                            errors.Add(string.Format("Only Item elements are allowed in collections, not {0} elements.", childNode.Name));
                            continue;
                        }
                    }
                }
                else
                {
                    // handle nested properties
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        // A non-list content value is filled through its own descriptors, one
                        // Property child at a time. Any other element is reported and the rest
                        // continue.
                        if (childNode.Name.Equals("Property"))
                        {
                            ReadProperty(childNode, value, errors, typeResolutionService);
                        }
                        else
                        {
                            errors.Add(string.Format("Only Property elements are allowed in content properties, not {0} elements.", childNode.Name));
                        }
                    }
                }
            }
            else
            {
                object value;
                // The descriptor's own converter is passed in, and ReadValue's text path also
                // tries the property type's converter. Only a true return assigns, so a failure
                // keeps the current value. An element with no children returns true with null, so
                // an empty Property element sets the property to null.
                if (ReadValue(node, descriptor.Converter, descriptor, instance.GetType(), errors, typeResolutionService, out value))
                {
                    try
                    {
                        descriptor.SetValue(instance, value);
                    }
                    catch (Exception e)
                    {
                        errors.Add(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Attempts to read a value from the given node.
        /// </summary>
        private bool ReadValue(XmlNode node, TypeConverter converter, PropertyDescriptor pd,
            Type type, ArrayList errors, Lazy<ITypeResolutionService> typeResolutionService, out object value)
        {
            // The decision rests on the first child node, because each branch returns, except an
            // Array whose type cannot be resolved, which moves on to the next child. Text is
            // parsed by converters, Binary is Base64 decoded, and the other element kinds go to
            // their own readers. Any exception becomes its message and a false return.
            value = null;
            try
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.NodeType == XmlNodeType.Text)
                    {
                        // A converter recognizes this text as it's native type.
                        // Just use the converter to convert this to it's actual type.
                        if (pd != null)
                        {
                            // With a property descriptor, the property type's converter is tried
                            // first. A SingleConverter parses invariantly, so "1.5" becomes 1.5f
                            // under any culture. Otherwise ConvertTo is called with the text as
                            // the value. If that gives null or throws, the descriptor's converter
                            // parses the text invariantly instead.
                            TypeConverter tc = TypeDescriptor.GetConverter(pd.PropertyType);
                            if (tc != null && tc.CanConvertFrom(typeof(string)))
                            {
                                try
                                {
                                    if (tc is System.ComponentModel.SingleConverter)
                                    {
                                        value = tc.ConvertFromInvariantString(node.InnerText);
                                    }
                                    else if (tc.CanConvertTo(pd.PropertyType))
                                    {
                                        value = tc.ConvertTo(node.InnerText, pd.PropertyType);
                                    }
                                    if (value == null)
                                    {
                                        value = converter.ConvertFromInvariantString(node.InnerText);
                                    }
                                    return true;
                                }
                                catch
                                {
                                    value = converter.ConvertFromInvariantString(node.InnerText);
                                    return true;
                                }
                            }
                        }
                        // Without a descriptor, as for collection items and constructor arguments,
                        // or when the property type's converter cannot read strings, the supplied
                        // converter parses the element's whole InnerText in the invariant culture.
                        // That matches the invariant output of WriteValue.
                        value = converter.ConvertFromInvariantString(node.InnerText);
                        return true;
                    }
                    else if (childNode.Name.Equals("Binary"))
                    {
                        // The value was binary serialized.  De-serialize it.
                        byte[] buffer = Convert.FromBase64String(childNode.InnerText);

                        // The Base64 is decoded first, so malformed text throws FormatException
                        // into the catch below. A converter that handles byte[] in both directions
                        // rebuilds the value, matching WriteValue's byte[] branch.
                        if (GetConversionSupported(converter, typeof(byte[])))
                        {
                            value = converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, buffer);
                            return true;
                        }

                        // NOTE: Legacy binary deserialization is enabled only by user's config file
                        var enableBinaryFormatterDeserializationConfigValue = SectionReport.ConfigurationManager.Settings.Get("EnableBinaryFormatterDeserialization");
                        // Otherwise BinaryFormatter is used only when the test flag is set or
                        // EnableBinaryFormatterDeserialization parses as true. If neither holds,
                        // an error asks for the setting, and false leaves the property unchanged.
                        // Example: a missing setting or "no" is rejected; "true" is accepted.
                        if (!EnableBinaryFormatterForTests)
                        {
                            if (string.IsNullOrWhiteSpace(enableBinaryFormatterDeserializationConfigValue) || !bool.TryParse(enableBinaryFormatterDeserializationConfigValue, out var value1) || !value1)
                            {
                                errors.Add("Turn on EnableBinaryFormatterDeserialization config setting");
                                value = null;
                                return false;
                            }
                        }

                        BinaryFormatter formatter = new BinaryFormatter();
                        MemoryStream ms = new MemoryStream(buffer);
                        value = formatter.Deserialize(ms);
                        return true;
                    }
                    else if (childNode.Name.Equals("InstanceDescriptor"))
                    {
                        // This is an instance descriptor.  We need to reconstitute the instance.
                        value = ReadInstanceDescriptor(childNode, errors, typeResolutionService);
                        // The nested readers signal failure with null, so a null result is always
                        // counted as failure.
                        return (value != null);
                    }
                    else if (childNode.Name.Equals("Reference"))
                    {
                        // This is a reference descriptor.  We need to reconstitute the instance.
                        value = ReadReferenceDescriptor(childNode, errors);
                        return (value != null);
                    }
                    else if (childNode.Name.Equals("Object"))
                    {
                        // This is an object that follows the Object serilization scheme.
                        value = ReadObject(childNode, errors, typeResolutionService);
                        return (value != null);
                    }
                    else if (childNode.Name.Equals("Array"))
                    {
                        // This is an Array type.  Get out the element type first.
                        string tname = childNode.Attributes["type"].Value;
                        // WriteValue puts the runtime type of the first element in this attribute,
                        // so it resolves to the element type. If it cannot be resolved, an error
                        // naming the element is added and the loop goes on to the next child; with
                        // none left the method returns true with a null value.
                        Type arrayType = typeResolutionService.Value.GetType(tname);
                        if (arrayType == null)
                        {
                            errors.Add(string.Format("Unexpected element type {0}", childNode.Name));
                            continue;
                        }
                        value = ReadArray(childNode, arrayType, errors, typeResolutionService);
                        return (value != null);
                    }
                    else
                    {
                        errors.Add(string.Format("Unexpected element type {0}", childNode.Name));
                        value = null;
                        return false;
                    }
                }
                // if we hit here there are no type or text nodes left over in this node to process.
                value = null;
                return true;
            }
            catch (Exception e)
            {
                errors.Add(e.Message);
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Reads an array from the Xml nodes
        /// </summary>
        private object ReadArray(XmlNode node, Type arrayType, ArrayList errors, Lazy<ITypeResolutionService> typeResolutionService)
        {
            // The array length is the count of all child nodes, and skipped children do not
            // advance index. Example: three children where the second has no type attribute fill
            // slots 0 and 1, and slot 2 keeps the element type's default. An Item whose value
            // fails to read still advances index, leaving a default at its position.
            object collection = Array.CreateInstance(arrayType, node.ChildNodes.Count);
            if (collection == null)
            {
                return null;
            }
            if (collection is IList)
            {
                int index = 0;
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name.Equals("Item"))
                    {
                        XmlAttribute typeName = childNode.Attributes["type"];
                        if (typeName == null)
                        {
                            errors.Add("Item has no type attribute");
                            continue;
                        }
                        Type type = typeResolutionService.Value.GetType(typeName.Value);
                        if (type == null)
                        {
                            errors.Add(string.Format("Item type {0} could not be found.", typeName.Value));
                            continue;
                        }
                        object value;
                        if (ReadValue(childNode, TypeDescriptor.GetConverter(type), null, type, errors, typeResolutionService, out value))
                        {
                            try
                            {
                                ((IList)collection)[index] = value;

                            }
                            catch (Exception e)
                            {
                                errors.Add(e.Message);
                            }
                        }
                    }
                    else if (childNode.Name.Equals("Reference"))
                    {
                        object referenceValue = ReadReferenceDescriptor(childNode, errors);
                        if (referenceValue != null)
                        {
                            try
                            {
                                ((IList)collection)[index] = referenceValue;
                            }
                            catch (Exception e)
                            {
                                errors.Add(e.Message);
                            }
                        }
                    }
                    else
                    {
                        errors.Add(string.Format("Only Item elements are allowed in collections, not {0} elements.", childNode.Name));
                        continue;
                    }
                    // Advances only after an Item or Reference child, whether or not its value was
                    // stored.
                    index++;
                }
                return collection;
            }
            return null;
        }

        /// <summary>
        /// Writes a binary serialized object to the xml document and stream.
        /// </summary>
        private XmlNode WriteBinary(XmlDocument document, byte[] value)
        {
            // The reading side decodes this text with Convert.FromBase64String before choosing
            // between the converter and BinaryFormatter.
            XmlElement binaryElement = document.CreateElement("Binary");
            binaryElement.InnerText = Convert.ToBase64String(value);
            return binaryElement;
        }

        /// <summary>
        /// Writes a collection to the xml node list.
        /// </summary>
        private void WriteCollection(XmlDocument document, IList list, IDictionary nametable, XmlNode parent)
        {
            // In a designer, each entry sited in the host's container becomes a Reference by site
            // name, and Serialize writes its full definition as a top-level Object. Any other
            // entry becomes an Item element typed with its runtime full name. A component is
            // written inside it as a nested Object, and any other value through WriteValue.
            foreach (object value in list)
            {
                if (host != null)
                {
                    if (value is IComponent)
                    {
                        if (((IComponent)value).Site != null && ((IComponent)value).Site.Container == host.Container)
                        {
                            parent.AppendChild(WriteReference(document, (IComponent)value));
                            continue;
                        }
                    }
                }
                XmlNode node = document.CreateElement("Item");
                XmlAttribute attr = document.CreateAttribute("type");
                // Only the full name is written, with no assembly, so reading depends on the
                // resolution service finding the type by this name.
                attr.Value = value.GetType().FullName;
                node.Attributes.Append(attr);
                if (value is IComponent)
                {
                    node.AppendChild(WriteObject(document, nametable, value));
                }
                else
                {
                    WriteValue(document, nametable, value, node);
                }
                parent.AppendChild(node);
            }
        }

        /// <summary>
        /// Writes an instance descriptor to the xml document and stream.
        /// </summary>
        private XmlNode WriteInstanceDescriptor(XmlDocument document, IDictionary nametable, InstanceDescriptor desc, object value)
        {
            // The type attribute holds the declaring type of the descriptor's member, which
            // ReadInstanceDescriptor searches for a matching constructor. Null arguments produce
            // no Argument element.
            XmlNode new_node = document.CreateElement("InstanceDescriptor");
            XmlAttribute attr = document.CreateAttribute("type");
            attr.Value = desc.MemberInfo.DeclaringType.FullName;
            new_node.Attributes.Append(attr);
            foreach (object obj in desc.Arguments)
            {
                if (obj != null)
                {
                    XmlNode childNode = document.CreateElement("Argument");
                    // Argument's can be simple types.  If the specified type
                    // can not be serialized using simple text serialization,
                    // we need to mark it with the type it came from.
                    if (WriteValue(document, nametable, obj, childNode))
                    {
                        attr = document.CreateAttribute("type");
                        attr.Value = obj.GetType().FullName;
                        childNode.Attributes.Append(attr);
                        new_node.AppendChild(childNode);
                    }
                }
            }
            // Most InstanceDescriptor's are "Complete" descriptions of a
            // constructor.  However, partial descriptors return from an
            // override ConvertTo() on the type converter, when obj is queried
            // for it's description.  We need to handle that by writing out
            // all publicly read/write settable properties of the object and
            // storing the value's along with the descriptor, so that when 
            // the instance is reconstituted, and its partially populated, 
            // we will end up fully populating that instance.
            if (!desc.IsComplete)
            {
                // The same DesignOnly filter and the "Property" element name are used as for
                // objects, and ReadInstanceDescriptor applies these after Invoke.
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, propertyAttributes);
                WriteProperties(document, nametable, props, value, new_node, "Property");
            }

            return new_node;
        }

        /// <summary>
        /// Writes an object to the xml document, using the properties and
        /// converter from descriptor.
        /// </summary>
        public XmlNode WriteObject(XmlDocument document, IDictionary nametable, object value)
        {
            // Writes one Object element whose type attribute holds the runtime full name without
            // an assembly.
            XmlNode node = document.CreateElement("Object");
            XmlAttribute attr = document.CreateAttribute("type");
            Type valueType = value.GetType();
            Assembly assembly = valueType.Assembly;
            assembly.GetName();
            attr.Value = string.Format("{0}",
                valueType.FullName);
            node.Attributes.Append(attr);

            IComponent component = value as IComponent;
            // A sited component uses its site name; anything else uses GetName. Either way
            // nametable maps the instance to that name, which Serialize and WriteComponentTray
            // check to avoid writing the same component twice. An empty name gets no name
            // attribute but is still recorded. Example: a Field with a null Name gives "" from
            // GetName and so no attribute.
            if (component != null && component.Site != null && component.Site.Name != null)
            {
                XmlAttribute nameAttr = document.CreateAttribute("name");
                nameAttr.Value = component.Site.Name;
                node.Attributes.Append(nameAttr);
                nametable[value] = component.Site.Name;
            }
            else
            {
                string name = GetName(value);
                if (name != null && name != string.Empty)
                {
                    XmlAttribute nameAttr = document.CreateAttribute("name");
                    nameAttr.Value = name;
                    node.Attributes.Append(nameAttr);
                }
                nametable[value] = name;
            }

            if (component != null)
            {
                // A chart writes itself into the Object element, and ReadObject hands the same
                // element back to it.
                if (component is ChartControl)
                {
                    IPersistControl persist = component as IPersistControl;
                    if (persist != null)
                    {
                        persist.WriteXml(node as XmlElement);
                    }
                }
                else if (component is IXmlSerializable)
                {
                    StringBuilder xData = new StringBuilder();
                    using (XmlWriter sw = XmlWriter.Create(xData))
                    {
                        // The XmlSerializer output for the runtime type is parsed into a separate
                        // document and imported as the element's only child. ReadObject reads it
                        // back from ChildNodes[0].
                        XmlSerializer ser = new XmlSerializer(component.GetType());
                        ser.Serialize(sw, component);
                        sw.Flush();
                    }
                    XmlDocument subNodeDoc = new XmlDocument();
                    var settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Prohibit,
                        XmlResolver = null,
                    };
                    using (XmlReader reader = XmlReader.Create(new StringReader(xData.ToString()), settings))
                    {
                        subNodeDoc.Load(reader);
                    }
                    XmlNode subNode = document.ImportNode(subNodeDoc.DocumentElement, true);
                    node.AppendChild(subNode);
                }
                else
                {
                    // Handle the normal properties.
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, propertyAttributes);
                    WriteProperties(document, nametable, properties, value, node, "Property");

                    // Handle the events
                    EventDescriptorCollection events = TypeDescriptor.GetEvents(value, propertyAttributes);
                    if (host != null)
                    {
                        var es = host.GetService(typeof(IEventBindingService)) as IEventBindingService;
                        if (es != null)
                        {
                            // The event binding service turns events into properties whose value
                            // is the handler name, so they are written as Event elements with text
                            // that ReadEvent reads back. Without a host, no events are written.
                            properties = es.GetEventProperties(events);
                            WriteProperties(document, nametable, properties, value, node, "Event");
                        }
                    }
                }
            }
            else
            {
                // A non-component value is written inline into the Object element through
                // WriteValue.
                WriteValue(document, nametable, value, node);
            }

            return node;
        }

        /// <summary>
        /// Writes the given property collection to the given node.
        /// </summary>
        private void WriteProperties(XmlDocument document,
            IDictionary nameTable,
            PropertyDescriptorCollection properties,
            object value,
            XmlNode parent, string elementName)
        {
            XmlNode propertyNode;
            XmlAttribute attr;
            object propValue;

            // Each property gets its own element named by elementName, "Property" or "Event", and
            // it is appended to parent only when something was written into it.
            foreach (PropertyDescriptor prop in properties)
            {
                propertyNode = document.CreateElement(elementName);

                attr = document.CreateAttribute("name");
                attr.Value = prop.Name;
                propertyNode.Attributes.Append(attr);

                // A property whose ShouldSerializeValue is false is skipped, except StyleSheet
                // properties, which are always written. A Picture's Image is never written; its
                // data goes out under another property, and reading maps a Data element to
                // ImageData.
                if (prop.PropertyType.FullName != "GrapeCity.ActiveReports.StyleSheet" // do not skip writing reportStyles property
                    && prop.ShouldSerializeValue(value) == false)
                {
                    continue;
                }

                //Backward Comatibility for Picture. Data -> Image
                if (value is Picture && prop.Name == "Image") continue;

                // Name and Key handling applies only without a host. The report's empty or null
                // name becomes DefaultReportName. An empty Key on a Parameter is skipped. An empty
                // Name or Key on anything else is skipped, but a Parameter's Name is written even
                // when empty. Example: a Field with Name "" writes no Name element.
                propValue = prop.GetValue(value);
                // save the objects name so that the next report load will restore its value.
                if (host == null && (prop.Name == "Name" ||
                    // The Key of a Parameter is serialized too, otherwise the parameter names
                    // would be lost when the whole collection is serialized.
                    (prop.Name == "Key")
                    ))
                {
                    if (value is GrapeCity.ActiveReports.SectionReport) // the report keeps a default name
                    {
                        if (propValue == null)
                            propValue = DefaultReportName;
                        else if (propValue != null && propValue.ToString() == string.Empty)
                            propValue = DefaultReportName;
                    }
                    else
                    {
                        if (value is GrapeCity.ActiveReports.SectionReportModel.Parameter)
                        {
                            if (prop.Name == "Key")
                            {
                                if (propValue == null)
                                    continue;
                                if (propValue != null && propValue.ToString() == string.Empty)
                                    continue;
                            }
                        }
                        else
                        {
                            if (propValue == null || (propValue != null && propValue.ToString() == string.Empty))
                                continue;
                        }
                    }
                }

                // The attribute collection gives the default, Visible, when a property carries no
                // visibility attribute, so unmarked properties are written as values. Hidden
                // properties fall through both branches and are not written.
                DesignerSerializationVisibilityAttribute visibility = prop.Attributes[typeof(DesignerSerializationVisibilityAttribute)]
                    as DesignerSerializationVisibilityAttribute;
                if (prop.PropertyType.FullName == "GrapeCity.ActiveReports.StyleSheet") visibility = new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content);

                if (visibility.Visibility == DesignerSerializationVisibility.Visible)
                {
                    try
                    {
                        // Read-only Visible properties are skipped, and a false return from
                        // WriteValue leaves nothing to append. An exception while writing drops
                        // just this property.
                        if (!prop.IsReadOnly && WriteValue(document, nameTable, propValue, propertyNode))
                        {
                            parent.AppendChild(propertyNode);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                else if (visibility.Visibility == DesignerSerializationVisibility.Content)
                {
                    try
                    {

                        // A list-typed content property is written item by item. Any other content
                        // value is walked recursively with the same element name, so nested values
                        // come out as nested Property elements, which ReadProperty reads in place.
                        if (typeof(System.Collections.IList).IsAssignableFrom(prop.PropertyType))
                        {
                            WriteCollection(document, (System.Collections.IList)propValue, nameTable, propertyNode);
                        }
                        else
                        {
                            PropertyDescriptorCollection nested = TypeDescriptor.GetProperties(propValue, propertyAttributes);
                            WriteProperties(document, nameTable, nested, propValue, propertyNode, elementName);
                        }
                        // A content property with no children, such as an empty collection, writes
                        // no element. On reading, the existing value is then left as it is and not
                        // cleared.
                        if (propertyNode.ChildNodes.Count > 0)
                        {
                            parent.AppendChild(propertyNode);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a reference to a sited component to the node.
        /// </summary>
        private XmlNode WriteReference(XmlDocument document, IComponent value)
        {
            // The reader resolves this name through nametable, which its first pass fills from the
            // top-level Object names.
            XmlElement node = document.CreateElement("Reference");
            XmlAttribute attr = document.CreateAttribute("name");
            attr.Value = value.Site.Name;
            node.Attributes.Append(attr);
            return node;
        }

        /// <summary>
        /// Writes a single property to the node.  If type convertsion is supported
        /// on the given converter, the property value will be converted to a string.
        /// </summary>
        private bool WriteValue(XmlDocument document, IDictionary nametable, object value, XmlNode parent)
        {
            // Null writes nothing and still counts as success, so the caller appends an empty
            // element that reads back as null.
            if (value == null) return true;

            // The order sets the form used. In a designer, a component sited in the host's
            // container becomes a Reference first. After that the choices run: string text, byte[]
            // as Binary, InstanceDescriptor, then arrays. False means the value could not be
            // written and the caller drops it.
            TypeConverter converter = TypeDescriptor.GetConverter(value);

            // Give priority to references over toString
            if (host != null)
            {
                if (value is IComponent)
                {
                    if (((IComponent)value).Site != null && ((IComponent)value).Site.Container == host.Container)
                    {
                        parent.AppendChild(WriteReference(document, (IComponent)value));
                        return true;
                    }
                }
            }

            // Written in the invariant culture, so a float 1.5 becomes "1.5" under any UI culture
            // and parses back through ReadValue's text path.
            if (GetConversionSupported(converter, typeof(string)))
            {
                parent.InnerText = converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, value, typeof(string)) as string;
            }
            else if (GetConversionSupported(converter, typeof(byte[])))
            {
                byte[] buffer = (byte[])converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, value, typeof(byte[]));
                parent.AppendChild(WriteBinary(document, buffer));
            }
            else if (host != null
                && value is IComponent
                && ((IComponent)value).Site != null
                && ((IComponent)value).Site.Container == host.Container)
            {
                parent.AppendChild(WriteReference(document, (IComponent)value));
            }
            else if (GetConversionSupported(converter, typeof(InstanceDescriptor)))
            {
                // ConvertTo can give null; returning false then makes the caller leave the value
                // out.
                InstanceDescriptor id = converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, value, typeof(InstanceDescriptor)) as InstanceDescriptor;
                if (id == null)
                    return false;
                parent.AppendChild(WriteInstanceDescriptor(document, nametable, id, value));
            }
            else if (typeof(Array).IsAssignableFrom(value.GetType()))
            {
                // An Array element whose type attribute holds the first element's runtime full
                // name, or an empty string for an empty array, wraps Item or Reference children.
                // Example: int[] {1, 2} gives type System.Int32 and two Items with text "1" and
                // "2", and ReadArray rebuilds an Int32 array of length two.
                var parentNode = document.CreateElement("Array");
                parent.AppendChild(parentNode);
                var list = value as IList;
                string elementType = string.Empty;
                if (list.Count > 0) elementType = list[0].GetType().FullName;
                XmlAttribute type = document.CreateAttribute("type");
                type.Value = elementType;
                parentNode.Attributes.Append(type);
                WriteCollection(document, list, nametable, parentNode);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Name source by type: Name for controls, sections and fields, Key for parameters, and
        /// Name for the report with the DefaultReportName fallback. Any other type, a null value
        /// and a null result all give an empty string.
        /// </summary>
        private string GetName(object value)
        {
            if (value == null) return string.Empty;

            string name = null;
            if (value is ARControl)
            {
                name = (value as ARControl).Name;
            }
            else if (value is Section)
            {
                name = (value as Section).Name;
            }
            else if (value is Parameter)
            {
                name = (value as Parameter).Key;
            }
            else if (value is Field)
            {
                name = (value as Field).Name;
            }
            else if (value is SectionReport)
            {
                name = (value as SectionReport).Name;
                if (name == null || name == string.Empty) name = DefaultReportName; //Report name is optional. To preserve  <Report type=.. name = "DefaultReport"> node when only type tag is serialized with blank name.
            }

            if (name == null) name = string.Empty;
            return name;
        }

        /// <summary>
        /// Serializes the Component Tray into Xml.
        /// </summary>
        internal XmlNode WriteComponentTray(XmlDocument document, IComponent component)
        {
            // Only with a host; otherwise null. The component is written as an Object unless
            // nametable already holds it, in which case null is returned too. The table is the one
            // left by the last operation on this instance or set through NameTable.
            XmlNode cTrayNode = null;

            if (document == null || host == null || component == null)
                return null;

            if (!nametable.ContainsKey(component))
            {
                cTrayNode = WriteObject(document, nametable, component);
            }

            return cTrayNode;
        }

        /// <summary>
        /// Deserializes the Xml into the Component Tray.
        /// </summary>
        internal ArrayList ReadComponentTray(SectionReport report, XmlNode cTrayNode)
        {
            // A null node is reported as an error and nothing else happens. The rest mirrors
            // Deserialize over the tray node's children, but with no report node: every Object is
            // a component.
            ArrayList errors = new ArrayList();

            if (cTrayNode == null)
            {
                errors.Add("Component Tray is not loaded at run time");
                return errors;
            }

            // In a designer, each container component except reports, sections, controls,
            // parameters and fields is destroyed, so only tray components are rebuilt from the
            // XML.
            if (host != null)
            {
                componentTable = new Hashtable(host.Container.Components.Count);
                // clear the component tray
                ICollection components = host.Container.Components;
                if (components != null)
                {
                    var children = new IComponent[components.Count];
                    components.CopyTo(children, 0);
                    for (int i = children.Length - 1; i > -1; i--)
                    {
                        IComponent component = children[i];

                        // Don't Remove SectionReport, Section and ARControl.
                        if (!(component is SectionReport) &&
                            !(component is Section) &&
                            !(component is ARControl) &&
                            !(component is Parameter) &&
                            !(component is Field))
                        {
                            host.DestroyComponent(component);
                        }
                    }
                }
            }
            else
            {
                componentTable = new Hashtable();
            }

            try
            {
                if (host != null)
                {
                    nametable = new Hashtable(host.Container.Components.Count);
                }
                else
                {
                    nametable = new Hashtable();
                }

                // Chosen the same way as in Deserialize: the stub unless the test flag is set or
                // EnableLegacyDeserialization parses as true.
                var typeResolutionService = new Lazy<ITypeResolutionService>(() =>
                {
                    var legacyDeserializationConfigValue = SectionReport.ConfigurationManager.Settings.Get("EnableLegacyDeserialization");
                    if (!EnableLegacyDeserializationForTests)
                    {
                        if (string.IsNullOrWhiteSpace(legacyDeserializationConfigValue) || !bool.TryParse(legacyDeserializationConfigValue, out var value) || !value)
                        {
                            return new TypeResolutionServiceStub();
                        }
                    }
                    return host == null ?
                        (ITypeResolutionService)new TypeResolutionService() :
                        host.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
                });

                //Create all components from Serialized data. 
                foreach (XmlNode childNode in cTrayNode.ChildNodes)
                {
                    if (childNode.Name.Equals("Object"))
                    {
                        XmlAttribute typeName = childNode.Attributes["type"];
                        if (typeName == null)
                        {
                            errors.Add("<Object> tag is missing required type attribute");
                            continue;
                        }
                        Type type = typeResolutionService.Value.GetType(typeName.Value);
                        if (type == null)
                        {
                            errors.Add(string.Format("Type {0} could not be loaded.", typeName.Value));
                            continue;
                        }
                        XmlAttribute nameAttribute = childNode.Attributes["name"];
                        object instance;
                        string tempName = string.Empty;
                        if (nameAttribute != null) tempName = nameAttribute.Value;
                        if (tempName == null) tempName = string.Empty;

                        // Non-component types are passed over without an error. Components are
                        // reused from componentTable, created through the host, or constructed
                        // with Activator.
                        if (typeof(IComponent).IsAssignableFrom(type))
                        {
                            if (componentTable.Contains(tempName))
                            {
                                instance = componentTable[tempName];
                            }
                            else if (host != null)
                            {
                                if (nameAttribute == null || tempName == string.Empty)
                                {
                                    instance = host.CreateComponent(type);
                                }
                                else
                                {
                                    instance = host.CreateComponent(type, tempName);
                                }
                            }
                            else
                            {
                                instance = Activator.CreateInstance(type);
                            }
                            // Add throws on a duplicate name, and the catch ends both passes. At
                            // run time each new component is also added to the report's Components
                            // under the same name.
                            nametable.Add(tempName, instance);
                            if (host == null) report.Components.Add(instance as IComponent, tempName);
                        }
                    }
                    else
                    {
                        errors.Add(string.Format("Node type {0} is not allowed here.", childNode.Name));
                        continue;
                    }
                }

                //Deserialize all components from Serialized data. 
                foreach (XmlNode childNode in cTrayNode.ChildNodes)
                {
                    // Only named Object elements are filled in; unnamed ones are reported with the
                    // generic message.
                    XmlAttribute nameAttr = childNode.Attributes["name"];
                    if (childNode.Name.Equals("Object") && nameAttr != null)
                    {
                        IComponent component = nametable[nameAttr.Value] as IComponent;
                        if (component != null)
                        {
                            ReadObject(component, childNode, errors, typeResolutionService);
                        }
                    }
                    else
                    {
                        errors.Add(string.Format("Node type {0} is not allowed here.", childNode.Name));
                    }
                }
            }
            catch (Exception e)
            {
                // The exception object itself is stored, as in Deserialize.
                errors.Add(e);
            }

            return errors;
        }

        /// <summary>
        /// Gets or sets nametable
        /// </summary>
        internal Hashtable NameTable
        {
            // Never returns null; a cleared table is replaced by a new empty one on first read.
            get
            {
                if (nametable == null)
                {
                    nametable = new Hashtable();
                }

                return nametable;
            }
            // Lets a caller supply the table that WriteComponentTray checks for components already
            // written.
            set
            {
                nametable = value;
            }
        }

        /// <summary>
        /// Returned in place of a real type resolution service when legacy deserialization is off.
        /// Every lookup answers null and ReferenceAssembly does nothing, so no type named in the
        /// XML is loaded. Only the report node's properties, with values the converters can parse
        /// from text or bytes, still apply.
        /// </summary>
        private sealed class TypeResolutionServiceStub : ITypeResolutionService
        {
            public System.Reflection.Assembly GetAssembly(System.Reflection.AssemblyName name)
            {
                return null;
            }

            public System.Reflection.Assembly GetAssembly(System.Reflection.AssemblyName name, bool throwOnError)
            {
                return null;
            }

            public string GetPathOfAssembly(System.Reflection.AssemblyName name)
            {
                return null;
            }

            /// <summary>
            /// Null makes every caller record "could not be loaded" or a similar error and skip
            /// that node, item or argument.
            /// </summary>
            public Type GetType(string name)
            {
                return null;
            }

            public Type GetType(string name, bool throwOnError)
            {
                return null;
            }

            public Type GetType(string name, bool throwOnError, bool ignoreCase)
            {
                return null;
            }

            public void ReferenceAssembly(System.Reflection.AssemblyName name)
            {
                return;
            }
        }
    }
}
