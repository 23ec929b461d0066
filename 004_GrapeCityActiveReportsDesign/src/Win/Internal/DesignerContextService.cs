namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections;
	using System.Xml;
	using System.Linq;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
    using System.ComponentModel.Design;
	using GrapeCity.ActiveReports.Design.Resources;
	using System.IO;

    /// <summary>
    /// Provides specialized logic for management of Help contexts
    /// for Report Designer components.
    /// </summary>
    internal sealed class DesignerContextService : HelpContextProvider
    {
        private const string attributeGuid = "guid";
        private const string attributeName = "name";
        private const string attributeValue = "value";
        private const string attributeKeyword = "keyword";
        private const string attributeTopic = "topic";
        // Reference to the owner service provider.
        private readonly IServiceProvider serviceProvider;
        // Reference to selection service.
        private readonly ICoreSelectionTrackService selectionService;
        // Reference to designer host.
        private readonly IDesignerHost host;
        // Hash with Help contexts.
        private readonly Hashtable contexts;

		/// <summary>
        /// Initializes a new instance of the <see cref="DesignerContextService"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider reference.</param>
        public DesignerContextService(IServiceProvider serviceProvider)
        {
            // Do parameter validation according to Framework Design Guidelines.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            // Save service provider reference.
            this.serviceProvider = serviceProvider;
            // Save selection service reference.
            this.selectionService = serviceProvider.GetService(
                typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            // Save designer host reference.
            this.host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;

            // Create Help contexts hash.
            this.contexts = new Hashtable();

            // Initialize Help contexts.
            this.InitializeContexts();
        }

		/// <summary>
        /// Returns Help context for the given UI context guid.
        /// </summary>
        /// <param name="contextID">Context guid.</param>
        /// <returns>Matching context or root context if no context found.</returns>
        public HelpContext GetContext(Guid contextID)
        {
            // Check if we should use context from context selector.
            // This case is valid only for preview and code context.
            IContextSelector selector;
            // The default UI context is replaced by the context of the current primary selection.
            if (contextID == CommandGroupIds.DefaultUIContext)
            {
                contextID = this.GetDefaultContext();
            }
            else if ((selector = this.GetContextSelector(contextID)) != null)
            {
                // For views with an inner selector, the selector's own user context decides the
                // help topic.
                contextID = selector.UserContext;
            }

            // Get the context.
            ContextNode context = this.contexts[contextID] as ContextNode;

            // If null - create empty context.
            return context ?? new ContextNode(contextID);
        }

		/// <summary>
        /// Returns Help context for the current UI context.
        /// </summary>
        /// <returns>Matching Help context or root Help context if no context found</returns>
        public HelpContext GetContext()
        {
            // Just call GetContext(Guid contextId) method.
            return this.GetContext(this.GetDefaultContext());
        }
		
        /// <summary>
        /// This method creates Help contexts.
        /// </summary>
        private void InitializeContexts()
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                XmlReaderSettings prohibitDtdSettings = new XmlReaderSettings();
                prohibitDtdSettings.DtdProcessing = DtdProcessing.Prohibit;
                prohibitDtdSettings.XmlResolver = null;

                // The help map is an embedded resource read with DTDs prohibited and no resolver.
                using (XmlReader schemaStreamReader = XmlReader.Create(new StringReader(CommonResources.HelpContexts), prohibitDtdSettings))
                    doc.Load(schemaStreamReader);
                    
                if ((doc.DocumentElement == null) ||
                    (doc.DocumentElement.ChildNodes.Count == 0))
                {
                    // Return if there are no contexts.
                    return;
                }

                // Iterate all children if there are any.
                foreach (XmlNode childNode in doc.DocumentElement.ChildNodes)
                {
                    // Comments are skipped here; any other non-element node becomes null after the
                    // cast and is ignored by InitializeContext.
                    if (childNode is XmlComment)
                    {
                        // If current node is a comment tag then ignore it.
                        continue;
                    }

                    // Initialize the current context.
                    this.InitializeContext(childNode as XmlElement);
                }
            }
            catch (XmlException)
            {
                // Do not throw any Help contexts reading/processing errors.
            }
        }

        /// <summary>
        /// Creates a context from the XmlElement.
        /// </summary>
        /// <param name="context">XmlElement the context is built from - it can contain
        /// the sub-context(s) too.</param>
        private void InitializeContext(XmlElement context)
        {
            // A context with no Attributes element, or an empty one, is not registered, and
            // neither are its sub-contexts.
            if (context == null)
            {
                return;
            }

            // Get the context.
            ContextNode currentContext = new ContextNode(GetGuidAttribute(context));

            // Start creating context.
            XmlNode attributes = context.SelectSingleNode(@"./*[local-name()='Attributes']");
            if ((attributes == null) || (attributes.ChildNodes.Count == 0))
            {
                // Return if there are no attributes.
                return;
            }

            // SelectNodes does not work in this case.
            foreach (XmlElement attribute in attributes.ChildNodes.OfType<XmlElement>())
            {
                if ((attribute == null) ||
                    !attribute.HasAttribute(attributeName) ||
                    !attribute.HasAttribute(attributeValue))
                {
                    // The attribute should have "name" and "value"
                    // to be worth analyzing.
                    continue;
                }

                string name = attribute.GetAttribute(attributeName);
                string value = attribute.GetAttribute(attributeValue);

                // Only an attribute named "topic" selects an HTML topic; every other name is
                // treated as a search query.
                HelpContextAttribute contextAttribute = new HelpContextAttribute(
                    name == attributeTopic
                        ? ContextAttributeUsage.HTMLTopic
                        : ContextAttributeUsage.SearchQuery
                    , name, value);

                currentContext.Attributes.Add(contextAttribute);
            }

            // Everything is done, save the current context in the hash.
            this.contexts[currentContext.ContextID] = currentContext;

            // Now check if the current context has subcontext(s).
            XmlNodeList subContexts = context.SelectNodes("./*[local-name()='Context']");

            // Return if there are no sub-contexts.
            if (subContexts == null ||
                subContexts.Count <= 0)
            {
                return;
            }

            // Initialize every subcontext.
            // SelectNodes does not work in this case.
            foreach (XmlElement childContext in subContexts.OfType<XmlElement>())
            {
                if ((childContext == null) ||
                    !childContext.HasAttribute(attributeGuid))
                {
                    // Only create valid contexts.
                    continue;
                }

                // Sub-contexts get copies of the parent's attributes, so changing one does not
                // affect the other; their own Attributes children are not read.
                ContextNode subContext = new ContextNode(GetGuidAttribute(childContext));
                // Copy attributes from the parent context.
                foreach (HelpContextAttribute attribute in currentContext.Attributes)
                {
                    subContext.Attributes.Add(new HelpContextAttribute(attribute));
                }

                this.contexts[subContext.ContextID] = subContext;
            }
        }

        /// <summary>
        /// This method gets guid of the context using the XmlElement containg it.
        /// </summary>
        /// <param name="element">Element that contains context guid as an attribute.</param>
        /// <returns>Matching guid.</returns>
        private static Guid GetGuidAttribute(XmlElement element)
        {
            string guidString = string.Empty;

            // Get the attribute.
            if (element != null && element.HasAttribute(attributeGuid))
            {
                guidString = element.GetAttribute(attributeGuid);
            }

            // A missing or empty guid attribute maps to Guid.Empty, so all such contexts share one
            // table slot.
            if (guidString.Length <= 0)
            {
                return Guid.Empty;
            }

            // A non-empty string that is not a valid GUID throws FormatException.
            return new Guid(guidString);
        }
        
        /// <summary>
        /// This method returns UI context for the primary selection.
        /// </summary>
        /// <returns>Matching guid.</returns>
        private Guid GetDefaultContext()
        {
            // Throws if the selection service was not available when this service was created.
            return DesignerUtilities.GetUserContextForComponent(this.selectionService.PrimarySelection, this.host);
        }

        /// <summary>
        /// Internal implementation of the Help context.
        /// </summary>
        private sealed class ContextNode : HelpContext
        {
            // ContextID of the current context.
            private readonly Guid contextId;
            // ContextID of the sub-context.
            private readonly HelpContextBagCollection subcontexts;
            // Attributes of the current context.
            private readonly HelpContextAttributeCollection attributes;
            // Current context priority.
            private readonly int priority;

            /// <summary>
            /// Initializes a new instance of the ContextNode class with no priority.
            /// </summary>
            /// <param name="contextId">GUID of the selected UI context.</param>
            public ContextNode(Guid contextId)
                : this(contextId, 0)
            {
            }

            /// <summary>
            /// Initializes a new instance of the ContextNode class.
            /// </summary>
            /// <param name="contextId">GUID of the selected UI context.</param>
            /// <param name="priority">Current context priority.</param>
            private ContextNode(Guid contextId, int priority)
            {
                // Save the current context ID.
                this.contextId = contextId;

                // Create sub-contexts collection.
                this.subcontexts = new HelpContextBagCollection();

                // Create attributes collection.
                this.attributes = new HelpContextAttributeCollection();

                // Store priority.
                this.priority = priority;
            }

            /// <summary>
            /// Gets GUID of the context.
            /// </summary>
            /// <value>Matching GUID.</value>
            public Guid ContextID
            {
                get
                {
                    return this.contextId;
                }
            }

            /// <summary>
            /// Gets sub-contexts of the current context.
            /// </summary>
            /// <value>Matching collection.</value>
            /// <seealso cref="HelpContextBagCollection"/>
            public HelpContextBagCollection Subcontexts
            {
                get
                {
                    return this.subcontexts;
                }
            }

            /// <summary>
            /// Gets attributes of the context.
            /// </summary>
            /// <value>Matching collection.</value>
            /// <seealso cref="HelpContextAttributeCollection"/>
            public HelpContextAttributeCollection Attributes
            {
                get
                {
                    return this.attributes;
                }
            }

            /// <summary>
            /// Gets current context priority.
            /// </summary>
            /// <value>Matching index.</value>
            public int Priority
            {
                get
                {
                    return this.priority;
                }
            }
        }
        private IContextSelector GetContextSelector(Guid contextID)
        {
            IContextSelector result = null;
            // Data, Outline and Data Explorer pass this check but have no selector, so they fall
            // back to their own ID.
            if (contextID == UIContexts.CodeUIContext || contextID == UIContexts.DataUIContext ||
                contextID == UIContexts.PreviewUIContext || contextID == CommandGroupIds.OutlineUIContext ||
                contextID == UIContexts.DataExplorerUIContext
                )
            {
                // This contextID supports selection of inner UI context.
                CoreUIService uiService = this.serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;

                if (uiService == null)
                {
                    return null;
                }

                if (contextID == UIContexts.CodeUIContext)
                {
                    result = uiService.GetCodeEditor();
                }
                if (contextID == UIContexts.PreviewUIContext)
                {
                    result = uiService.GetPreview();
                }
            }
            return result;
        }
    }
}
