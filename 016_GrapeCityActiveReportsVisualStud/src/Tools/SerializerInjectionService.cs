using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using GrapeCity.ActiveReports.Serializer;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

/// <summary>
/// Service for injecting serializer attributes into report control types
/// </summary>
internal sealed class SerializerInjectionService
{
	private static readonly Type ChartType = typeof(ChartControl);
	private static readonly Type BaseControlType = typeof(ARControl);

	#region Helpers

	public static void InjectForHost(IDesignerHost host)
	{
		try
		{
			// Try to find the ChartControl type from the host's type resolution service first.
			// This covers scenarios where the user report second-level inheritance chain has a new assembly.
			Type? chartType = null;
			// Resolving through the host's type resolution service finds the ChartControl type the
			// designer actually loaded, which may come from a different assembly than the one this
			// code was built against.
			if (host.GetService(typeof(ITypeResolutionService)) is ITypeResolutionService trs)
			{
				chartType = trs.GetType(ChartType.FullName!);
			}

			// Fallback: try via the assembly of the root component's base type
			if (chartType == null && host.RootComponent is { } root)
			{
				// Looks up the type by full name in the assembly that defines the root component's
				// base type.
				chartType = root.GetType().BaseType?.Assembly.GetType(ChartType.FullName!);
			}

			if (chartType != null)
			{
				InjectAttributes(chartType);
			}
		}
		catch (Exception)
		{
			// Intentionally ignore errors - the designer will use default serializer
		}
	}

	/// <summary>
	/// Injects custom CODE DOM serializer attributes into the ChartControl class.
	/// This trick is needed because we cannot put these attributes in the Chart assembly as they create a dependency on the Win/Web project
	/// </summary>
	private static void InjectAttributes(Type chartType)
	{
		try
		{
			// Inject into ChartControl class
			var chartSerializerAttribute = new DesignerSerializerAttribute(typeof(ChartControlCodeDomSerializer), typeof(CodeDomSerializer));
			// Refresh drops cached descriptors so the newly added serializer attribute is seen on
			// the next lookup.
			TypeDescriptor.AddAttributes(chartType, chartSerializerAttribute);
			TypeDescriptor.Refresh(chartType);

			// Inject into ARControl base class if it exists
			var arControlAttribute = new DesignerSerializerAttribute(typeof(ControlCodeDomSerializer), typeof(CodeDomSerializer));
			var baseType = chartType.BaseType;
			while (baseType != null)
			{
				// Compares by full name instead of type identity, since the loaded base type may
				// come from another assembly copy than the compile-time ARControl.
				if (baseType.FullName == BaseControlType.FullName)
				{
					TypeDescriptor.AddAttributes(baseType, arControlAttribute);
					TypeDescriptor.Refresh(baseType);
					// Stops at the first match so only the nearest ARControl gets the control
					// serializer.
					break;
				}
				baseType = baseType.BaseType;
			}
		}
		catch (Exception)
		{
			// Intentionally ignore errors - the designer will use default serializer
		}
	}
	#endregion
}
