/*
 * Presents a grid row or column in the property grid as one object whose styles and shadow
 * properties stand for all of its child report items. Subclasses supply the child items, the
 * designer control and the parent. Initialize runs AddShadowProxies with a flag set, so reading
 * StyleDesigner or ShadowProperties during that setup does not build the style designer. Outside
 * Initialize, the first read of either property builds the StyleDesigner once. It uses the full
 * text style list only when every child is a TextBox, then registers the styles against the
 * designer's component. AddForeignProperties merges child shadow properties that match by name and
 * type, and the host and selection service are looked up from the site and kept once found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal abstract class GridRowColumn : ReportItemCustomTypeDescriptor, IReportItemChild
	{
		/// <summary>
		/// Short list, chosen when any child item is not a TextBox; it leaves out text-only styles
		/// such as Font, Format and TextAlign.
		/// </summary>
		private static readonly Styles[] BasicStyles = new Styles[]
	   {
		Styles.BackgroundColor,
		Styles.BackgroundImage,
		Styles.BorderColor,
		Styles.BorderStyle,
		Styles.BorderWidth,
		Styles.StyleName,
	   };

		/// <summary>
		/// Full list, chosen when every child item is a TextBox or when there are no child items at
		/// all.
		/// </summary>
		private static readonly Styles[] TextStyles = new Styles[]
		{
		Styles.BackgroundColor,
		Styles.BackgroundImage,
		Styles.BorderColor,
		Styles.BorderStyle,
		Styles.BorderWidth,
		Styles.Font,
		Styles.Padding,
		Styles.Format,
		Styles.TextDecoration,
		Styles.TextAlign,
		Styles.VerticalAlign,
		Styles.Color,
		Styles.Direction,
		Styles.WritingMode,
		Styles.Language,
		Styles.UnicodeBiDi,
		Styles.Calendar,
		Styles.NumeralLanguage,
		Styles.NumeralVariant,
		Styles.LineSpacing,
		Styles.CharacterSpacing,
		Styles.StyleName,
		};

		/// <summary>
		/// Set by InitStyleDesigner, so StyleProperties returns null until the style designer has
		/// been built.
		/// </summary>
		private Styles[] _stylesArray;
		/// <summary>
		/// True only while Initialize runs AddShadowProxies; the lazy getters check it before
		/// building the style designer.
		/// </summary>
		private bool _defferStylesInitialization;
		private StyleDesigner _styleDesigner;
		private IDesignerHost _host;
		private ISelectionService _selectionService;

		public abstract PageReportModel.ReportItemCollection GetReportItems();

		/// <summary>
		/// The designer object for the editing of this report item
		/// </summary>
		public abstract System.Windows.Forms.Control Designer { get; }

		/// <summary>
		/// The parent report item for this report item
		/// </summary>
		public abstract ReportItem Parent { get; }

		protected override Styles[] StyleProperties
		{
			get { return _stylesArray; }
		}

		/// <summary>
		/// Initialize the GridRowColumn object
		/// </summary>
		protected void Initialize()
		{
			// The finally clears the flag even if a subclass throws, so later reads of
			// StyleDesigner can still build it.
			_defferStylesInitialization = true;
			try
			{
				AddShadowProxies();
			}
			finally
			{
				_defferStylesInitialization = false;
			}
		}

		/// <summary>
		/// StyleDesigner traverses the designer tree, so we delay this until needed
		/// </summary>
		public override StyleDesigner StyleDesigner
		{
			get
			{
				// While Initialize is running this returns null rather than building the designer.
				if (_styleDesigner == null && !_defferStylesInitialization)
					InitStyleDesigner();
				return _styleDesigner;
			}
		}

		public override ShadowPropertyCollection ShadowProperties
		{
			get
			{
				// Reading shadow properties triggers the same one-time build, so RegisterStyles
				// has run before the base collection is handed out.
				if (_styleDesigner == null && !_defferStylesInitialization)
					InitStyleDesigner();
				return base.ShadowProperties;
			}
		}

		private void InitStyleDesigner()
		{
			// Starts from the text list and keeps it for a null or empty collection. Example:
			// children TextBox, TextBox, Image; the loop reaches Image, switches to BasicStyles
			// and stops.
			_stylesArray = TextStyles;

			ReportItemCollection items = GetReportItems();
			if (items != null && items.Count > 0)
				foreach (PageReportModel.ReportItem item in items)
					if (!(item is PageReportModel.TextBox))
					{
						_stylesArray = BasicStyles;
						break;
					}
			// Must follow the choice above, because StyleProperties returns _stylesArray.
			_styleDesigner = new StyleDesigner(new PageReportModel.Style(), StyleProperties, false);
			// Styles are registered on the designer's Component when Designer is a
			// ReportComponentDesigner; otherwise the Designer control itself is used as the
			// component.
			ReportComponentDesigner designer = Designer as ReportComponentDesigner;
			var component = designer == null ? (IComponent)Designer : designer.Component;
			RegisterStyles(component);
		}

		/// <summary>
		/// Merges the matching shadow properties of the child report items
		/// </summary>
		protected override void AddForeignProperties<T>(T obj, IEnumerable<PropertyDescriptor> props)
		{
			// Without a host there are no child designers to merge from, so nothing is added.
			if (DesignerHost == null)
				return;

			ReportItemCollection items = GetReportItems();
			// Each child's designer is looked up once and reused for every property; a child
			// without a ReportComponentDesigner stays null and is skipped below.
			ReportComponentDesigner[] rcd = new ReportComponentDesigner[items.Count];
			for (int i = 0; i < items.Count; i++)
				rcd[i] = DesignerHost.GetDesigner(items[i]) as ReportComponentDesigner;

			foreach (PropertyDescriptor prop in props)
			{
				List<PropertyDescriptor> others = new List<PropertyDescriptor>();
				for (int i = 0; i < items.Count; i++)
				{
					if (rcd[i] == null)
						continue;

					// A child counts only if it has a shadow property of the same name and exactly
					// the same type.
					ShadowProperty item = rcd[i].ShadowProperties[prop.Name] as ShadowProperty;
					if (item == null || item.PropertyType != prop.PropertyType)
						continue;
					others.Add(item);
				}

				if (others.Count == 0)
					continue;

				// Example: two of three children have a matching BackgroundColor, so the merged
				// entry wraps those two. The entry replaces any existing one of that name and is
				// described on type T with the original attributes and display name.
				base.ShadowProperties[prop.Name] = new MergedShadowProperty(TypeDescriptor.CreateProperty(typeof(T), prop.Name, prop.PropertyType, prop.Attributes.Cast<Attribute>().ToArray()), prop.DisplayName, others.ToArray());
			}
		}

		/// <summary>
		/// Subclasses can override this to add custom or combined properties to the designer
		/// </summary>
		protected virtual void AddShadowProxies()
		{
		}

		/// <summary>
		/// Gets the service that manages the current selection set for the object being extended
		/// </summary>
		public ISelectionService SelectionService
		{
			// Found through DesignerHost and kept only once non-null, so a failed lookup is
			// retried on the next read.
			get { return _selectionService ?? (_selectionService = DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService); }
		}

		/// <summary>
		/// Gets the host designer object
		/// </summary>
		public IDesignerHost DesignerHost
		{
			get
			{
				if (_host == null)
				{
					// The host is kept only when found, so a read made before the site is set is
					// tried again later.
					var site = ((IComponent)this).Site;
					_host = site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
				}
				return _host;
			}
		}
	}
}
