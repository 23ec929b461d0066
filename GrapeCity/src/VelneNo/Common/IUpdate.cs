namespace VelneNo.Common
{
	/// <summary>
	///             Provides notify services.
	/// </summary>
	internal interface IUpdate
	{
		/// <summary>
		///                 Suspends updating currently active object.
		///             </summary>
		/// <returns>
		///                 Returns value indicating whether the updating was suspended successfully.
		///             </returns>
		int BeginUpdate();

		/// <summary>
		///                 Resumes updating currently active object.
		///             </summary>
		/// <returns>
		///                 Returns value indicating whether the updating was resume successfully.
		///             </returns>
		int EndUpdate();

		/// <summary>
		///                 Suspends updating currently active object independent to the <see cref="M:VelneNo.Common.IUpdate.BeginUpdate" /> and <see cref="M:VelneNo.Common.IUpdate.EndUpdate" /> methods.
		///             </summary>
		/// <returns>
		///                 Returns value indicating whether the updating was successfully suspended.
		///             </returns>
		int DisableUpdate();

		/// <summary>
		///                 Resumes updating currently active object.
		///             </summary>
		/// <returns>
		///                 Returns value indicating whether the updating was successfully resumed.
		///             </returns>
		int EnableUpdate();

		/// <summary>
		///                 Updates the object if <see cref="P:VelneNo.Common.IUpdate.UpdateCount" /> property is set to zero.
		///             </summary>
		/// <remarks>Can be useful if the object that implements the interface is a control.</remarks>
		void Update();

		/// <summary>
		///                 Gets the counter indicating how many times the <see cref="M:VelneNo.Common.IUpdate.BeginUpdate" /> method was called with the currently active object.
		///             </summary>
		/// <value>Value indicating how many nested updates was suspended.</value>
		int UpdateCount { get; }
	}
}
