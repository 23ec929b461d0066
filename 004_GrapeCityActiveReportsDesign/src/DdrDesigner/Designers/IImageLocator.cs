/*
 * Resolves a design image from an image source, a MIME type and an untyped value.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IImageLocator
	{
		DesignImage GetImage(ImageSource imageSource, string mimeType, object value);
	}
}
