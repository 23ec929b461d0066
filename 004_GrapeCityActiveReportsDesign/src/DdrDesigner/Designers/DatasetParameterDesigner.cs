/*
 * Wraps one dataset Parameter for a property grid, exposing its name and value with localized
 * display names and descriptions; renaming goes through a checked Name property that rejects any
 * value failing DesignerUtilities.IsValidCLRIdentifier with an ArgumentException.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DatasetParameterDesigner : ItemDesignerBase, IItemDesigner<Parameter>
	{
		public Parameter Component { get; private set; }

		public DatasetParameterDesigner(Parameter parameter)
		{
			Component = parameter;
			// Name is registered on this designer, not on Component, so edits run through the
			// validating setter below instead of writing Parameter.Name directly.
			AddProperty(this, x => x.Name, new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDatasetParameterName),
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDatasetParameterNameDescription));
			AddProperty(Component, x => x.Value, new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDatasetParameterValue),
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDatasetParameterValueDescription));
		}

		public string Name
		{
			get {return Component.Name;}
			set
			{
				if (!DesignerUtilities.IsValidCLRIdentifier(value))
				{
					throw new ArgumentException(Resources.SmartPanels.Common.InvalidReportParameterNameMessage);
				}

				Component.Name = value;
			}
		}
	}
}
