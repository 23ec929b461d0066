/*
 * Declares event delegate types, each taking a sender and an args object; NotifyHandler,
 * ResetHandler and RefreshHandler all use plain EventArgs.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	using System;

	/// <summary>
	/// Names and argument types do not line up: Element handlers take CellEventArgs, Node handlers
	/// take RowEventArgs and Cell handlers take ColumnEventArgs, so choose a handler by its args
	/// type.
	/// </summary>
	internal delegate void ElementEventHandler(object sender, CellEventArgs e);

	internal delegate void ElementChangedHandler(object sender, CellEventArgs e);

	/// <summary>
	/// Delegates with equal signatures are still distinct types, so a NotifyHandler cannot be
	/// assigned to a ResetHandler without creating a new delegate.
	/// </summary>
	internal delegate void NotifyHandler(object sender, EventArgs e);

	internal delegate void ResetHandler(object sender, EventArgs e);

	internal delegate void RefreshHandler(object sender, EventArgs e);

	internal delegate void NodeEventHandler(object sender, RowEventArgs e);

	internal delegate void NodeChangedHandler(object sender, RowEventArgs e);

	internal delegate void CellEventHandler(object sender, ColumnEventArgs e);

	internal delegate void CellChangedHandler(object sender, ColumnEventArgs e);

	internal delegate void FrameEventHandler(object sender, StreamEventArgs e);
}
