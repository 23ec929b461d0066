using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// The class to combine the <see cref="IContentRange"/> and its owners.
  /// </summary>
  internal sealed class ContentRangeWrapper : IStaticContentRange, IContentRange
  {
    /// <summary>
    /// Every range and size property reads through to this object on each call, so the wrapper
    /// always reports the wrapped range's current values.
    /// </summary>
    private IStaticContentRange _supportedData;

    /// <summary>
    /// Constructor to set the owner and the <see cref="IContentRange"/>
    /// </summary>
    /// <param name="owner">Owner of the content range.</param>
    /// <param name="supportedData">The <see cref="IContentRange"/></param>
    public ContentRangeWrapper(IReportItem owner, IStaticContentRange supportedData)
    {
      // Owner is set only here, so the wrapper keeps the same report item for its whole lifetime.
      Owner = owner;
      // No null check is made here; a null range only fails later, when a range or size property
      // is first read.
      _supportedData = supportedData;
    }

    /// <summary>
    /// Gets the owner of the element.
    /// </summary>
    public IReportItem Owner { get; private set; }

    /// <inheritdoc/>
    public float StartVertRange { get { return _supportedData.StartVertRange; } }

    /// <inheritdoc/>
    public float EndVertRange { get { return _supportedData.EndVertRange; } }

    /// <inheritdoc/>
    public float StartHorzRange { get { return _supportedData.StartHorzRange; } }

    /// <inheritdoc/>
    public float EndHorzRange { get { return _supportedData.EndHorzRange; } }

    /// <inheritdoc/>
    public bool CompleteItemHorizontally { get { return _supportedData.CompleteItemHorizontally; } }

    /// <inheritdoc/>
    public bool CompleteItemVertically { get { return _supportedData.CompleteItemVertically; } }

    /// <inheritdoc/>
    public int ItemWidth { get { return _supportedData.ItemWidth; } }

    /// <inheritdoc/>
    public int ItemHeight { get { return _supportedData.ItemHeight; } }
  }
}
