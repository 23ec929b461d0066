/*
 * Wraps report parts and their properties in designer objects that a collection editor works on.
 * Each collection builds one item designer per model item through CreateDesigner. Each designer
 * keeps its parent collection so that a rename can be checked against its siblings. New properties
 * get a generated name. A new report part is created by the designer of a report item that no
 * existing part already names, so adding a part needs a report with items and at least one free
 * item whose designer supports the command.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
	internal sealed class DesignReportPart : ItemDesignerBase<ReportPart>
	{
		private readonly DesignReportPartsCollection _parentCollection;

		public DesignReportPart(ReportPart component, DesignReportPartsCollection parentCollection)
			: base(component)
		{
			_parentCollection = parentCollection;

			// Name is registered on this wrapper rather than on the component, so edits go through
			// the uniqueness check in the setter below.
			AddProperty(this, x => x.Name,
				new TypeConverterAttribute(typeof(ClsNameTypeConverter)),
				new DescriptionAttribute(Resources.ReportPart_Name_Description),
				new DisplayNameAttribute(Resources.ReportPart_Name_DisplayName));
			AddProperty(Component, x => x.ReportItemName, new TypeConverterAttribute(typeof(RootReportItemsTypeConverter)));
			AddProperty(Component, x => x.DisplayName);
			AddProperty(Component, x => x.Description);
			AddProperty(this, x => x.Properties);

			var c = Component;
			// When the component has no properties collection, an empty one is stored on it first,
			// so the designer collection wraps the same instance the model holds and edits reach
			// the model.
			Properties = new DesignReportPartPropertiesCollection(c.Properties ?? (c.Properties = new ReportPartPropertiesCollection()));
		}

		public override string ToString()
		{
			return Component.Name;
		}

		public DesignReportPartPropertiesCollection Properties { get; }

		internal DesignReportPartsCollection ParentCollection => _parentCollection;

		public string Name
		{
			get => Component.Name;
			set
			{
				// The comparison is an exact, case-sensitive string match across every designer in
				// the parent. If this part is in that collection, assigning its own current name
				// matches itself and throws.
				if (_parentCollection.Any(item => item.Component.Name == value))
					throw new ArgumentException(Resources.NotUniqueItemName);
				Component.Name = value;
			}
		}
	}

	internal sealed class DesignReportPartPropertiesCollection : DesignCollection<ReportPartProperty, DesignReportPartProperty>
	{
		public DesignReportPartPropertiesCollection(ReportPartPropertiesCollection properties)
		{
			Title = Resources.DesignReportPartProperty_CollectionEditorTitle;
			Initialize(properties);
		}

		protected override ReportPartProperty CreateItem(Type type)
		{
			// The name comes from GetNextName applied to the names of the property designers
			// already in this collection.
			return new ReportPartProperty()
			{
				Name = GetNextName(x => x.Component.Name)
			};
		}

		public override DesignReportPartProperty CreateDesigner(ReportPartProperty item)
		{
			return new DesignReportPartProperty(item, this);
		}
	}

	internal sealed class DesignReportPartProperty : ItemDesignerBase<ReportPartProperty>
	{
		private readonly DesignReportPartPropertiesCollection _parentCollection;

		public DesignReportPartProperty(ReportPartProperty component, DesignReportPartPropertiesCollection parentCollection)
			: base(component)
		{
			_parentCollection = parentCollection;

			AddProperty(this, x => x.Name,
				new TypeConverterAttribute(typeof(ClsNameTypeConverter)),
				new DescriptionAttribute(Resources.ReportPartProperty_Name_Description),
				new DisplayNameAttribute(Resources.ReportPartProperty_Name_DisplayName));
			AddProperty(Component, x => x.DisplayName);
			AddProperty(Component, x => x.Category);
			AddProperty(Component, x => x.Description);
			AddProperty(Component, x => x.PropertyType);
			AddProperty(Component, x => x.DefaultValue);
		}

		public override string ToString()
		{
			return Component.Name;
		}

		public string Name
		{
			get => Component.Name;
			set
			{
				// Same rule as for report parts: any exact match in the parent collection throws,
				// including a match against this property's own current name.
				if (_parentCollection.Any(item => item.Component.Name == value))
					throw new ArgumentException(Resources.NotUniqueItemName);
				Component.Name = value;
			}
		}
	}

	internal sealed class DesignReportPartsCollection : DesignCollection<ReportPart, DesignReportPart>
	{
		private readonly Report _report;

		public DesignReportPartsCollection(Report report, ReportPartsCollection reportParts)
		{
			_report = report;
			Title = Resources.DesignReportPart_CollectionEditorTitle;
			Initialize(reportParts);
		}

		public override DesignReportPart CreateDesigner(ReportPart item)
		{
			return new DesignReportPart(item, this);
		}

		protected override ReportPart CreateItem(Type type)
		{
			// All is true when every section body has zero items, and also when there are no
			// sections at all, so both cases throw this error.
			if (_report.ReportSections.All(x => x.Body.ReportItems.Count == 0))
				throw new InvalidOperationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.CantAddReportPartDuetoReportIsEmpty);

			// An item is free when no existing part's ReportItemName equals its name. For example,
			// with items A and B and one part on A, only B remains.
			var freeReportItems = _report.ReportSections.SelectMany(x => x.Body.ReportItems).Where(x => !this.Any(part => part.Component.ReportItemName == x.Name)).ToList();
			if(!freeReportItems.Any())
				throw new InvalidOperationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.CantAddReportPartDueToThereAreNoFreeItems);

			// Each free item's designer is looked up through this host and asked to create the
			// part.
			var container = _report.Container as System.ComponentModel.Design.IDesignerHost;

			foreach (var reportItem in freeReportItems)
			{
				// CreateReportPart returns a status saying whether the command is supported and
				// whether it failed. The created components come back through mainCallback.
				var commandStatus = (container.GetDesigner(reportItem) as ReportItemDesigner).CreateReportPart(new object[0], out var mainCallback);
				if (commandStatus.IsSupported && !commandStatus.HasExecutionErrors)
				{
					// Returns the first component of the first item that succeeds. Unsupported or
					// failing items are skipped, and an empty callback lets the loop move on to
					// the next item.
					foreach (var component in mainCallback)
						return (ReportPart)component;
				}
			}
			// Reached only when no free item produced a part.
			throw new InvalidOperationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.CantAddReportPartBecauseThereAreNoSupportedItems);
		}
	}
}
