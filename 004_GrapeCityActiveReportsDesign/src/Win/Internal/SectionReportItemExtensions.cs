/*
 * Inserts a library section-report item into a report section as a new control. It then copies the
 * item's dependencies (parameters, calculated fields, bound fields and data source) into the
 * report. Each deserialized name is made unique against the report, and the control's DataField is
 * rewritten when it was bound to a dependency that got renamed. Changes are wrapped in
 * component-change and layout-change notifications so the designer can record them and veto the
 * insert. The section's Controls notifications surround the whole insert.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.SectionReportModel;
using Field = GrapeCity.ActiveReports.Data.Field;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class SectionReportItemExtensions
	{
		internal static ARControl AddToReport(this SectionReportItem item, IDesignerHost host, SurfaceItemBase surfaceItem, PointF location)
		{
			if (host == null)
			{
				throw new System.ArgumentNullException(nameof(host));
			}

			if (surfaceItem == null)
			{
				throw new System.ArgumentNullException(nameof(surfaceItem));
			}

			ARControl newControl;
			// The surface item must be a SectionSurface; any other type makes this cast throw
			// InvalidCastException.
			SectionSurface parentSurface = (SectionSurface)surfaceItem;
			SerializationManager serializationManager = new SerializationManager(host);
			using (Stream stream = NameUtilities.ToStream(item.Data))
			{
				// Only the first deserialized control is used. Its name is replaced with a new one
				// when it matches a control name in any section of the report.
				newControl = serializationManager.Deserialize(stream, s => NameUtilities.GetNewName(s, name => IsNameUnique(surfaceItem.Report, name))).First();
				newControl.Top = location.Y;
				newControl.Left = location.X;
			}

			Section section = parentSurface.Section;

			var controlsProperty = TypeDescriptor.GetProperties(section)["Controls"];
			var changeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			// Changing is raised before the layout check and Changed after it, so the two
			// notifications stay paired whether or not the control is added.
			if (controlsProperty != null)
				changeService?.OnComponentChanging(section, controlsProperty);

			var lsService = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
			var model = (IComponent)newControl;
			var canAdd = true;
			// The designer service may set canAdd to false to veto the insert. When the service is
			// absent, the control is always added.
			lsService?.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, model.Site.Name, newControl, null, null,
				section.Name, ref canAdd);
			if (canAdd)
			{
				section.Controls.Add(newControl);

				// update container size if big object droped

				SizeF desiredSize = newControl.Size;
				// Grows the report and section to fit the control. For example, a 2 by 1 control
				// whose bounds end at right 5 and bottom 3 gives a desired size of Max(2,5) by
				// Max(1,3), which is 5 by 3.
				RectangleF itemBounds = parentSurface.GetControlItem(newControl).EffectiveBoundsWithinSection;

				desiredSize.Width = System.Math.Max(desiredSize.Width, itemBounds.Right);
				desiredSize.Height = System.Math.Max(desiredSize.Height, itemBounds.Bottom);

				var reportItem = parentSurface.DesignSurfaceView;
				// Width and height only grow; a smaller control never shrinks the report or the
				// section.
				if (reportItem != null && reportItem.PrintWidth < desiredSize.Width)
				{
					reportItem.UpdateWidth(desiredSize.Width);
				}

				var sectionItem = (ISectionItem)parentSurface;
				if (sectionItem.Height < desiredSize.Height)
				{
					sectionItem.UpdateHeight(desiredSize.Height);
				}

				if (item.IsRemote)
				{
					// A remote item points the whole report at its server URI.
					surfaceItem.Report.ReportServerUri = item.ServerUri;
				}

				foreach (var dependency in item.Dependencies)
				{
					if (dependency.Type == ReportsLibraryItemDependencyType.ReportParameter)
					{
						var parametersProperty = TypeDescriptor.GetProperties(surfaceItem.Report)["Parameters"];
						if (parametersProperty != null)
							changeService?.OnComponentChanging(surfaceItem.Report, parametersProperty);
						using (Stream stream = NameUtilities.ToStream(dependency.Data))
						{
							var newName = NameUtilities.GetNewName(dependency.Name,
								name => IsParameterNameUnique(surfaceItem.Report, name));
							var parameter = serializationManager.DeserializeTrayItems(stream, new[] { newName }).First();
							surfaceItem.Report.Parameters.Add((Parameter)(object)parameter);
							// Parameter bindings use a "param:" prefix, so the control is rebound
							// only when it referred to this exact parameter by its original name.
							if (newControl.DataField == "param:" + dependency.Name)
								newControl.DataField = "param:" + newName;
						}
						if (parametersProperty != null)
							changeService?.OnComponentChanged(surfaceItem.Report, parametersProperty, null, null);
					}
					else if (dependency.Type == ReportsLibraryItemDependencyType.CalculatedField)
					{
						var calcFieldsProperty = TypeDescriptor.GetProperties(surfaceItem.Report)["CalculatedFields"];
						if (calcFieldsProperty != null)
							changeService?.OnComponentChanging(surfaceItem.Report, calcFieldsProperty);
						using (Stream stream = NameUtilities.ToStream(dependency.Data))
						{
							var newName = NameUtilities.GetNewName(dependency.Name,
								name => IsCalculatedFieldNameUnique(surfaceItem.Report, name));
							var parameter = serializationManager.DeserializeTrayItems(stream, new[] { newName }).First();
							surfaceItem.Report.CalculatedFields.Add((Field)parameter);
							// Calculated and bound fields are matched by bare name, with no
							// prefix.
							if (newControl.DataField == dependency.Name)
								newControl.DataField = newName;
						}
						if (calcFieldsProperty != null)
							changeService?.OnComponentChanged(surfaceItem.Report, calcFieldsProperty, null, null);
					}
					else if (dependency.Type == ReportsLibraryItemDependencyType.BoundedField)
					{
						var fieldsProperty = TypeDescriptor.GetProperties(surfaceItem.Report)["Fields"];
						if (fieldsProperty != null)
							changeService?.OnComponentChanging(surfaceItem.Report, fieldsProperty);
						using (Stream stream = NameUtilities.ToStream(dependency.Data))
						{
							var newName = NameUtilities.GetNewName(dependency.Name,
								name => IsFieldNameUnique(surfaceItem.Report, name));
							var parameter = serializationManager.DeserializeTrayItems(stream, new[] { newName }).First();
							surfaceItem.Report.Fields.Add((Field)parameter);
							if (newControl.DataField == dependency.Name)
								newControl.DataField = newName;
						}
						if (fieldsProperty != null)
							changeService?.OnComponentChanged(surfaceItem.Report, fieldsProperty, null, null);
					}
					else if (dependency.Type == ReportsLibraryItemDependencyType.DataSource)
					{
						using (Stream stream = NameUtilities.ToStream(dependency.Data))
						{
							// A data source dependency replaces the report's data source outright,
							// with no change notification and no renaming.
							surfaceItem.Report.DataSource = ActiveReports.Data.ProviderSerializer.FromStream(stream);
						}
					}
				}
				lsService?.OnLayoutChanged(LayoutChangeType.ControlAdd);
			}
			if (controlsProperty != null)
				changeService?.OnComponentChanged(section, controlsProperty, null, null);
			return newControl;
		}

		private static bool IsNameUnique(ActiveReports.SectionReport report, string name)
		{
			// Checks control names across all sections; OfType skips entries that are not Section
			// or ARControl.
			return !report.Sections.OfType<Section>().Any(section => section.Controls.OfType<ARControl>().Any(control => control.Name == name));
		}

		/// <summary>
		/// Parameters are compared by Key, while fields and calculated fields are compared by Name.
		/// </summary>
		private static bool IsParameterNameUnique(ActiveReports.SectionReport report, string name)
		{
			return report.Parameters.OfType<Parameter>().All(parameter => parameter.Key != name);
		}

		private static bool IsFieldNameUnique(ActiveReports.SectionReport report, string name)
		{
			return report.Fields.OfType<Field>().All(field => field.Name != name);
		}

		private static bool IsCalculatedFieldNameUnique(ActiveReports.SectionReport report, string name)
		{
			return report.CalculatedFields.OfType<Field>().All(field => field.Name != name);
		}
	}
}
