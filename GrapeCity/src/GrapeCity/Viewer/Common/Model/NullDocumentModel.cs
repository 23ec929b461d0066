namespace GrapeCity.Viewer.Common.Model
{
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
	[global::GrapeCity.Viewer.Common.DocumentRendererAttribute(typeof(global::GrapeCity.Viewer.Common.NullRenderer.Factory))]
	public sealed class NullDocumentModel : global::GrapeCity.Viewer.Common.Model.DocumentModel
	{
		private static readonly global::GrapeCity.Viewer.Common.Model.DocumentModel __instance = new global::GrapeCity.Viewer.Common.Model.NullDocumentModel();

		/// <summary>
		/// The constructor is private, so Instance is the only object of this type and callers can
		/// test for it by reference.
		/// </summary>
		private NullDocumentModel()
		{
		}

		public static global::GrapeCity.Viewer.Common.Model.DocumentModel Instance
		{
			get
			{
				return __instance;
			}
		}

		public override global::GrapeCity.Viewer.Common.Size MaxPageSize
		{
			get
			{
				return global::GrapeCity.Viewer.Common.Size.Empty;
			}
			// The value is dropped, so setting MaxPageSize and reading it back still gives
			// Size.Empty.
			set
			{
			}
		}

		public override global::GrapeCity.Viewer.Common.Size PaperSize
		{
			get
			{
				return global::GrapeCity.Viewer.Common.Size.Empty;
			}
		}

		public override global::System.Nullable<int> PageCount
		{
			get
			{
				// Returns 0, not null, so the page count is known and is zero.
				return 0;
			}
			set
			{
			}
		}

		public override global::System.Nullable<int> TotalPageCount
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public override global::System.Collections.Generic.IEnumerable<global::GrapeCity.Viewer.Common.Model.SearchResult> Find(global::GrapeCity.Viewer.Common.Model.FindOptions options, global::GrapeCity.Viewer.Common.Model.SearchResult startFrom)
		{
			// Returns a new empty array on each call, whatever options or startFrom are.
			return new global::GrapeCity.Viewer.Common.Model.SearchResult[0];
		}

		public override string GetItemText(global::GrapeCity.Viewer.Common.Model.SearchResult result)
		{
			return string.Empty;
		}

		public override void SelectItems(int pageIndex, global::GrapeCity.Viewer.Common.Rect frame, bool append = true)
		{
		}

		/// <summary>
		/// Handlers are dropped because nothing here ever changes.
		/// </summary>
		protected override void AddPropertyChanged(global::System.ComponentModel.PropertyChangedEventHandler value)
		{
		}

		/// <summary>
		/// AddPropertyChanged stores nothing, so there is nothing to remove here.
		/// </summary>
		protected override void RemovePropertyChanged(global::System.ComponentModel.PropertyChangedEventHandler value)
		{
		}
	}
}
