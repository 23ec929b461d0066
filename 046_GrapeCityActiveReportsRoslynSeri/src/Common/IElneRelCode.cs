/*
 * Public contract linking a designer to its source code. It reads and writes content by CodeType
 * and optional locale, waits for data, flushes by language, renames the class, and raises events
 * when the source changes or main code is saved.
 */
using System;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public interface IElneRelCode
	{
		bool ShowEventHandlerInTheCode(int rowNumber, int columnNumber);
		event Action OnSourceCodeChanged;
		event Action OnMainSaved;
		string GetContent(CodeType type, string locale = null);
		void SetContent(CodeType type, string content, string locale = null);

		System.Threading.Tasks.Task WaitDataAsync(System.IServiceProvider serviceProvider);
		CodeLanguage CodeLanguage { get; }
		IntPtr GetDocData();
		void Flush(string language);
		void RenameClass(string oldClassName, string newClassName);
		bool CanRenameClass(string newClassName);
		void OnRenameBlocked(string newClassName);
		ExternalBaseClassInfo GetExternalBaseClassInfo();
	}
}
