/*
 * Document file format variant: AR20 or ARNet.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum RdfFormat
{
	AR20,
	ARNet
}
