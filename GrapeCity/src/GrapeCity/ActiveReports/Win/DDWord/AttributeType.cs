/*
 * Lists the seventeen DTD attribute value types, from DEFAULT through ENUMERATION.
 */
namespace GrapeCity.ActiveReports.Win.DDWord
{
	internal enum AttributeType
	{
		DEFAULT,
		CDATA,
		ENTITY,
		ENTITIES,
		ID,
		IDREF,
		IDREFS,
		NAME,
		NAMES,
		NMTOKEN,
		NMTOKENS,
		NUMBER,
		NUMBERS,
		NUTOKEN,
		NUTOKENS,
		NOTATION,
		ENUMERATION
	}
}
