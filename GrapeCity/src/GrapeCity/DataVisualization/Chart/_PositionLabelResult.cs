namespace GrapeCity.DataVisualization.Chart
{
	/// <summary> A helper class used by native data label layout algorithm. </summary>
	public class _PositionLabelResult
	{
		/// <summary>
		/// Plain field behind the property, so a new instance starts with success false, resultCode
		/// at its default value and canRetry false until set.
		/// </summary>
		private bool _success;

		/// <summary> True if the position is valid, otherwise false. </summary>
        public bool success
		{
			get
			{
                return this._success;
			}
			set
			{
				this._success = value;
			}
        }

		private PositionLabelResultCode _resultCode;

		/// <summary> The position information. </summary>
        public PositionLabelResultCode resultCode
		{
			get
			{
                return this._resultCode;
			}
			set
			{
				this._resultCode = value;
			}
        }

		/// <summary>
		/// Reported alongside success so a caller can tell a position that failed for good from one
		/// worth trying again.
		/// </summary>
		private bool _canRetry;

		/// <summary> True if the validation operation can retry. </summary>
        public bool canRetry
		{
			get
			{
                return this._canRetry;
			}
			set
			{
				this._canRetry = value;
			}
        }
	}
}
