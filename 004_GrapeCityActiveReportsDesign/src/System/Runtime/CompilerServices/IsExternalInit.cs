namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The marker type that init accessors and records need; .NET Framework 4.8 does not have it.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
