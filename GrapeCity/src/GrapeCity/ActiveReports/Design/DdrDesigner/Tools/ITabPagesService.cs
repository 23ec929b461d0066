/*
 * Tab strip service. It reports the selected index, adds tabs, removes and selects tabs by index,
 * refreshes through Update, and raises click and selection change events.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

internal interface ITabPagesService
{
	int SelectedTabIndex { get; }

	event EventHandler TabClicked;

	event EventHandler SelectedTabIndexChanged;

	void AddNewTab();

	void RemoveTab(int index);

	void SelectTab(int index);

	void Update();
}
