namespace GrapeCity.DataVisualization.Chart
{
	/// <summary> A helper class used by native data label layout algorithm. </summary>
	public class _ValidateInformation
	{
		/// <summary>
		/// Holds only references; nothing here copies or validates what is assigned, so any of
		/// these may stay null.
		/// </summary>
		private _LabelPositionInformation _posInfo;

		/// <summary> The position information. </summary>
        public _LabelPositionInformation posInfo
		{
			get
			{
                return this._posInfo;
			}
			set
			{
				this._posInfo = value;
			}
        }

		private IPoint _pieCenter;

		/// <summary> The pie center. </summary>
        public IPoint pieCenter
		{
			get
			{
                return this._pieCenter;
			}
			set
			{
				this._pieCenter = value;
			}
        }

		private IRectangle _viewRect;

		/// <summary> The view rectangle. </summary>
        public IRectangle viewRect
		{
			get
			{
                return this._viewRect;
			}
			set
			{
				this._viewRect = value;
			}
        }

		/// <summary>
		/// Sets the direction in which positions are generated around pieCenter, so flipping it
		/// changes label placement.
		/// </summary>
		private bool _clockwise;

		/// <summary> True for clockwise, false for counter clockwise. </summary>
        public bool clockwise
		{
			get
			{
                return this._clockwise;
			}
			set
			{
				this._clockwise = value;
			}
        }

		private _LabelLayoutInfo _layoutOption;

		/// <summary> The option used for generating positions. </summary>
        public _LabelLayoutInfo layoutOption
		{
			get
			{
                return this._layoutOption;
			}
			set
			{
				this._layoutOption = value;
			}
        }
	}
}
