/*
 * Exposes a report's document map in the designer. The constructor binds Source and NumberingStyle
 * descriptors to the DocumentMap item, each displayed through a label-to-value map and
 * MappedEnumConverter. The item's levels are exposed through LevelCollection, which wraps each
 * DocumentMapLevel in a DocumentMapLevelDesigner that offers the same numbering-style labels. As a
 * wizard provider, the class adds one DocumentMapPropertyPage step to a caller's group or to a new
 * group of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;

using DDRControls = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[Editor(typeof(SmartPanelComponentEditor), typeof(System.ComponentModel.ComponentEditor))]
    [TypeConverter(typeof (ExpandableObjectConverter))]
	internal sealed class DocumentMapDesigner : ItemDesignerBase, DDRControls.IWizardProvider
	{
		static DocumentMapDesigner()
		{
			// Injection runs before the Source label strings below are read from
			// DocumentMapResources.
			EmbeddedResourceManager.InjectTo(typeof(DocumentMapResources));
			// Labels match case-insensitively under the current culture, so two labels that differ
			// only in case would make Add throw and fail type initialization.
			SourceLabels = new Dictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase)
			{
				{ DocumentMapResources.SourceNone, DocumentMapSource.None },
				{ DocumentMapResources.SourceLabels, DocumentMapSource.Labels },
				{ DocumentMapResources.SourceHeadings, DocumentMapSource.Headings },
				{ DocumentMapResources.SourceAll, DocumentMapSource.All }
			};
		}

		public DocumentMapDesigner(DocumentMap item)
		{
			Levels = new LevelCollection(item.Levels);
			SourceProperty = this.AddProperty(item, x => x.Source,
				Categories.General, new ValueMapAttribute(SourceLabels), new TypeConverterAttribute(typeof (MappedEnumConverter)));
			NumberingStyleProperty = this.AddProperty(item, x => x.NumberingStyle,
				Categories.General, new ValueMapAttribute(NumberingStyleLabels), new TypeConverterAttribute(typeof (MappedEnumConverter)));
			// Levels is registered on this designer rather than on the item, so the grid edits the
			// LevelCollection wrapper.
			this.AddProperty(this, x => x.Levels, Categories.General);
		}

		public readonly PropertyDescriptor SourceProperty;
		public readonly PropertyDescriptor NumberingStyleProperty;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public LevelCollection Levels { get; private set; }

		/// <summary>
		/// An empty string keeps the expandable property row from showing a type name as its
		/// summary.
		/// </summary>
		public override string ToString()
		{
			return string.Empty;
		}

		private static readonly IDictionary<string, object> SourceLabels;

		/// <summary>
		/// Field initializers run before the static constructor body, so this map is filled before
		/// any instance uses it.
		/// </summary>
		internal static readonly IDictionary<string, object> NumberingStyleLabels = GetNumberingStyleLabels();

		/// <summary>
		/// Maps a display label to each NumberingStyle value. Default is labelled with its enum
		/// name, and every other style with the numbers 1 to 5 converted in that style and joined
		/// by ", ". ToDictionary uses the ordinal default comparer and throws if two styles produce
		/// the same label.
		/// </summary>
		private static IDictionary<string, object> GetNumberingStyleLabels()
		{
			Func<NumberingStyle, string> makeLabel = style =>
			{
				var sample = Enumerable.Range(1, 5).Select(i => ConvertNumber.ToString(i, style)).ToArray();
				return string.Join(", ", sample);
			};
			return Enum.GetValues(typeof(NumberingStyle))
				.Cast<NumberingStyle>()
				.Select(style => new { style, label = style == NumberingStyle.Default ? Enum.Format(typeof(NumberingStyle), style, "G") : makeLabel(style) })
				.Select(a => new KeyValuePair<string, object>(a.label, a.style))
				.ToDictionary(x => x.Key, x => x.Value);
		}

		public void AddStep(DDRControls.WizardGroup group)
		{
			// The page is attached to this designer, and the resource strings and icon supply the
			// step's panel title, label and image.
			group.AddStep(new DocumentMapPropertyPage(Site).Attach(this, true),
				DocumentMapResources.PanelTitle, DocumentMapResources.StepLabel, DocumentMapResources.DocumentMapGeneral_16);
		}

        public DDRControls.IWizardNavigator CreateWizard()
        {
			// A standalone wizard is a new group that holds only this designer's step.
			var group = new DDRControls.WizardGroup(null, null, Site);
			AddStep(group);
			return group;
		}

		internal class DocumentMapLevelDesigner : ItemDesignerBase, IItemDesigner<DocumentMapLevel>
		{
			public DocumentMapLevelDesigner(DocumentMapLevel level)
			{
				Component = level;
				this.AddProperty(level, x => x.NumberingStyle,
					Categories.General, new ValueMapAttribute(NumberingStyleLabels), new TypeConverterAttribute(typeof (MappedEnumConverter)),
					new DescriptionAttribute(CommonResources.PropertyNumberingStyleDescription));
			}

			public DocumentMapLevel Component { get; private set; }
		}

		internal class LevelCollection : DesignCollection<DocumentMapLevel, DocumentMapLevelDesigner>
		{
			public LevelCollection(IList<DocumentMapLevel> levels)
			{
				// The editor title is set before Initialize loads the given levels.
				Title = DdrResources.DocumentMapLevelDesigner_CollectionEditorTitle;
				Initialize(levels);
			}

			public override DocumentMapLevelDesigner CreateDesigner(DocumentMapLevel item)
            {
				return new DocumentMapLevelDesigner(item);
			}
		}
	}
}
