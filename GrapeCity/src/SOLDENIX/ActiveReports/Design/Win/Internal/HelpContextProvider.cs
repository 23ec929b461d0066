namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections;
	using System.ComponentModel.Design;
	using System.Linq;
	using System.Xml;

	using GrapeCity.ActiveReports.Design.DdrDesigner;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.Resources;

	/// <summary>
	/// UI Contexts
	/// </summary>
	internal sealed class HelpContextProvider : ICoreUserContexProvider
	{
		private const string attributeGuid = "guid";
		private const string attributeName = "name";
		private const string attributeValue = "value";
		private const string attributeKeyword = "keyword";
		private const string attributeTopic = "topic";

		private readonly IServiceProvider serviceProvider;
		private readonly ICoreSelectionTrackService selectionService;
		private readonly IDesignerHost host;
		private readonly Hashtable contexts;

		/// <summary>
		/// Initializes a new instance of the HelpContextProvider class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		public HelpContextProvider(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException(nameof(serviceProvider));
			}

			this.serviceProvider = serviceProvider;
			this.selectionService = serviceProvider.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
			this.host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			this.contexts = new Hashtable();
			this.InitializeContexts();
		}

		/// <summary>
		/// Gets the context for provided context ID
		/// </summary>
		/// <param name="contextID">context ID</param>
		/// <returns>Context with provided context ID</returns>
		public ICoreContextBag GetContext(System.Guid contextID)
		{
			// The default context is replaced by the one for the current primary selection.
			if (contextID.Equals(UIContexts.DefaultUIContext))
			{
				contextID = this.GetDefaultContext();
			}
			else
			{
				// For the code and preview views the hosted control supplies a more specific
				// context.
				IContextSelector contextSelectorControl = this.GetContextSelector(contextID);
				if (contextSelectorControl != null)
				{
					contextID = contextSelectorControl.UserContext;
				}
			}

			HelpContextBag contxtBag = this.contexts[contextID] as HelpContextBag;

			// Return empty context if the context requested is not found
			if (contxtBag == null)
			{
				// Unknown IDs get an empty bag with no attributes instead of null.
				contxtBag = new HelpContextBag(contextID);
			}

			return contxtBag;
		}

		/// <summary>
		/// Gets the context. 
		/// </summary>
		/// <returns>Usercontext</returns>
		public ICoreContextBag GetContext()
		{
			return this.GetContext(this.GetDefaultContext());
		}

		/// <summary>
		/// Initializes all the contexts. 
		/// </summary>
		private void InitializeContexts()
		{
			// Malformed help XML leaves the table empty or partly filled rather than failing
			// construction.
			try
			{
				XmlDocument helpContextDoc = new XmlDocument();
				helpContextDoc.LoadXml(CommonResources.HelpContexts);
				var docElem = helpContextDoc.DocumentElement;
				if (docElem == null)
				{
					return;
				}
				if (docElem.ChildNodes.Count == 0)
				{
					return;
				}

				// Get the child nodes               
				foreach (XmlNode xmlNode in docElem.ChildNodes)
				{
					// Comments are skipped; other non-element nodes become null and are ignored by
					// InitializeContext.
					if (!(xmlNode is XmlComment))
					{
						this.InitializeContext(xmlNode as XmlElement);
					}
				}
			}
			catch (XmlException)
			{
			}
		}

		/// <summary>
		/// Initializes the context based on the XMLElement
		/// </summary>
		/// <param name="xmlElement">XML element node from which context is initialized.</param>
		private void InitializeContext(XmlElement xmlElement)
		{
			if (xmlElement == null)
			{
				return;
			}

			HelpContextBag contextBag = new HelpContextBag(GetGuidAttribute(xmlElement));
			var attributes = xmlElement.SelectSingleNode("./*[local-name()='Attributes']");
			// An element with no attributes is not registered, and neither are its child contexts.
			if (attributes == null || attributes.ChildNodes.Count == 0)
			{
				return;
			}

			foreach (XmlElement attribute in attributes.ChildNodes.OfType<XmlElement>())
			{
				if (attribute != null && attribute.HasAttribute(attributeName) && attribute.HasAttribute(attributeValue))
				{
					var name = attribute.GetAttribute(attributeName);
					var value = attribute.GetAttribute(attributeValue);
					// Only an attribute named "topic" becomes a help topic; every other name is
					// treated as a keyword.
					var contextAttribute = new ContextAttribute(
							name == attributeTopic
							? ContextAttributeUsage.UsageHelpTopic
							: ContextAttributeUsage.UsageLookup, 
							name,
							value);

					contextBag.Attributes.Add(contextAttribute);
				}
			}
			// A later element with the same GUID replaces an earlier one.
			this.contexts[contextBag.ContextID] = contextBag;
			var contextChildNodes = xmlElement.SelectNodes("./*[local-name()='Context']");
			if (contextChildNodes == null || contextChildNodes.Count <= 0)
			{
				return;
			}

			foreach (XmlElement childContextElement in contextChildNodes.OfType<XmlElement>())
			{
				if (childContextElement != null && childContextElement.HasAttribute(attributeGuid))
				{
					HelpContextBag childContext = new HelpContextBag(GetGuidAttribute(childContextElement));
					// Child contexts get copies of the parent's attributes, so they resolve to the
					// same help entries.
					foreach (ContextAttribute attribute in contextBag.Attributes)
					{
						childContext.Attributes.Add(new ContextAttribute(attribute));
					}

					this.contexts[childContext.ContextID] = childContext;
				}
			}
		}

		/// <summary>
		/// Gets the Guid attribute value from the XmlElement node.
		/// </summary>
		/// <param name="xmlElement">xmlElement node.</param>
		/// <returns>Requested Guid.</returns>
		private static Guid GetGuidAttribute(XmlElement xmlElement)
		{
			// A missing or empty attribute gives Guid.Empty; a malformed value throws
			// FormatException, which InitializeContexts does not catch.
			string guidString = string.Empty;
			if (xmlElement != null && xmlElement.HasAttribute(attributeGuid))
			{
				guidString = xmlElement.GetAttribute(attributeGuid);
			}

			if (guidString.Length > 0)
			{
				return new Guid(guidString);
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Gets the UI context for the current selection.
		/// </summary>
		/// <returns>UI context.</returns>
		private Guid GetDefaultContext()
		{
			// Requires the selection service to have been found at construction; otherwise this
			// throws.
			return ReportDesignHelpers.GetUserContextForComponent(this.selectionService.PrimarySelection, this.host);
		}

		/// <summary>
		/// Gets the specified UI context.
		/// </summary>
		/// <param name="contextID">The requested UI context.</param>
		/// <returns>UI context.</returns>
		private IContextSelector GetContextSelector(Guid contextID)
		{
			IContextSelector contextSelectorControl = null;
			// Data, outline and data explorer views fetch the service but select no control, so
			// they return null and keep the requested ID.
			if (contextID == UIContexts2.CodeUIContext || contextID == UIContexts2.DataUIContext || contextID == UIContexts2.PreviewUIContext || contextID == UIContexts.OutlineUIContext || contextID == UIContexts2.DataExplorerUIContext)
			{
				CoreUIService coreUIService = serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
				if (coreUIService == null)
				{
					return null;
				}

				if (contextID == UIContexts2.CodeUIContext)
				{
					contextSelectorControl = coreUIService.GetCodeEditor();
				}

				if (contextID == UIContexts2.PreviewUIContext)
				{
					contextSelectorControl = coreUIService.GetPreview();
				}
			}

			return contextSelectorControl;
		}

		/// <summary>
		/// HelpContextBag
		/// </summary>
		private sealed class HelpContextBag : ICoreContextBag
		{
			/// <summary>
			/// The unique ID.
			/// </summary>
			private readonly Guid contextId;

			/// <summary>
			/// The context collection.
			/// </summary>
			private readonly ContextBagCollection subcontexts;

			/// <summary>
			/// Registered attributes.
			/// </summary>
			private readonly ContextAttributeCollection attributes;

			/// <summary>
			/// The priority.
			/// </summary>
			private readonly int priority;

			/// <summary>
			/// Initializes a new instance of the HelpContextBag class.
			/// </summary>
			/// <param name="contextId">Specifies the designer component.</param>
			public HelpContextBag(Guid contextId)
				: this(contextId, 0)
			{
			}

			/// <summary>
			/// Initializes a new instance of the HelpContextBag class.
			/// </summary>
			/// <param name="contextId">The context id.</param>
			/// <param name="priority">The priority.</param>
			private HelpContextBag(Guid contextId, int priority)
			{
				this.contextId = contextId;
				this.subcontexts = new ContextBagCollection();
				this.attributes = new ContextAttributeCollection();
				this.priority = priority;
			}

			/// <summary>
			/// Gets the Global Unique Identifier (GUID) for this context.
			/// </summary>
			public Guid ContextID
			{
				get { return this.contextId; }
			}

			/// <summary>
			/// Gets a list of sub-content objects which are below this context.
			/// </summary>
			public ContextBagCollection Subcontexts
			{
				get { return this.subcontexts; }
			}

			/// <summary>
			/// Gets the attribute objects which are registered to this context.
			/// </summary>
			public ContextAttributeCollection Attributes
			{
				get { return this.attributes; }
			}

			/// <summary>
			/// Gets the priority of this context.
			/// </summary>
			public int Priority
			{
				get { return this.priority; }
			}
		}
	}
}
