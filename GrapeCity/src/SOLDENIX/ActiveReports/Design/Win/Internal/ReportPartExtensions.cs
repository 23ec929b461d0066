/*
 * Inserts a serialized library control into a section report and brings its dependencies along.
 * AddToReport deserializes the control under a unique name and brackets the insertion with
 * component-change notifications on the section's Controls property. It also asks
 * IARDesignerService whether the layout change may proceed. If allowed, it adds the control, grows
 * the report width and section height to fit, and copies the server URI. It then adds parameters,
 * calculated fields, bound fields and a data source, renaming each to avoid clashes. The private
 * uniqueness checks supply the renaming rules.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using ProviderSerializer = GrapeCity.ActiveReports.Data.ProviderSerializer;
using GrapeCity.ActiveReports.Design.ReportsLibrary;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using SerializationManager = GrapeCity.ActiveReports.Design.ArDesigner.SerializationManager;
    internal static class ReportPartExtensions
    {
        /// <summary>
        /// Preconditions: host and surfaceItem must be non-null, and surfaceItem must be a
        /// SectionSurface or the cast throws. The control is returned even when the layout change
        /// is vetoed, and in that case it has not been added to the section.
        /// </summary>
        internal static ARControl AddToReport(this SerializedDataEntry data, IDesignerHost host, SurfaceItemBase surfaceItem, PointF point)
        {
			if (host == null) throw new ArgumentNullException("host");
			if (surfaceItem == null) throw new ArgumentNullException("surfaceItem");
            var sectionSurface = (SectionSurface)surfaceItem;
            var serializationManager = new SerializationManager(host);
            ARControl control;
            using (var ms = ReportItemRenamer.ToStream(data.Data))
            {
                // Only the first deserialized control is used. The name callback checks every
                // section of the report, so GetNewName can pick a control name that is not already
                // in use.
                control = serializationManager.Deserialize(ms, name => ReportItemRenamer.GetNewName(name, dName => surfaceItem.Report.IsNameUnique(dName))).First();
                control.Top = point.Y;
                control.Left = point.X;
            }
            var section = sectionSurface.Section;

            var sectionProperty = TypeDescriptor.GetProperties(section)["Controls"];
            var changeSvc = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            // The Changing call here is paired with the Changed call at the end. That Changed call
            // also runs when the change is vetoed, so the notifications stay balanced.
            if(changeSvc != null && sectionProperty != null)
            changeSvc.OnComponentChanging(section, sectionProperty);

            var designerSvc = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
            var component = (IComponent)control;
            var resultCanBeApplied = true;
            if (designerSvc != null)
                designerSvc.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, component.Site.Name, control, null, null, section.Name, ref resultCanBeApplied);
            
            if (resultCanBeApplied)
            {
                //add to container
                section.Controls.Add(control);

                //Expand ReportItem width and sectionReportItem height if needed

                var size = control.Size;
                // For example, a control of size 2 x 0.5 whose bounds end at Right 3.5 and Bottom
                // 1 gives a required size of 3.5 x 1. The report widens if its PrintWidth is below
                // 3.5, and the section grows if its height is below 1.
                var bounds = sectionSurface.GetControlItem(control).EffectiveBoundsWithinSection;
                size.Width = Math.Max(size.Width, bounds.Right);
                size.Height = Math.Max(size.Height, bounds.Bottom);

				IActiveReportItem ari = sectionSurface.DesignSurfaceView;
				if (ari != null && ari.PrintWidth < size.Width)
					ari.UpdateWidth(size.Width);

				ISectionItem si = sectionSurface;
                if (si.Height < size.Height)
                    si.UpdateHeight(size.Height);

                // A remote item binds the whole report to its server, replacing any URI the report
                // already had.
                if (data.IsRemote)
                {
                    surfaceItem.Report.ReportServerUri = data.ServerUri;
                }

                // Each dependency kind follows one pattern. It raises Changing on the matching
                // report collection, deserializes the item under a unique name, adds it, points
                // the control's DataField at the new name if it used the old one, and raises
                // Changed.
                foreach (var dependency in data.Dependencies)
                {
                    if (dependency.Type == ReportsLibraryItemDependencyType.ReportParameter)
                    {
                        var paramsProperty = TypeDescriptor.GetProperties(surfaceItem.Report)["Parameters"];
                        if (changeSvc != null && paramsProperty != null)
                            changeSvc.OnComponentChanging(surfaceItem.Report, paramsProperty);

                        using (var ms = ReportItemRenamer.ToStream(dependency.Data))
                        {
							var name = ReportItemRenamer.GetNewName(dependency.Name, surfaceItem.Report.IsParameterNameUnique);
							var param = (Parameter)serializationManager.DeserializeTrayItems(ms, new[] { name }).First();
                            surfaceItem.Report.Parameters.Add(param);

                            // Parameters are bound with a "param:" prefix. If dependency "Year" is
                            // given new name N, a DataField of "param:Year" becomes "param:N".
                            if (control.DataField == "param:" + dependency.Name)
								control.DataField = "param:" + name;
                        }
                        if (changeSvc != null && paramsProperty != null)
                            changeSvc.OnComponentChanged(surfaceItem.Report, paramsProperty, null, null);
                    }
					else if (dependency.Type == ReportsLibraryItemDependencyType.CalculatedField)
					{
						var calculatedFieldsProperty = TypeDescriptor.GetProperties(surfaceItem.Report)["CalculatedFields"];
						if (changeSvc != null && calculatedFieldsProperty != null)
							changeSvc.OnComponentChanging(surfaceItem.Report, calculatedFieldsProperty);

						using (var ms = ReportItemRenamer.ToStream(dependency.Data))
						{
							var name = ReportItemRenamer.GetNewName(dependency.Name, surfaceItem.Report.IsCalculatedFieldNameUnique);
							var calculatedField = (Field)serializationManager.DeserializeTrayItems(ms, new[] { name }).First();
							surfaceItem.Report.CalculatedFields.Add(calculatedField);

							// Calculated fields are bound by bare name, so the DataField is
							// compared with the name and no prefix is added.
							if (control.DataField == dependency.Name)
								control.DataField = name;
						}
						if (changeSvc != null && calculatedFieldsProperty != null)
							changeSvc.OnComponentChanged(surfaceItem.Report, calculatedFieldsProperty, null, null);
					}
					else if (dependency.Type == ReportsLibraryItemDependencyType.BoundedField)
					{
						var fieldsProperty = TypeDescriptor.GetProperties(surfaceItem.Report)["Fields"];
						if (changeSvc != null && fieldsProperty != null)
							changeSvc.OnComponentChanging(surfaceItem.Report, fieldsProperty);

						using (var ms = ReportItemRenamer.ToStream(dependency.Data))
						{
							var name = ReportItemRenamer.GetNewName(dependency.Name, surfaceItem.Report.IsFieldNameUnique);
							var field = (Field)serializationManager.DeserializeTrayItems(ms, new[] { name }).First();
							surfaceItem.Report.Fields.Add(field);

							if (control.DataField == dependency.Name)
								control.DataField = name;
						}
						if (changeSvc != null && fieldsProperty != null)
							changeSvc.OnComponentChanged(surfaceItem.Report, fieldsProperty, null, null);
					}
					else if (dependency.Type == ReportsLibraryItemDependencyType.DataSource)
					{
						// The data source replaces the report's existing DataSource outright, and
						// no new name is generated for it.
						using (var ms = ReportItemRenamer.ToStream(dependency.Data))
							surfaceItem.Report.DataSource = ProviderSerializer.FromStream(ms);
					}
				}
				// OnLayoutChanged is raised only when the change was applied, matching the
				// OnLayoutChanging call that allowed it.
				if (designerSvc != null)
					designerSvc.OnLayoutChanged(LayoutChangeType.ControlAdd);
            }
            if (changeSvc != null && sectionProperty != null)
                changeSvc.OnComponentChanged(section, sectionProperty, null, null);
            return control;
        } 

        private static bool IsNameUnique(this SectionReport report, string name)
        {
            // Returns true only when no control in any section has this exact, case-sensitive
            // name.
            return !report.Sections.OfType<Section>().Any(
                x => x.Controls.OfType<ARControl>().Any(y => y.Name == name));
        }

        private static bool IsParameterNameUnique(this SectionReport report, string name)
        {
            // Parameters are identified by Key rather than by a Name property.
            return report.Parameters.OfType<Parameter>().All(x => x.Key != name);
        }

        
        /// <summary>
        /// Bound fields and calculated fields are each checked only against their own collection,
        /// so a field and a calculated field may share a name.
        /// </summary>
        private static bool IsFieldNameUnique(this SectionReport report, string name)
        {
            return report.Fields.OfType<Field>().All(x => x.Name != name);
        }

        private static bool IsCalculatedFieldNameUnique(this SectionReport report, string name)
        {
            return report.CalculatedFields.OfType<Field>().All(x => x.Name != name);
        }
    }
}
