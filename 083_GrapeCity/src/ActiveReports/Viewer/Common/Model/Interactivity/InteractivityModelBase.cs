using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Document;
using InteractivityControlPresentationModel = GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity.InteractivityModelBase;

namespace GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity
{
	/// <summary>
	/// Viewer-facing filter panel model. Create returns a no-op instance when the document has no
	/// interactivity.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class InteractivityModelBase : ActiveModel
	{
		/// <summary>
		/// Gets the root <see cref="InteractivityScopeModel"/> instances.
		/// </summary>
		public abstract IReadOnlyList<InteractivityScopeModel> Children { get; }

		/// <summary>
		/// Applies the current interactivity filters to the document.
		/// </summary>
		public abstract void ApplyFiltersToDocument();

		/// <summary>
		/// Gets a value indicating whether the undo operation is currently enabled.
		/// </summary>
		public abstract bool CanUndo { get; }

		/// <summary>
		/// Gets a value indicating whether the redo operation is currently enabled.
		/// </summary>
		public abstract bool CanRedo { get; }

		/// <summary>
		/// Performs undo operation.
		/// </summary>
		public abstract void Undo();

		/// <summary>
		/// Performs redo operation.
		/// </summary>
		public abstract void Redo();

		/// <summary>
		/// Resets all filters to default state.
		/// </summary>
		public abstract void ResetAll();

		/// <summary>
		/// Does nothing by default. The full model overrides it to rebind to a new document while
		/// keeping its history.
		/// </summary>
		internal virtual void Refresh(GrapeCity.ActiveReports.Document.Interactivity interactivity)
		{
		}

		/// <summary>
		/// A null document yields the shared no-op singleton. Otherwise the run command is stored
		/// and executed after every state change.
		/// </summary>
		internal static InteractivityModelBase Create(GrapeCity.ActiveReports.Document.Interactivity? documentInteractivity, IDelegateCommand run)
		{
			return documentInteractivity is null
				? Viewer.Common.Internal.NullInteractivityModel.Instance
				: new Viewer.Common.Internal.InteractivityModel(documentInteractivity, run);
		}
	}
}
