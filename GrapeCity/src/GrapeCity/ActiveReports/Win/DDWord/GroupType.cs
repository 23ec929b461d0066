/*
 * Lists content-model group connectors: None, And, Or and Sequence.
 */
namespace GrapeCity.ActiveReports.Win.DDWord
{
	internal enum GroupType
	{
		None,
		And,
		Or,
		Sequence
	}
}
