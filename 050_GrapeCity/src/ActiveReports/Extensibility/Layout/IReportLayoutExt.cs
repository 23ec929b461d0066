/*
 * Report layout that also gives a font and a color for the evaluation message.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IReportLayoutExt : IReportLayout, IDisposable
	{
		FontInfo EvaluationMessageFont { get; }

		Color EvaluationMessageColor { get; }
	}
}
