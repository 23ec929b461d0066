/*
 * Builds the design-time wrapper that lets the report designer edit a report's document map. It
 * shows the map's Source and NumberingStyle, and each of its levels, as property-grid entries, and
 * feeds the same designer to a one-step wizard page. Enum values are shown through label
 * dictionaries rather than raw enum names. Source labels come from localized resources.
 * Numbering-style labels are sample sequences built from each style's own formatting. The nested
 * level designer reuses the numbering labels, so a level's style is labelled the same way as the
 * map's.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	internal sealed class DocumentMapDesigner : ItemDesignerBase, IWizardProvider
	{
	    #region Fields
	    public readonly PropertyDescriptor SourceProperty;
		public readonly PropertyDescriptor NumberingStyleProperty;

		/// <summary>
		/// Keys are localized resource strings, matched case-insensitively under the current
		/// culture, so typed input in either case maps back to the enum value.
		/// </summary>
		private static readonly IDictionary<string, object> SourceLabels;

		/// <summary>
		/// A static field initializer runs before the static constructor body, so this dictionary
		/// is built before the resource injection below. It relies only on enum names and
		/// ConvertNumber, not on DocumentMapResources.
		/// </summary>
		internal static readonly IDictionary<string, object> NumberingStyleLabels = GetNumberingStyleLabels();

		#endregion Fields

		#region Constructors

		static DocumentMapDesigner()
		{
			// Must run before the DocumentMapResources strings are read for the SourceLabels keys
			// just below.
			EmbeddedResourceManager.InjectTo(typeof(DocumentMapResources));
			SourceLabels = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase)
			{
				{DocumentMapResources.SourceNone, DocumentMapSource.None},
				{DocumentMapResources.SourceLabels, DocumentMapSource.Labels},
				{DocumentMapResources.SourceHeadings, DocumentMapSource.Headings},
				{DocumentMapResources.SourceAll, DocumentMapSource.All},
			};
		}

		public DocumentMapDesigner(DocumentMap documentMap)
		{
			// The levels list is wrapped in a collection that creates a DocumentMapLevelDesigner
			// for each level. It is published below as a property of this designer rather than of
			// the map.
			Levels = new LevelCollection(documentMap.Levels);

			// The descriptors are bound to the DocumentMap itself, so grid edits change the model.
			// The value-map attribute and converter make the grid show the dictionary labels
			// instead of enum names.
			SourceProperty = AddProperty(documentMap, x => x.Source, Categories.General, new EnumValueMapAttribute(SourceLabels), new TypeConverterAttribute(typeof(MappedEnumConverter)));
			NumberingStyleProperty = AddProperty(documentMap, x => x.NumberingStyle, Categories.General, new EnumValueMapAttribute(NumberingStyleLabels), new TypeConverterAttribute(typeof(MappedEnumConverter)));
			AddProperty(this, x => x.Levels, Categories.General);
		}

		#endregion Constructors

		#region Properties

		public LevelCollection Levels { get; private set; }
		#endregion Properties

		#region Methods

		/// <summary>
		/// The expandable converter displays ToString as the collapsed row text, so this row shows
		/// blank instead of the type name.
		/// </summary>
		public override string ToString() => string.Empty;

		#endregion Methods

        #region IWizardProvider
        /// <inheritdoc />
		public void AddStep(WizardGroup group)
		{
			// The property page is attached to this designer, so its editors read SourceProperty
			// and NumberingStyleProperty from it.
			group.AddStep(new DocumentMapPropertyPage(Site).Attach(this, true), DocumentMapResources.PanelTitle, DocumentMapResources.StepLabel, DocumentMapResources.DocumentMapGeneral_16);
		}

		public IWizardNavigator CreateWizard()
		{
			// The wizard holds this designer's step and nothing else.
			var wizard = new WizardGroup(null, null, Site);
			AddStep(wizard);
			return wizard;
		}

        #endregion IWizardProvider

		/// <summary>
		/// Create more user friendly display labels for NumberingStyle
		/// </summary>
		private static IDictionary<string, object> GetNumberingStyleLabels()
		{
			// Formats the numbers 1 to 5 in the given style and joins them with ", ". For example,
			// a style whose output is plain digits gives "1, 2, 3, 4, 5".
			Func<NumberingStyle, string> makeLabel = style =>
			{
				var numbers = Enumerable.Range(1, 5).Select(number => ConvertNumber.ToString(number, style)).ToArray();
				return string.Join(", ", numbers);
			};

			// The default enum value keeps its own name as its label. Labels must be distinct,
			// because ToDictionary throws on a duplicate key.
			return ((NumberingStyle[])Enum.GetValues(typeof(NumberingStyle)))
				.Select(style => new
				{
					style,
					label = style == default(NumberingStyle) ? style.ToString() : makeLabel(style),
				})
				.Select(x => new KeyValuePair<string, object>(x.label, x.style))
				.ToDictionary(item => item.Key, item => item.Value);
		}

		#region Nested Types

		/// <summary>
		/// Per-level designer that exposes only the level's NumberingStyle, using the same labels
		/// as the map-wide setting.
		/// </summary>
		internal class DocumentMapLevelDesigner : ItemDesignerBase, IItemDesigner<DocumentMapLevel>
		{
			public DocumentMapLevelDesigner(DocumentMapLevel level)
			{
				Component = level;

				AddProperty(level, x => x.NumberingStyle, Categories.General, new EnumValueMapAttribute(NumberingStyleLabels), new TypeConverterAttribute(typeof(MappedEnumConverter)), new DescriptionAttribute(CommonResources.PropertyNumberingStyleDescription));
			}

			public DocumentMapLevel Component { get; private set; }
		}

		internal class LevelCollection : DesignCollection<DocumentMapLevel, DocumentMapLevelDesigner>
		{
			public LevelCollection(IList<DocumentMapLevel> levels) => Initialize(levels);

			/// <summary>
			/// Called by the DesignCollection base for each level element, which pairs every
			/// DocumentMapLevel with its own designer.
			/// </summary>
			public override DocumentMapLevelDesigner CreateDesigner(DocumentMapLevel element) => new DocumentMapLevelDesigner(element);
		}

		#endregion Nested Types
	}
}
