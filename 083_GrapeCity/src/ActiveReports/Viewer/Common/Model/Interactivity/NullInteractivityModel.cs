/*
 * A do-nothing interactivity model with no scopes and no undo or redo; every action on it is
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class NullInteractivityModel : InteractivityModelBase
	{
		/// <summary>
		/// A single shared instance; the constructor is private.
		/// </summary>
		public static readonly InteractivityModelBase Instance = new NullInteractivityModel();
		private static readonly IReadOnlyList<InteractivityScopeModel> EmptyChildren = Array.Empty<InteractivityScopeModel>();

		private NullInteractivityModel()
		{
		}

		/// <summary>
		/// The same empty array is returned on every read.
		/// </summary>
		public override IReadOnlyList<InteractivityScopeModel> Children => EmptyChildren;

		public override void ApplyFiltersToDocument()
		{
		}

		public override bool CanUndo => false;

		public override bool CanRedo => false;

		public override void Undo()
		{
		}

		public override void Redo()
		{
		}

		public override void ResetAll()
		{
		}

		/// <summary>
		/// Handlers are discarded, so subscribers never receive PropertyChanged from this model.
		/// </summary>
		protected override void AddPropertyChanged(PropertyChangedEventHandler value)
		{
		}

		protected override void RemovePropertyChanged(PropertyChangedEventHandler value)
		{
		}
	}
}
