/*
 * Enumerations for the editor's text source: why text changed, which undo step was recorded, and
 * bit-mask options for undo and search. In the bit masks, CaseSensitive|WholeWordsOnly gives
 * 0x003.
 */
using System;

namespace VelneNo.Editor.TextSource
{
	[Flags] internal enum UndoFlags : byte {None = 0, FirstTime = 0x01, Saved = 0x02};

	internal enum UpdateReason
	{
		Navigate, Insert, Delete, Break, UnBreak,
		DeleteBlock, InsertBlock, Other
	};

	/// <summary>
	/// The names shared with UpdateReason are in a different order, so their numbers do not match:
	/// Insert is 1 in UpdateReason but 0 here.
	/// </summary>
	internal enum UndoOperation
	{
		Insert		, Delete    , Break       , UnBreak,
		InsertBlock	, DeleteBlock	, Navigate	, NavigateEx	,
		UndoBlock	, Unknown	
	};

	[Flags] internal enum UndoOptions
	{
		None = 0, AllowUndo = 0x01, GroupUndo = 0x02, UndoNavigations = 0x04,
		UndoAfterSave = 0x08, UngroupBreaks = 0x10
	}

	[Flags] internal enum SearchOptions
	{
		None = 0, CaseSensitive = 0x001, WholeWordsOnly = 0x002, RegularExpressions = 0x004,
		BackwardSearch = 0x008, SelectionOnly = 0x010, EntireScope = 0x020, SearchHiddenText = 0x040,
		FindTextAtCursor = 0x080, PromptOnReplace = 0x100, FindSelectedText = 0x200, CycledSearch = 0x400,
		SilentSearch = 0x800
	}
}
