/*
 * Image format choices, PNG or EMF; the enum carries ObsoleteAttribute, so any reference to it is
 * flagged.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	[Obsolete("This is not used anywhere, and should be removed")]
	public enum ImageType
	{
		Png,
		Emf,
	}
}
