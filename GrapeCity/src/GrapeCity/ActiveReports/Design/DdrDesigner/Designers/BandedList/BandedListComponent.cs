namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Security;
	using System.Xml;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Design.Win.Internal;

	/// <summary>
	/// Implements a banded list component.
	/// </summary>
	internal sealed class BandedListComponent : Component
	{
		#region Private Data Members

		/// <summary>
		/// Data members of the banded list component
		/// </summary>
		private DetailBand _detail;

		private HeaderFooterBand _header;
		private HeaderFooterBand _footer;
		private GroupCollection _groups;

		/// <summary>
		/// Data members that are cached upon initialization for performance reasons.
		/// </summary>
		private readonly CustomReportItem _customReportItem;

		private readonly IComponentChangeService _changeService;
		private bool _pageBreakAtStart;
		private bool _pageBreakAtEnd;
		private StartNewPage _newPage;
		private bool _keepTogether;
		private bool _newSection;
		private Length _fixedWidth;
		private Length _fixedHeight;
		private string _overflowName;
		private bool _preventOrphanedHeader;
		private bool _preventOrphanedFooter;
		private bool _consumeWhiteSpace;
		#endregion Private Data Members

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="BandedListComponent"/> class.
		/// </summary>
		/// <param name="customReportItem">The banded list custom report item for which a new banded list component is being created.</param>
		internal BandedListComponent(CustomReportItem customReportItem)
		{
			// The type check is exact and case-sensitive. Any other item type throws.
			if (customReportItem == null || customReportItem.Type != "BandedList")
			{
				throw new ArgumentException("CustomReportItem must not be null and must be of type 'BandedList'.",
											"customReportItem");
			}

			// Cache some information....
			this._customReportItem = customReportItem;
			// The CustomData properties and UpdateCustomReportItemAndNotify rely on CustomData
			// being non-null, so an empty one is created here.
			if (customReportItem.CustomData == null)
			{
				customReportItem.CustomData = new CustomData();
			}

			var consumeWhiteSpaceProp = customReportItem.CustomProperties["ConsumeWhiteSpace"];
			if (consumeWhiteSpaceProp != null && consumeWhiteSpaceProp.Value != null)
			{
				bool.TryParse(consumeWhiteSpaceProp.Value.ToString(), out this._consumeWhiteSpace);
			}

			// Build the component from the custom report item.
			BuildBandedListComponent();

			// Cache design time services...
			this._changeService = customReportItem.Site == null ? null : (customReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService);

			// Set the base component site...
			Site = customReportItem.Site;
		}

		#endregion Construction

		#region Properties

		/// <summary>
		/// Gets or sets the name of the banded list.
		/// </summary>
		internal string Name
		{
			get => _customReportItem.Name;
			set => _customReportItem.Name = value;
		}

		/// <summary>
		/// Gets or sets the dataset name associated with the banded list.
		/// </summary>
		internal string DataSetName
		{
			get => _customReportItem.CustomData.DataSetName;
			set => _customReportItem.CustomData.DataSetName = value;
		}

		/// <summary>
		/// Gets the dataset parameters associated with the banded list.
		/// </summary>
		internal IList<Parameter> DataSetParameters
		{
			get => _customReportItem.CustomData.DataSetParameters;
		}

		/// <summary>
		/// Gets the filters collection.
		/// </summary>
		public IList<Filter> Filters => _customReportItem.CustomData.Filters;

		/// <summary>
		/// Gets or sets a value specifying if there is a page break at the
		///	beginning of the banded list.
		/// </summary>
		public bool PageBreakAtStart
		{
			get => _pageBreakAtStart;
			set
			{
				this._pageBreakAtStart = value;
				UpdateCustomReportItemAndNotify();
			}
		}

		/// <summary>
		/// Gets or sets a value specifying if there is a page break at the
		///	end of the banded list.
		/// </summary>
		public bool PageBreakAtEnd
		{
			get => this._pageBreakAtEnd;
			set
			{
				this._pageBreakAtEnd = value;
				UpdateCustomReportItemAndNotify();
			}
		}

		/// <summary>
		/// Gets or sets a value specifying if the banded list
		///	should appear on a new page.
		/// </summary>
		public StartNewPage NewPage
		{
			get => this._newPage;
			set
			{
				this._newPage = value;
				UpdateCustomReportItemAndNotify();
			}
		}

		/// <summary>
		/// Gets or sets a value specifying if the banded list
		///	should be kept on a single page if possible.
		/// </summary>
		public bool KeepTogether
		{
			get => this._keepTogether;
			set
			{
				this._keepTogether = value;
				UpdateCustomReportItemAndNotify();
			}
		}

		/// <summary>
		/// Gets or sets a value specifying whether the header
		/// will maintain with the next rows at page break, or not.
		/// </summary>
		public bool PreventOrphanedHeader
		{
			get => this._preventOrphanedHeader;
			set
			{
				this._preventOrphanedHeader = value;
				UpdateCustomReportItemAndNotify();
			}
		}

		/// <summary>
		/// Gets or sets a value specifying whether the footer
		/// will maintain with the previous rows at page break, or not.
		/// </summary>
		public bool PreventOrphanedFooter
		{
			get => this._preventOrphanedFooter;
			set
			{
				this._preventOrphanedFooter = value;
				UpdateCustomReportItemAndNotify();
			}
		}

		/// <summary>
		/// Gets or sets a value specifying if the banded list
		///	is in a new section.
		/// </summary>
		public bool NewSection
		{
			get => this._newSection;
			set
			{
				this._newSection = value;
				UpdateCustomReportItemAndNotify();
			}
		}

		public bool ConsumeWhiteSpace
		{
			get => _consumeWhiteSpace;
			set
			{
				// This setter writes only when the value actually changes. It stores the value in
				// the ConsumeWhiteSpace custom property, creating the property if it is missing,
				// and does not put it in the config XML.
				if (this._consumeWhiteSpace != value)
				{
					this._consumeWhiteSpace = value;
					var prop = _customReportItem.CustomProperties["ConsumeWhiteSpace"];
					if (prop != null)
					{
						prop.Value = (ExpressionInfo)value.ToString();
					}
					else
					{
						_customReportItem.CustomProperties.Add(new CustomPropertyDefinition("ConsumeWhiteSpace", (ExpressionInfo)value.ToString()));
					}

					UpdateCustomReportItemAndNotify();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value specifying the fixed width of the banded list.
		/// </summary>
		public Length FixedWidth
		{
			// Unlike the other setters, this one rewrites only InnerXml and raises a change. It
			// does not rebuild report items or groupings, and it writes the XML even when no
			// change service is present.
			get => this._fixedWidth;
			set
			{
				this._fixedWidth = value;
				this._customReportItem.InnerXml = GetInnerXml();
				RaiseComponentChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value specifying the fixed height of the banded list.
		/// </summary>
		public Length FixedHeight
		{
			// Same as FixedWidth: only the XML is refreshed, and the height and groupings are left
			// as they are.
			get => this._fixedHeight;
			set
			{
				this._fixedHeight = value;
				this._customReportItem.InnerXml = GetInnerXml();
				RaiseComponentChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value specifying the overflow name of the banded list.
		/// </summary>
		public string OverflowName
		{
			get => this._overflowName;
			set
			{
				this._overflowName = value;
				UpdateCustomReportItemAndNotify();
			}
		}

		/// <summary>
		/// Gets or sets the Y coordinate of the upper-left corner of the banded list.
		/// </summary>
		internal Length Top
		{
			get => this._customReportItem.Top;
			set => this._customReportItem.Top = value;
		}

		/// <summary>
		/// Gets or sets the X coordinate of the upper-left corner of the banded list.
		/// </summary>
		internal Length Left
		{
			get => _customReportItem.Left;
			set => _customReportItem.Left = value;
		}

		/// <summary>
		/// Gets or sets the height of the banded list.
		/// </summary>
		internal Length Height
		{
			get => _customReportItem.Height;
			set => _customReportItem.Height = value;
		}

		/// <summary>
		/// Sum of all band heights: group headers and footers, list header, footer and detail.
		/// Example: header 0.25in + detail 0.5in + one group with 0.25in header and 0.25in footer =
		/// 1.25in. Without the culture service the sum starts from Length.Empty.
		/// </summary>
		private Length DetermineHeight()
		{
			var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			var totalHeight = designerCultureService == null ? Length.Empty : designerCultureService.ZeroLength;

			if (_groups != null)
			{
				foreach (Group current in _groups)
				{
					if (current.Header != null)
					{
						totalHeight += current.Header.Height;
					}

					if (current.Footer != null)
					{
						totalHeight += current.Footer.Height;
					}
				}
			}

			if (_header != null)
			{
				totalHeight += _header.Height;
			}

			if (_footer != null)
			{
				totalHeight += _footer.Height;
			}

			if (_detail != null)
			{
				totalHeight += _detail.Height;
			}

			return ReportDesignHelpers.EnsureLength(totalHeight);
		}

		/// <summary>
		/// Gets or sets the width of the banded list.
		/// </summary>
		internal Length Width
		{
			get => _customReportItem.Width;
			set => _customReportItem.Width = value;
		}

		/// <summary>
		/// Gets the detail of the banded list.
		/// </summary>
		internal DetailBand Detail => this._detail;

		/// <summary>
		/// Gets the header of the banded list.
		/// </summary>
		internal HeaderFooterBand Header => this._header;

		/// <summary>
		/// Gets the footer of the banded list.
		/// </summary>
		internal HeaderFooterBand Footer => this._footer;

		/// <summary>
		/// Gets the groups associated with the banded list.
		/// </summary>
		internal GroupCollection Groups => this._groups;

		#endregion Properties

		#region Helper Methods

		/// <summary>
		/// Gets all report items from the CustomReportItem.
		/// </summary>
		/// <param name="customReportItem">specified custom report item</param>
		/// <returns>collection of all report items</returns>
		internal static ICollection<ReportItem> GetReportItems(CustomReportItem customReportItem)
		{
			var items = new List<ReportItem>();
			if (customReportItem != null)
			{
				items.AddRange(customReportItem.ReportItems);
				if (customReportItem.CustomData != null)
				{
					items.AddRange(GetDataGroupingItems(customReportItem.CustomData.DataRowGroupings));
				}
			}

			return items;
		}

		private static IEnumerable<ReportItem> GetDataGroupingItems(IEnumerable<DataGrouping> groupings)
		{
			var items = new List<ReportItem>();
			foreach (var dataGrouping in groupings)
			{
				items.AddRange(dataGrouping.ReportItems);
				if (dataGrouping.DataGroupings.Count > 0)
				{
					items.AddRange(GetDataGroupingItems(dataGrouping.DataGroupings));
				}
			}

			return items;
		}
		#endregion Helper Methods

		#region Methods

		/// <summary>
		/// An element is written only when its setting differs from the default (false, None, an
		/// invalid Length, or an empty name). On reading, a missing element therefore leaves the
		/// field at its default. The order is header, footer, groups, then detail.
		/// </summary>
		private void WriteXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("BandedListConfig", "http://schemas.reporting.example/reporting/2005/02/reportdefinition");
			if (this._pageBreakAtStart)
			{
				writer.WriteElementString("PageBreakAtStart", XmlConvert.ToString(this._pageBreakAtStart));
			}

			if (this._pageBreakAtEnd)
			{
				writer.WriteElementString("PageBreakAtEnd", XmlConvert.ToString(this._pageBreakAtEnd));
			}

			if (this._newPage != StartNewPage.None)
			{
				writer.WriteElementString("NewPage", this._newPage.ToString());
			}

			if (this._keepTogether)
			{
				writer.WriteElementString("KeepTogether", XmlConvert.ToString(this._keepTogether));
			}

			if (this._preventOrphanedHeader)
			{
				writer.WriteElementString("PreventOrphanedHeader", XmlConvert.ToString(this._preventOrphanedHeader));
			}

			if (this._preventOrphanedFooter)
			{
				writer.WriteElementString("PreventOrphanedFooter", XmlConvert.ToString(this._preventOrphanedFooter));
			}

			if (this._newSection)
			{
				writer.WriteElementString("NewSection", XmlConvert.ToString(this._newSection));
			}

			if (this._fixedWidth.IsValid)
			{
				writer.WriteElementString("FixedWidth", this._fixedWidth.ToString());
			}

			if (this._fixedHeight.IsValid)
			{
				writer.WriteElementString("FixedHeight", this._fixedHeight.ToString());
			}

			if (!string.IsNullOrEmpty(this._overflowName))
			{
				writer.WriteElementString("OverflowName", this._overflowName);
			}

			if ((this._header != null))
			{
				this._header.WriteXml(writer);
			}

			if ((this._footer != null))
			{
				this._footer.WriteXml(writer);
			}

			if (this._groups != null)
			{
				writer.WriteStartElement("Groups");
				foreach (Group g in this._groups)
				{
					// A null entry ends the writing of groups, so any groups after it are left out
					// of the XML.
					if (g == null)
					{
						break;
					}

					g.WriteXml(writer);
				}

				writer.WriteEndElement(); // Groups tag
			}

			// Detail
			if (this._detail != null)
			{
				this._detail.WriteXml(writer);
			}

			writer.WriteEndElement(); // BandedListConfig tag
		}

		private string GetInnerXml()
		{
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			var writer = new XmlTextWriter(sw);
			writer.Indentation = 1; writer.IndentChar = '\t'; writer.Formatting = Formatting.Indented;
			WriteXml(writer);
			writer.Flush();
			writer.Close();
			return sw.ToString();
		}

		/// <summary>
		/// Reads the config produced by WriteXml. Input that is empty or does not start with
		/// BandedListConfig is ignored, and every setting keeps its current value.
		/// </summary>
		private void ReadInnerXml(string innerXml)
		{
			if (string.IsNullOrEmpty(innerXml))
			{
				return;
			}

			var reader = new XmlTextReader(new StringReader(innerXml));

			// We will look for the first "BandedListConfig"
			if (reader.IsStartElement("BandedListConfig") == false)
			{
				return;
			}

			do
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						// Detail
						case "Details":
							if (this._detail == null)
							{
								this._detail = new DetailBand(this);
							}

							this._detail.ReadXml(reader);
							break;

						// Header
						case "HeaderBand":
							if (this._header == null)
							{
								this._header = new HeaderFooterBand(BandType.HeaderBand, this);
							}

							this._header.ReadXml(reader);
							break;

						// Footer
						case "FooterBand":
							if (this._footer == null)
							{
								this._footer = new HeaderFooterBand(BandType.FooterBand, this);
							}

							this._footer.ReadXml(reader);
							break;

						// Groups
						case "Groups":
							if (this._groups == null)
							{
								this._groups = new GroupCollection(this);
							}

							ReadGroups(reader);
							break;
						case "PageBreakAtStart":
							// Convert.ToBoolean throws on text that is not "True" or "False"
							// (case-insensitive), so bad XML aborts the whole build.
							this._pageBreakAtStart = Convert.ToBoolean(reader.ReadString());
							break;
						case "PageBreakAtEnd":
							this._pageBreakAtEnd = Convert.ToBoolean(reader.ReadString());
							break;
						case "NewPage":
							// If the value cannot be parsed, TryParse resets _newPage to its
							// default rather than keeping the old value.
							Enum.TryParse(Convert.ToString(reader.ReadString()), out this._newPage);
							break;
						case "KeepTogether":
							this._keepTogether = Convert.ToBoolean(reader.ReadString());
							break;
						case "PreventOrphanedHeader":
							this._preventOrphanedHeader = Convert.ToBoolean(reader.ReadString());
							break;
						case "PreventOrphanedFooter":
							this._preventOrphanedFooter = Convert.ToBoolean(reader.ReadString());
							break;
						case "NewSection":
							this._newSection = Convert.ToBoolean(reader.ReadString());
							break;
						case "FixedWidth":
							this._fixedWidth = new Length(reader.ReadString());
							break;
						case "FixedHeight":
							this._fixedHeight = new Length(reader.ReadString());
							break;
						case "OverflowName":
							this._overflowName = reader.ReadString();
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && "BandedListConfig" == reader.LocalName)
				{
					return;
				}
			}
			while (reader.Read());
		}

		/// <summary>
		/// Reads the Group children up to the matching end tag. An empty &lt;Groups/&gt; adds
		/// nothing. _groups must already be non-null, which the caller guarantees.
		/// </summary>
		private void ReadGroups(XmlTextReader reader)
		{
			if (reader.IsEmptyElement)
			{
				return;
			}

			var endName = reader.LocalName;
			INameCreationService nameService = null;
			var host = GetDesignerHost();
			if (host != null)
			{
				nameService = host.GetService(typeof(INameCreationService)) as INameCreationService;
			}

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.LocalName == "Group")
						{
							var name = reader.GetAttribute("Name");

							var group = new Group(this) { Name = name };
							group.ReadXml(reader);
							// Sorting, expressions, filters and data settings are taken from the
							// existing DataRowGroupings whose name matches. They must be merged
							// before the groupings are rebuilt from _groups.
							UpdateGroupSortingAndGroupExpression(group);
							// A stored name that clashes with another component in the container
							// is replaced with a fresh unique name after the stored settings are merged.
							if (nameService != null && host != null && ReportDesignHelpers.NameExists(nameService, host.Container, name, CustomReportItem))
							{
								group.Name = CreateUniqueGroupName(true);
							}

							this._groups.Add(group);
						}

						break;
					case XmlNodeType.EndElement:
						if (reader.LocalName == endName)
						{
							return;
						}

						break;
				}
			}
		}

		/// <summary>
		/// Builds the BandedListComponent. Components's CustomReportItem
		/// must be set beforehand.
		/// </summary>
		private void BuildBandedListComponent()
		{
			// Initialize the groups collection
			this._groups = new GroupCollection(this);

			// Read custom xml and finish populating the properties of this component
			this.ReadInnerXml(this._customReportItem.InnerXml);

			// Rename bands.
			RenameBands();

			// Initialize banded list components.
			this.InitializeBands();

			// Set height of Item.
			this.Height = DetermineHeight();
		}

		/// <summary>
		/// Renames bands contained in the banded list
		/// </summary>
		internal void RenameBands()
		{
			if (this._header != null)
			{
				this._header.SetName(this.Name + "_Header");
			}

			if (this._detail != null)
			{
				this._detail.SetName(this.Name + "_Details");
			}

			if (this._footer != null)
			{
				this._footer.SetName(this.Name + "_Footer");
			}

			foreach (Group g in this._groups)
			{
				g.RenameBands();
			}
		}

		/// <summary>
		/// Informs contained bands to setup aspects they may wish such as
		/// their ReportItems collection.
		/// </summary>
		private void InitializeBands()
		{
			// Init component members...
			if (this._header != null)
			{
				this._header.InitializeReportItems();
			}

			if (this._detail != null)
			{
				this._detail.InitializeReportItems();
			}

			if (this._footer != null)
			{
				this._footer.InitializeReportItems();
			}

			foreach (Group g in this._groups)
			{
				g.InitializeBands();
			}
		}

		/// <summary>
		/// Updates the custom report item from the current comp
		/// and notifies of changes.
		/// </summary>
		internal void UpdateCustomReportItemAndNotify()
		{
			this.UpdateCustomReportItemAndNotify(false);
		}

		/// <summary>
		/// Updates the custom report item from the current comp
		/// and notifies of changes.
		/// </summary>
		/// <param name="forceNotify">if set it will force notification of changes to the report items
		/// in the custom report item. These changes will not be seen by the run time the way the current
		/// architecture is.</param>
		internal void UpdateCustomReportItemAndNotify(bool forceNotify)
		{
			// Without a change service, the item is only rebuilt when forceNotify is set. Without
			// it, setters change the fields but leave the custom report item stale.
			if (this._changeService == null)
			{
				if (forceNotify == false)
				{
					return;
				}
			}

			// Only the height is computed. The width part of the point is left at its default and
			// is never used.
			var size = new DesignPoint(default(Length), DetermineHeight());

			// CustomReportItem's dimension may change if current data grouping collection is empty.
			if (size.Top != this._customReportItem.Height)
			{
				this._customReportItem.Height = size.Top;
			}

			// First update the report items.
			_customReportItem.ReportItems.Clear();
			if (this._header != null)
			{
				AddReportItems(this._header, _customReportItem.ReportItems);
			}

			if (this._footer != null)
			{
				AddReportItems(this._footer, _customReportItem.ReportItems);
			}

			// Whenever _groups is non-null, exactly one root grouping is added, even if there are
			// no groups. With no groups it is the detail leaf.
			_customReportItem.CustomData.DataRowGroupings.Clear();
			if (this._groups != null)
			{
				_customReportItem.CustomData.DataRowGroupings.Add(CreateGroupsRecursively(0));
			}

			// InnerXml is written last, after the report items and groupings have been rebuilt, so
			// the stored XML and the item's contents match before change listeners are told.
			_customReportItem.InnerXml = this.GetInnerXml();

			this.RaiseComponentChanged();
		}

		private void RaiseComponentChanged()
		{
			if (this._changeService != null)
			{
				_changeService.OnComponentChanged(this, null, null, null);
			}
		}

		private static void AddReportItems(Band band, ReportItemCollection reportItems)
		{
			foreach (var ri in band.ReportItems)
			{
				reportItems.Add(ri);
			}
		}

		/// <summary>
		/// Builds one DataGrouping per group, each nested inside the one before, with the detail
		/// band's items in the innermost leaf. The loop skips groups that have a non-empty name but
		/// no group expressions. A group with no name or with expressions stops the loop and gets a
		/// level. Example: with 3 groups where only group 1 has no expressions, index 0 makes a
		/// level, index 1 is skipped, index 2 makes a level, and index 3 makes the detail leaf.
		/// </summary>
		private DataGrouping CreateGroupsRecursively(int index)
		{
			for (; index != this._groups.Count; index++)
			{
				if (string.IsNullOrEmpty(this._groups[index].Name) || this._groups[index].GroupExpressions.Count != 0)
				{
					break;
				}
			}

			DataGrouping dataGouping;
			if (index == this._groups.Count)
			{
				// this is a leaf node so add all items from the detail that aren't groups
				dataGouping = new DataGrouping();
				if (_detail != null)
				{
					AddReportItems(this._detail, dataGouping.ReportItems);
				}
			}
			else if (index < this._groups.Count)
			{
				var group = this._groups[index];

				dataGouping = new DataGrouping();
				dataGouping.Grouping.Name = group.Name;

				if (group.Header != null)
				{
					AddReportItems(group.Header, dataGouping.ReportItems);
				}

				if (group.Footer != null)
				{
					AddReportItems(group.Footer, dataGouping.ReportItems);
				}

				dataGouping.Grouping.GroupExpressions.AddRange(group.GroupExpressions);
				dataGouping.Sorting.AddRange(group.Sorting);
				dataGouping.Grouping.DataCollectionName = group.DataCollectionName;
				dataGouping.Grouping.DataElementName = group.DataElementName;
				dataGouping.Grouping.DataElementOutput = group.DataElementOutput;
				dataGouping.Grouping.Filters.AddRange(group.Filters);
				dataGouping.Grouping.Label = group.Label;
				dataGouping.Grouping.PageBreak.BreakLocation = group.PageBreak;
				dataGouping.Grouping.PageBreak.NewPage = group.NewPage;
				dataGouping.Grouping.Parent = group.Parent;

				// The next call starts from the following group, so each group turns into at most
				// one nesting level.
				index++;  // Go to next group
				dataGouping.DataGroupings.Add(CreateGroupsRecursively(index));
			}
			else
			{
				// This is reached only when the index passed in is already past Count, because the
				// loop above never moves the index beyond Count.
				throw new Exception("Group does not exist");
			}

			return dataGouping;
		}

		/// <summary>
		/// Adds rather than replaces, so calling this twice for the same group duplicates its
		/// sorting, expressions and filters.
		/// </summary>
		private void UpdateGroupSortingAndGroupExpression(Group group)
		{
			var findingGrouping = FindGrouping(group.Name, this._customReportItem.CustomData.DataRowGroupings);
			if (findingGrouping is null)
			{
				return;
			}

			group.Sorting.AddRange(findingGrouping.Sorting);
			if (findingGrouping.Grouping is null)
			{
				return;
			}

			if (findingGrouping.Grouping.GroupExpressions is not null && findingGrouping.Grouping.GroupExpressions.Count > 0)
			{
				group.GroupExpressions.AddRange(findingGrouping.Grouping.GroupExpressions);
			}

			if (findingGrouping.Grouping.Filters is not null)
			{
				group.Filters.AddRange(findingGrouping.Grouping.Filters);
			}

			group.Parent = findingGrouping.Grouping.Parent;
			group.DataCollectionName = findingGrouping.Grouping.DataCollectionName;
			group.DataElementName = findingGrouping.Grouping.DataElementName;
			group.Label = findingGrouping.Grouping.Label;
			group.DataElementOutput = findingGrouping.Grouping.DataElementOutput;
		}

		/// <summary>
		/// Gets the <see cref="GrapeCity.ActiveReports.PageReportModel.CustomReportItem" /> of the <see cref="BandedListComponent" />.
		/// </summary>
		internal CustomReportItem CustomReportItem => this._customReportItem;

		/// <summary>
		/// Depth-first search that returns the first grouping whose name matches, checking each
		/// parent before its children. It returns null if no grouping matches.
		/// </summary>
		private static DataGrouping FindGrouping(string groupingName, DataGroupingCollection groupings)
		{
			foreach (var current in groupings)
			{
				if (current.Grouping.Name == groupingName)
				{
					return current;
				}

				if (current.DataGroupings == null || current.DataGroupings.Count <= 0)
				{
					continue;
				}

				var possiblyFoundGrouping = FindGrouping(groupingName, current.DataGroupings);
				if (possiblyFoundGrouping != null)
				{
					return possiblyFoundGrouping;
				}
			}

			return null;
		}

		/// <summary>
		/// Looks at header and footer items first, then searches the group and detail items in
		/// nesting order.
		/// </summary>
		internal ReportItem FindReportItem(string reportItemName)
		{
			return FindReportItem(reportItemName, CustomReportItem.ReportItems) ?? FindReportItem(reportItemName, CustomReportItem.CustomData.DataRowGroupings);
		}

		private static ReportItem FindReportItem(string reportItemName, DataGroupingCollection groupings)
		{
			foreach (var current in groupings)
			{
				var reportItem = FindReportItem(reportItemName, current.ReportItems);
				if (reportItem == null)
				{
					if (current.DataGroupings != null && current.DataGroupings.Count > 0)
					{
						reportItem = FindReportItem(reportItemName, current.DataGroupings);
					}
				}

				if (reportItem != null)
				{
					return reportItem;
				}
			}

			return null;
		}

		private static ReportItem FindReportItem(string reportItemName, IEnumerable<ReportItem> reportItems)
		{
			return reportItems.FirstOrDefault(reportItem => reportItem.Name == reportItemName);
		}

		#endregion Methods

		#region Header-Footer

		/// <summary>
		/// Creates the header.
		/// </summary>
		internal void CreateHeader()
		{
			// Nothing is created when the culture service is missing, since there is no default
			// height to use.
			var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (designerCultureService != null)
			{
				CreateHeader(designerCultureService.BandedListHeaderFooterDefaultHeight);
			}
		}

		/// <summary>
		/// Creates the header.
		/// </summary>
		/// <param name="height">Header band height</param>
		internal void CreateHeader(Length height)
		{
			// Replaces any existing header. Only RenameBands is called here, so the caller must
			// call UpdateCustomReportItemAndNotify for the item to pick up the change.
			this._header = new HeaderFooterBand(BandType.HeaderBand, this);
			this._header.SetHeight(height);

			RenameBands();
		}

		/// <summary>
		/// Destroys the header.
		/// </summary>
		internal void DestroyHeader()
		{
			// Only the field is cleared. The band's items stay in the custom report item until the
			// next update.
			this._header = null;
		}

		/// <summary>
		/// Creates the footer.
		/// </summary>
		internal void CreateFooter()
		{
			var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (designerCultureService != null)
			{
				CreateFooter(designerCultureService.BandedListHeaderFooterDefaultHeight);
			}
		}

		/// <summary>
		/// Creates the footer.
		/// </summary>
		/// <param name="height">Footer band height</param>
		internal void CreateFooter(Length height)
		{
			this._footer = new HeaderFooterBand(BandType.FooterBand, this);
			this._footer.SetHeight(height);

			RenameBands();
		}

		/// <summary>
		/// Destroys the footer.
		/// </summary>
		internal void DestroyFooter()
		{
			this._footer = null;
		}

		#endregion Header - Footer

		#region Details

		/// <summary>
		/// Creates the detail band of the banded list.
		/// </summary>
		internal void CreateDetail()
		{
			var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (designerCultureService != null)
			{
				CreateDetail(designerCultureService.BandedListDetailDefaultHeight);
			}
		}

		/// <summary>
		/// Creates the detail band of the banded list.
		/// </summary>
		/// <param name="height">Detail band height</param>
		internal void CreateDetail(Length height)
		{
			this._detail = new DetailBand(this);
			this._detail.SetHeight(height);

			RenameBands();
		}

		/// <summary>
		/// Destroys the detail band of the banded list.
		/// </summary>
		internal void DestroyDetail()
		{
			this._detail = null;
		}
		#endregion Details

		#region Groups

		/// <summary>
		/// Creates a new group within the banded list.
		/// </summary>
		internal void CreateGroup()
		{
			var group = new Group(this) { Name = this.CreateUniqueGroupName(false) };
			group.CreateHeader();
			group.CreateFooter();

			this.Groups.Add(group);
		}

		/// <summary>
		/// Destroys an existing group within the banded list.
		/// </summary>
		internal void DestroyGroup(Group groupToDestroy)
		{
			// Removing a group that is not in the collection is silently ignored.
			if (this.Groups.Contains(groupToDestroy))
			{
				this.Groups.Remove(groupToDestroy);
			}
		}

		/// <summary>
		/// With checkInGroups set, a name is taken if a container component or an existing group
		/// already uses it. Otherwise only "&lt;name&gt;_Header" is checked. The counter starts at
		/// 1 and goes up until a free name is found. Example: "List1_Group1", then "List1_Group2".
		/// </summary>
		private string CreateUniqueGroupName(bool checkInGroups)
		{
			var host = this.GetDesignerHost();
			if (host == null)
			{
				// With no designer host there is no uniqueness check. The name is based only on
				// how many groups there are, so it can repeat a name that is already in use.
				return string.Format("{0}_Group{1}", this.Name, this._groups.Count + 1);
			}

			var prefix = string.Format("{0}_Group", this.Name);

			int ctr = 1;
			string retval;
			Func<string, bool> checkNameBinding = groupName =>
			{
				if (checkInGroups)
				{
					return NameCreationService2.NameExists(host.Container, groupName)
						   ||
						   this._groups.Cast<Group>().Any(by => by.Name == groupName);
				}
				else
				{
					return NameCreationService2.NameExists(host.Container, groupName + "_Header");
				}
			};
			do
			{
				retval = string.Format("{0}{1}", prefix, ctr++);
			} while (checkNameBinding(retval));

			return retval;
		}

		private IDesignerHost GetDesignerHost()
		{
			var site = this._customReportItem.Site;
			return site == null ? null : (site.GetService(typeof(IDesignerHost)) as IDesignerHost);
		}

		/// <summary>
		/// Gets the group names from designer extension XML.
		/// </summary>
		/// <returns>List of group names</returns>
		internal static ICollection<string> GetGroupNames(CustomReportItem customReportItem)
		{
			if (customReportItem == null)
			{
				return new List<string>();
			}

			var innerXml = customReportItem.InnerXml;
			return GetGroupNames(innerXml) ?? new List<string>();
		}

		private static ICollection<string> GetGroupNames(string innerXml)
		{
			if (string.IsNullOrEmpty(innerXml))
			{
				return null;
			}

			var reader = new XmlTextReader(new StringReader(innerXml));

			// We will look for the first "BandedListConfig"
			if (reader.IsStartElement("BandedListConfig") == false)
			{
				return null;
			}

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					// ReadToNextSibling skips forward past siblings that are not Groups. If no
					// Groups element is found, the loop keeps reading and returns null at the end
					// of the config.
					if (reader.LocalName == "Groups" || reader.ReadToNextSibling("Groups"))
					{
						return GetGroupNames(reader);
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && "BandedListConfig" == reader.LocalName)
				{
					break;
				}
			}

			return null;
		}

		private static ICollection<string> GetGroupNames(XmlReader reader)
		{
			// An empty <Groups/> returns null, which the public overload turns into an empty list.
			if (reader.IsEmptyElement)
			{
				return null;
			}

			var endName = reader.LocalName;
			var list = new List<string>();
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// ReadToNextSibling moves to the next Group. A Group element without a
						// Name attribute adds null to the list.
						if (reader.LocalName == "Group" || reader.ReadToNextSibling("Group"))
						{
							list.Add(reader.GetAttribute("Name"));
						}
						break;
					case XmlNodeType.EndElement:
						if (reader.LocalName == endName)
						{
							return list;
						}
						break;
				}
			}

			return list;
		}

		#endregion Groups
	}
}
