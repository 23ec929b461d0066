using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using InteractivityControlPresentationModel = GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity.InteractivityModelBase;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class NullInteractivityModel : InteractivityControlPresentationModel
	{
		/// <summary>
		/// A single shared instance serves every document that lacks interactivity.
		/// </summary>
		public static readonly InteractivityControlPresentationModel Instance = new NullInteractivityModel();
		private static readonly IReadOnlyList<Viewer.Common.Model.Interactivity.InteractivityScopeModel> EmptyChildren = [];
		private NullInteractivityModel() { }
		public override IReadOnlyList<Viewer.Common.Model.Interactivity.InteractivityScopeModel> Children => EmptyChildren;

		public override void ApplyFiltersToDocument() { }

		public override bool CanUndo => false;

		public override bool CanRedo => false;

		public override void Undo() { }

		public override void Redo() { }

		public override void ResetAll() { }

		/// <summary>
		/// PropertyChanged subscriptions are ignored, since this model has no state that can
		/// change.
		/// </summary>
		protected override void AddPropertyChanged(PropertyChangedEventHandler? value) { }

		protected override void RemovePropertyChanged(PropertyChangedEventHandler? value) { }
	}
}
