/*
 * Copies a report component by serializing it with the designer serialization service found for
 * its runtime type, then deserializing the result. The copy is given the original's parent. If no
 * such service exists, an InvalidOperationException is thrown. The Tablix overload casts through
 * the same path.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Methods to clone report items.
	/// </summary>
	internal static class ReportComponentCloner
	{
		public static IReportComponent Clone(this IReportComponent tablix, Report report)
		{
			if ((new DesignerSerializationProvider(() => report).GetSerializer(tablix.GetType()) as IComponentSerializationService) is not IComponentSerializationService service)
				throw new System.InvalidOperationException();

			var stream = new System.IO.MemoryStream();
			service.Serialize(tablix, stream);

			// Deserialization reads from a new stream over the written bytes, starting at position
			// zero.
			stream = new System.IO.MemoryStream(stream.ToArray());

			IReportComponent component = (IReportComponent)service.Deserialize(stream);
			component.Parent = tablix.Parent;
			return component;
		}

		public static Tablix Clone(this Tablix tablix, Report report)
		{
			return (Tablix)((IReportComponent)tablix).Clone(report);
		}
	}
}
