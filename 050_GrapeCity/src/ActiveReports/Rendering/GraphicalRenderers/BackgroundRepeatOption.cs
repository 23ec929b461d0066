namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
	public enum BackgroundRepeatOption
	{
		Repeat = 0,
		NoRepeat = 1,
		RepeatX = 2,
		RepeatY = 3
	}
}
