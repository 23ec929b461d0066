/*
 * Event data pairing a word with an optional replacement and a flag.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;

	internal class SpellCorrectionEventArgs : EventArgs
	{
		public string Word;
		public string CorrectWord;
		public bool HasCorrection;
	}
}
