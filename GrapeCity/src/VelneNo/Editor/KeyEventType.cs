using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Type of event involved in the KeyBindingManager class.
	///             </para>
	///         </summary>
	internal enum KeyEventType
	{
		/// <summary>
		///                 Without any parameter.
		///             </summary>
		None,
		/// <summary>
		///                 Pass event with integer parameter.
		///             </summary>
		IntParam,
		/// <summary>
		///                 Pass event with char parameter.
		///             </summary>
		CharParam,
		/// <summary>
		///                 Pass event with selection parameter.
		///             </summary>
		SelectionParam
	}
}
