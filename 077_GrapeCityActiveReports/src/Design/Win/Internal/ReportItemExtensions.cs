/*
 * Copies a library control into a section of a section report, together with the report
 * parameters, calculated fields, bound fields and data provider it depends on. The control and
 * each dependency are deserialized under names checked against the target report. Any renamed
 * dependency is written back into the control's DataField. The change to the section's Controls is
 * wrapped in component-change notifications, and the designer service gets a chance to veto the
 * add.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ReportItemExtensions
	{
		internal static ARControl AddToReport(this SectionItem reportItem, IDesignerHost host, SurfaceItemBase surfaceItem, PointF dropLocation)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			if (surfaceItem == null)
			{
				throw new ArgumentNullException("surfaceItem");
			}

			var newControl = default(ARControl);
			// The cast throws InvalidCastException if the surface item is not a SectionSurface.
			var sectionSurface = (SectionSurface)surfaceItem;

			var serializationManager = new SerializationManager(host);
			using (var stream = reportItem.Data.ToStream())
			{
				// The lambda checks whether a candidate name is free in every section of the
				// report, so a copied control cannot share a name with any existing control. First
				// throws if the stream holds no control.
				newControl = serializationManager.Deserialize(stream, oldName => oldName.GetNewName(
					newName => IsNameUnique(surfaceItem.Report, newName)))
					.First();
				newControl.Top = dropLocation.Y;
				newControl.Left = dropLocation.X;
			}

			var section = sectionSurface.Section;
			var controlsProps = TypeDescriptor.GetProperties(section)["Controls"];
			var componentChangeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (componentChangeService != null && controlsProps != null)
			{
				// OnComponentChanging is paired with the OnComponentChanged near the end, which
				// runs even when the add is vetoed, so listeners always see a balanced pair.
				componentChangeService.OnComponentChanging(section, controlsProps);
			}

			var arDesignerService = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
			var component = (IComponent)newControl;
			var allow = true;
			if (arDesignerService != null)
			{
				// The designer service can set allow to false. The control is then neither added
				// nor grown to fit, and no dependencies are copied, but it is still returned to
				// the caller.
				arDesignerService.OnLayoutChanging(
					LayoutChangeType.ControlAdd,
					SelectionType.Control,
					component.Site.Name,
					newControl,
					null,
					null,
					section.Name,
					ref allow);
			}

			if (allow)
			{
				section.Controls.Add(newControl);

				var newSize = newControl.Size;
				var controlBounds = sectionSurface.GetControlItem(newControl).EffectiveBoundsWithinSection;
				// The section and report only ever grow to fit. For example, a control 2 wide
				// whose effective bounds end at 3.5 gives a needed width of 3.5, so a report with
				// PrintWidth 3 is widened to 3.5.
				newSize.Width  = Math.Max(newSize.Width,  controlBounds.Right);
				newSize.Height = Math.Max(newSize.Height, controlBounds.Bottom);
				var reportSurface = sectionSurface.DesignSurfaceView;
				if (reportSurface != null && reportSurface.PrintWidth < newSize.Width)
				{
					reportSurface.UpdateWidth(newSize.Width);
				}

				ISectionItem sectionSurfaceImpl = sectionSurface;
				if (sectionSurfaceImpl.Height < newSize.Height)
				{
					sectionSurfaceImpl.UpdateHeight(newSize.Height);
				}

				if (reportItem.IsRemote)
				{
					// A remote item points the whole report at its server, replacing any earlier
					// ReportServerUri.
					surfaceItem.Report.ReportServerUri = reportItem.ServerUri;
				}

				foreach (ReportsLibraryItemDependency dependency in reportItem.Dependencies)
				{
					if (dependency.Type == ReportsLibraryItemDependencyType.ReportParameter)
					{
						var parametersProps = TypeDescriptor.GetProperties(surfaceItem.Report)["Parameters"];
						if (componentChangeService != null && parametersProps != null)
						{
							componentChangeService.OnComponentChanging(surfaceItem.Report, parametersProps);
						}

						using (var stream = dependency.Data.ToStream())
						{
							// Parameter names are checked against each parameter's Key. If a
							// parameter Year comes in as Year1, a DataField of param:Year is
							// changed to param:Year1 so the control stays bound.
							var rootComponentName = dependency.Name.GetNewName(newName => IsParameterNameUnique(surfaceItem.Report, newName));
							var dataSource = serializationManager.DeserializeTrayItems(stream, new[] { rootComponentName }).First();
							surfaceItem.Report.Parameters.Add((Parameter)dataSource);

							// update parameter name
							if (newControl.DataField == "param:" + dependency.Name)
							{
								newControl.DataField = "param:" + rootComponentName;
							}
						}

						if (componentChangeService != null && parametersProps != null)
						{
							componentChangeService.OnComponentChanged(surfaceItem.Report, parametersProps, null, null);
						}
					}
					else if (dependency.Type == ReportsLibraryItemDependencyType.CalculatedField)
					{
						var calcFieldsProps = TypeDescriptor.GetProperties(surfaceItem.Report)["CalculatedFields"];
						if (componentChangeService != null && calcFieldsProps != null)
						{
							componentChangeService.OnComponentChanging(surfaceItem.Report, calcFieldsProps);
						}

						using (var stream = dependency.Data.ToStream())
						{
							var rootComponentName = dependency.Name.GetNewName(newName => IsCalculatedFieldNameUnique(surfaceItem.Report, newName));
							var field = serializationManager.DeserializeTrayItems(stream, new[] { rootComponentName }).First();
							surfaceItem.Report.CalculatedFields.Add((Data.Field)field);

							// update field name
							if (newControl.DataField == dependency.Name)
							{
								newControl.DataField = rootComponentName;
							}
						}

						if (componentChangeService != null && calcFieldsProps != null)
						{
							componentChangeService.OnComponentChanged(surfaceItem.Report, calcFieldsProps, null, null);
						}
					}
					else if (dependency.Type == ReportsLibraryItemDependencyType.BoundedField)
					{
						var fieldsProps = TypeDescriptor.GetProperties(surfaceItem.Report)["Fields"];
						if (componentChangeService != null && fieldsProps != null)
						{
							componentChangeService.OnComponentChanging(surfaceItem.Report, fieldsProps);
						}

						using (var stream = dependency.Data.ToStream())
						{
							var rootComponentName = dependency.Name.GetNewName(newName => IsFieldNameUnique(surfaceItem.Report, newName));
							var field = serializationManager.DeserializeTrayItems(stream, new[] { rootComponentName }).First();
							surfaceItem.Report.Fields.Add((Data.Field)field);

							// update field name
							if (newControl.DataField == dependency.Name)
							{
								newControl.DataField = rootComponentName;
							}
						}

						if (componentChangeService != null && fieldsProps != null)
						{
							componentChangeService.OnComponentChanged(surfaceItem.Report, fieldsProps, null, null);
						}
					}
					// set report data provider
					else if (dependency.Type == ReportsLibraryItemDependencyType.ReportDataProvider)
					{
						using (var stream = dependency.Data.ToStream())
						{
							// The data provider replaces the report's DataSource outright. No
							// change notification is raised for it and no renaming is needed.
							surfaceItem.Report.DataSource = Data.ProviderSerializer.FromStream(stream);
						}
					}
				}

				if (arDesignerService != null)
				{
					arDesignerService.OnLayoutChanged(LayoutChangeType.ControlAdd);
				}
			}

			if (componentChangeService != null && controlsProps != null)
			{
				componentChangeService.OnComponentChanged(section, controlsProps, null, null);
			}

			return newControl;
		}

		/// <summary>
		/// A name counts as unique only if no control in any section already uses it.
		/// </summary>
		private static bool IsNameUnique(SectionReport report, string name) => !report.Sections
			.OfType<Section>().Any(c => c.Controls
				.OfType<ARControl>().Any(d => d.Name == name));

		private static bool IsParameterNameUnique(SectionReport report, string name) => report.Parameters
			.OfType<Parameter>().All(c => c.Key != name);

		private static bool IsFieldNameUnique(SectionReport report, string name) => report.Fields
			.OfType<Data.Field>().All(c => c.Name != name);

		private static bool IsCalculatedFieldNameUnique(SectionReport report, string name) => report.CalculatedFields
			.OfType<Data.Field>().All(c => c.Name != name);
	}
}
