/*
 * Kinds of JSON schema tree items: field, array or root.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
	internal enum JsonSchemaItemType
	{
		Field,
		Array,
		Root,
	}
}
