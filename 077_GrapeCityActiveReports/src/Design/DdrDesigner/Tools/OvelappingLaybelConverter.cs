/*
 * Maps the OverlappingLabels enum to and from display strings taken from resources, for a property
 * grid dropdown that offers Reposition only when the edited plot is a pie. GetStandardValues picks
 * the list from context.Instance. ConvertFrom and ConvertTo translate between the same resource
 * strings and the enum members, so the dropdown entries and both conversions must stay in step.
 * Anything that matches no display string is passed to the base EnumConverter.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{	
	internal sealed class OvelappingLaybelConverter : EnumConverter
	{
		/// <summary>
		/// Display strings for all four modes, offered only for pie plots.
		/// </summary>
		private string[] AllModes =
		{				
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Auto,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Hide, 
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Show,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Reposition,
			};
		/// <summary>
		/// The same strings without Reposition, offered for every plot type other than pie.
		/// </summary>
		private string[] WithoutRepositions =
		{
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Auto,
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Hide, 
				GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Show,
			};
		
		public OvelappingLaybelConverter(Type type)
			: base(type)
		{
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{			
			// context.Instance must be a PlotDesigner, or a PlotConfigDesigner with a Plot. Any
			// other instance gets the list without Reposition.
			if (((context?.Instance as PlotDesigner)?.Type ?? 
				(context?.Instance as PlotConfigDesigner)?.Plot.Type) == PlotType.Pie)
			{				
				// For example, a PlotDesigner whose Type is Pie lands here. A null context makes
				// both lookups null, which never equals Pie, so it goes to the else branch.
				return new StandardValuesCollection(AllModes);
			}
			else
			{
				return new StandardValuesCollection(WithoutRepositions);
			}
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Strings are accepted so that a display name picked from the dropdown can be turned
			// back into an enum member.
			if (sourceType == typeof(string))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			return base.CanConvertFrom(context, destinationType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var s = value as string;
			// The comparison is exact and case-sensitive against the resource strings, so text in
			// any other casing or wording falls through to the base converter.
			if (s != null)
			{
				if (s == GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Auto)
					return OverlappingLabels.Auto;

				if (s == GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Hide)
					return OverlappingLabels.Hide;

				if (s == GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Show)
					return OverlappingLabels.Show;

				if (s == GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Reposition)
					return OverlappingLabels.Reposition;
			}

			// An enum value that is passed in is returned unchanged.
			if (value is OverlappingLabels)
			{
				var origin = (OverlappingLabels)value;
				return origin;
			}
			// Unmatched text goes to EnumConverter, which parses it as a member name and throws if
			// no member matches.
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is OverlappingLabels)
				{
					// Members outside these four cases fall out of the switch and, since they are
					// not strings, reach the base ConvertTo.
					switch ((OverlappingLabels)value)
					{
						case OverlappingLabels.Auto:
							return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Auto;
						case OverlappingLabels.Hide:
							return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Hide;
						case OverlappingLabels.Show:
							return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Show;
						case OverlappingLabels.Reposition:
							return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PlotConfigDesigner_OverlappingLabels_Reposition;
					}
				}

				// A string is already a display value, so it is returned as it is.
				var s = value as string;
				if (s != null)
					return s;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
