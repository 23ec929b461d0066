/*
 * Restricts DataElementOutput in a property grid to an exclusive list of NoOutput and Output. The
 * list is given only when the context and its container are both present; otherwise null is
 * returned and no list is offered.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class DataInstanceElementOutputTypeConverter : EnumConverter
	{
		public DataInstanceElementOutputTypeConverter() : this(typeof(DataElementOutput))
		{
		}

		public DataInstanceElementOutputTypeConverter(Type type) : base(type)
		{
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Both checks are needed: a context without a container gets null, the same as having
			// no context.
			if (context != null && context.Container != null)
			{
				return new StandardValuesCollection(new[] {DataElementOutput.NoOutput, DataElementOutput.Output});
			}
			return null;
		}
	}
}
