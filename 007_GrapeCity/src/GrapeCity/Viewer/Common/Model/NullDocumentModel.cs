namespace GrapeCity.Viewer.Common.Model
{
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
	[global::GrapeCity.Viewer.Common.Model.DocumentRendererAttribute(typeof(global::GrapeCity.Viewer.Common.Model.NullRenderer.Factory))]
	public sealed class NullDocumentModel : global::GrapeCity.Viewer.Common.Model.DocumentModel
	{
		private static readonly global::GrapeCity.Viewer.Common.Model.DocumentModel __instance = new global::GrapeCity.Viewer.Common.Model.NullDocumentModel();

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

		public override global::System.Drawing.Size MaxPageSize
		{
			get
			{
				return global::System.Drawing.Size.Empty;
			}
			set
			{
			}
		}

		public override global::System.Drawing.Size PaperSize
		{
			get
			{
				return global::System.Drawing.Size.Empty;
			}
		}

		public override global::System.Nullable<int> PageCount
		{
			get
			{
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

		/// <summary>
		/// Handlers are dropped because nothing here ever changes.
		/// </summary>
		protected override void AddPropertyChanged(global::System.ComponentModel.PropertyChangedEventHandler value)
		{
		}

		protected override void RemovePropertyChanged(global::System.ComponentModel.PropertyChangedEventHandler value)
		{
		}
	}
}
