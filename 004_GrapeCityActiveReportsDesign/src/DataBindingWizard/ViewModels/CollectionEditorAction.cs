/*
 * Flags for allowed collection edits; All equals 7, combining Add, Remove and Move.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	[Flags]
	internal enum CollectionEditorAction
	{
		None = 0,
		Add = 1,
		Remove = 2,
		Move = 4,
		All = Add | Remove | Move
	}
}
