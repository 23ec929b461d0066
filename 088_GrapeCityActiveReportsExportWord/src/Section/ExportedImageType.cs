namespace GrapeCity.ActiveReports.Export.Word.Section
{
	/// <summary>
	/// The picture format an image is written in (\emfblip, \jpegblip, \pngblip).
	/// </summary>
	internal enum ExportedImageType
	{
		Png,
		Jpeg,
		Emf
	}
}
