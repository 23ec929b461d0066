/*
 * Collects barcode pattern strings through several append methods that each return a bool, plus
 * guard bars and labels, and exposes the collected BufferItem entries.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;

	internal interface IBarEncodingBuffer
	{
		bool AppendPattern505(string pattern);
		bool AppendPattern93(string pattern);
		void GuardBar(bool start);
		bool AppendPatternS2(string pattern);
		bool AppendPatternS(string pattern);
		bool AppendPatternS4(string pattern);
		bool AppendPattern412(string pattern);
		IEnumerable<BarPatternEncoder.BufferItem> Items { get; }
		void AppendLabel(char label);
		void AppendChecksumLabel(char label);
	}
}
