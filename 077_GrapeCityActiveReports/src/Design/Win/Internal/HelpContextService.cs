/*
 * Builds help contexts from an XML resource when constructed and serves them by GUID.
 * InitializeContexts turns each top-level element into a HelpContext carrying its Attributes
 * children. Each nested Context element gets its own HelpContext holding copies of the parent's
 * attributes, and all of them go into one Hashtable keyed by GUID. GetContext replaces the default
 * UI context with one derived from the current primary selection, or lets the code editor or
 * preview supply a user context. It then looks the GUID up and returns a fresh empty context when
 * none was loaded.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class HelpContextService : IContextProvider
    {
        #region Local Members

        /// <summary>
        /// XML attribute names read from the resource. An entry whose name attribute equals the
        /// topic string becomes a Topic attribute; any other name becomes a Search attribute.
        /// </summary>
        private const string attributeGuid = "guid";
        private const string attributeName = "name";
        private const string attributeValue = "value";
        private const string attributeKeyword = "keyword";
        private const string attributeTopic = "topic";

        private readonly IServiceProvider serviceProvider;
        private readonly ICoreSelectionTrackService selectionService;
        private readonly IDesignerHost host;
        /// <summary>
        /// Maps GUID to HelpContext. It is filled only in the constructor and only read afterwards.
        /// </summary>
        private readonly Hashtable contexts;

        #endregion

        #region Constructors

        public HelpContextService(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null) throw new ArgumentNullException(nameof(serviceProvider));

            this.serviceProvider = serviceProvider;
            this.selectionService =
                serviceProvider.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            this.host =
                serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            this.contexts = new Hashtable();
            // The table is complete before the constructor returns, so GetContext never works
            // against a partly built table.
            this.InitializeContexts();
        }

        #endregion

        #region IContextProvider Interface Implementations

        /// <summary>
        /// Example: for the code context with a CoreUIService present, the editor's UserContext
        /// replaces the GUID before the lookup. For an unknown GUID the result is a new HelpContext
        /// with that GUID and no attributes, never null.
        /// </summary>
        public IServiceContext GetContext(Guid contextID)
        {
            if (contextID == UIContexts.DefaultUIContext)
            {
                contextID = this.GetDefaultContext();
            }
            else
            {
                IUserContextProvider selector = this.GetContextSelector(contextID);

                if (selector != null)
                {
                    contextID = selector.UserContext;
                }
            }

            HelpContext context = this.contexts[contextID] as HelpContext;
            if (context == null)
            {
                return new HelpContext(contextID);
            }

            return context;
        }

        /// <summary>
        /// Same as passing the GUID derived from the primary selection.
        /// </summary>
        public IServiceContext GetContext()
        {
            return this.GetContext(this.GetDefaultContext());
        }

        #endregion

        #region Context loading helper methods

        private void InitializeContexts()
        {
            try
            {
                // An XmlException is swallowed, so contexts added before the error stay in the
                // table and the rest are missing.
                XmlDocument doc = new XmlDocument();

                doc.LoadXml(CommonResources.HelpContexts);

                if (doc.DocumentElement == null || doc.DocumentElement.ChildNodes.Count == 0) return;

                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    // Comments are skipped. Any other non-element node becomes null through the
                    // as-cast, and InitializeContext ignores it.
                    if (node is XmlComment) continue;

                    this.InitializeContext(node as XmlElement);
                }
            }
            catch (XmlException)
            {
            }
        }

        private void InitializeContext(XmlElement context)
        {
            if (context == null) return;

            // A missing guid attribute yields Guid.Empty, so several such elements share one key
            // and the last one stored wins.
            HelpContext rootContext = new HelpContext(GetGuidAttribute(context));

            XmlNode attributesNode = context.SelectSingleNode("./*[local-name()='Attributes']");
            // A context with no attribute children is not stored, and neither are its nested
            // contexts, because the method returns before both steps.
            if (attributesNode == null || attributesNode.ChildNodes.Count == 0)
            {
                return;
            }

            foreach (XmlElement attributeNode in attributesNode.ChildNodes.OfType<XmlElement>())
            {
                if (attributeNode != null)
                {
                    if (attributeNode.HasAttribute(attributeName) && attributeNode.HasAttribute(attributeValue))
                    {
                        string attribute = attributeNode.GetAttribute(attributeName);
                        string value = attributeNode.GetAttribute(attributeValue);

                        // Example: name="topic" gives a Topic attribute, while name="keyword" or
                        // any other name gives a Search attribute.
                        HelpContextAttribute ctxtAttribute = new HelpContextAttribute(
                            attribute == attributeTopic ? ContextAttributeUsage.Topic : ContextAttributeUsage.Search, attribute, value);

                        rootContext.Attributes.Add(ctxtAttribute);
                    }
                }
            }

            // Stored under its GUID, so a later element with the same GUID replaces it.
            this.contexts[rootContext.ContextID] = rootContext;

            // Only direct Context children are read. Deeper nesting is never reached, and children
            // take no Attributes of their own.
            XmlNodeList childNodes = context.SelectNodes("./*[local-name()='Context']");
            if (childNodes == null || childNodes.Count <= 0)
            {
                return;
            }

            foreach (XmlElement childNode in childNodes.OfType<XmlElement>())
            {
                // Children need an explicit guid attribute, unlike the root, which falls back to
                // Guid.Empty.
                if (childNode == null || !childNode.HasAttribute(attributeGuid))
                {
                    continue;
                }

                HelpContext childContext = new HelpContext(GetGuidAttribute(childNode));

                foreach (HelpContextAttribute attribute in rootContext.Attributes)
                {
                    // Each child gets new attribute objects built from the parent's, in the same
                    // order.
                    childContext.Attributes.Add(new HelpContextAttribute(attribute));
                }

                this.contexts[childContext.ContextID] = childContext;
            }
        }

        /// <summary>
        /// An empty or absent attribute gives Guid.Empty. A string that is not a GUID makes the
        /// Guid constructor throw FormatException.
        /// </summary>
        private static Guid GetGuidAttribute(XmlElement element)
        {
            string guidString = string.Empty;

            if (element != null && element.HasAttribute(attributeGuid))
            {
                guidString = element.GetAttribute(attributeGuid);
            }

            if (guidString.Length <= 0)
            {
                return Guid.Empty;
            }

            return new Guid(guidString);
        }

        #endregion

        #region Helper methods

        private Guid GetDefaultContext()
        {
            return DesignerHelpers.GetUserContextForComponent(this.selectionService.PrimarySelection, this.host);
        }

        /// <summary>
        /// Only the code and preview contexts get a selector. The data, outline and data explorer
        /// contexts still fetch CoreUIService but return null, so GetContext keeps their GUID as
        /// passed.
        /// </summary>
        private IUserContextProvider GetContextSelector(Guid contextID)
        {
            IUserContextProvider selector = null;
            if (contextID == UIContexts2.CodeUIContext || contextID == UIContexts2.DataUIContext || contextID == UIContexts2.PreviewUIContext ||
                contextID == UIContexts.OutlineUIContext || contextID == UIContexts2.DataExplorerUIContext)
            {
                CoreUIService uiService = this.serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;

                if (uiService == null) return null;

                if (contextID == UIContexts2.CodeUIContext) selector = uiService.GetCodeEditor();

                if (contextID == UIContexts2.PreviewUIContext) selector = uiService.GetPreview();
            }

            return selector;
        }

        #endregion

        /// <summary>
        /// A plain holder. Priority is always 0 through the public constructor, and the subcontext
        /// collection is created empty and not filled in this class.
        /// </summary>
        private sealed class HelpContext : IServiceContext
        {
            #region Local Members

            private readonly Guid contextId;
            private readonly HelpSubcontextCollection subcontexts;
            private readonly HelpContextAttributeCollection attributes;
            private readonly int priority;

            #endregion

            #region Constructors

            public HelpContext(Guid contextID) : this(contextID, 0)
            {
            }

            private HelpContext(Guid contextId, int priority)
            {
                this.contextId = contextId;
                this.subcontexts = new HelpSubcontextCollection();
                this.attributes = new HelpContextAttributeCollection();
                this.priority = priority;
            }

            #endregion

            #region IServiceContext Interface Implementations

            public Guid ContextID
            {
                get { return this.contextId; }
            }

            public HelpSubcontextCollection Subcontexts
            {
                get { return this.subcontexts; }
            }

            public HelpContextAttributeCollection Attributes
            {
                get { return this.attributes; }
            }

            public int Priority
            {
                get { return this.priority; }
            }

            #endregion
        }
    }
}
