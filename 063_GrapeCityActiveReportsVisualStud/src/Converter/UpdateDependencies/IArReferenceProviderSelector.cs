namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    /// <summary>
    /// Selects <see cref="IArReferenceProvider"/> instance for current context.
    /// </summary>
    public interface IArReferenceProviderSelector
    {
        /// <summary>
        /// Returns <see cref="IArReferenceProvider"/> for current context.
        /// </summary>
        /// <param name="context">The <see cref="IProjectContext"/> object.</param>
        /// <returns>The <see cref="IArReferenceProvider"/> object.</returns>
        IArReferenceProvider Select(GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.IProjectContext context);
    }
}
