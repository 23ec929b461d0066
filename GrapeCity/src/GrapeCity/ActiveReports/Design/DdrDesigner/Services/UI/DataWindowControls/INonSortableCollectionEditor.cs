/*
 * Collection editor that lists its entries, deletes an entry when CanDelete allows it, and raises
 * ItemChanged.
 */
#nullable disable
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

internal interface INonSortableCollectionEditor
{
	bool CanDelete { get; }

	void Delete();

	ICollection GetEntries();

	event EventHandler ItemChanged;
}
