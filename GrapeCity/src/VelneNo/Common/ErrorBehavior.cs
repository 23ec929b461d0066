namespace VelneNo.Common;

/// <summary>
///             Represents available behavior of methods inside the <see cref="T:VelneNo.Editor.TextDocument" /> class when errors are occurred.
/// </summary>
internal enum ErrorBehavior
{
    /// <summary>
    ///                 Message will be shown.
    ///             </summary>
	Message,
    /// <summary>
    ///                 Error-depended exception will be thrown.
    ///             </summary>
	Exception,
    /// <summary>
    ///                 Nothing will happen.
    ///             </summary>
	None
}
