using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Drawing.Tables;
using GrapeCity.ActiveReports.Document.Drawing.Texts;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing.Tables;

namespace GrapeCity.ActiveReports.Core.Document
{
  /// <summary>
  /// Represents a ARDM document.
  /// </summary>
  public interface IDocument<out T> : IDisposable where T : Page, new()
  {
    /// <summary> 
    /// Gets or sets ardm name
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Gets or sets the printer settings as byte array.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    [DataMember]
    byte[] PrinterSettings { get; set; }

    /// <summary>
    /// Gets or sets cache folder location to save data using cache to disk mode.
    /// </summary>
    /// <seealso cref="CacheToDiskEnabled"/>
    [Browsable(false)]
    [XmlIgnore]
    string CacheToDiskLocation { get; set; }

    /// <summary>
    /// Gets value indicating whether page cache to disk mode enabled or not.
    /// </summary>
    /// <value>true if <see cref="CacheToDiskLocation"/>
    /// not null and has a string length greater than zero;
    /// otherwise <b>false</b>.</value>
    /// <seealso cref="IDocument{T}.CacheToDiskLocation"/>
    [Browsable(false)]
    [XmlIgnore]
    bool CacheToDiskEnabled { get; }

    /// <summary>
    /// Gets or sets document password.
    /// </summary>
    /// <value>Default value is <b>null</b>.</value>
    [XmlIgnore]
    [Browsable(false)]
    string Password { get; set; }

    /// <summary>
    /// Gets or sets document processing state.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    bool InProgress { get; set; }

    /// <summary>
    /// Gets document user preferences.
    /// </summary>
    [XmlIgnore]
    UserPreferences UserPreferences { get; }

    /// <summary>
    /// Gets document collection of pages.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    IPagesCollection<T> Pages { get; }

    /// <summary>
    /// Represents state changed events for the document
    /// </summary>
    event StateChangedHandler StateChanged;

    /// <summary>
    /// Save document into stream by rdf format
    /// </summary>
    /// <param name="stream">Stream to save</param>
    /// <param name="fmt">Rdf format type</param>
    void Save(Stream stream, RdfFormat fmt);

    /// <summary>
    /// Save document into stream by rdf format
    /// </summary>
    /// <param name="stream">Stream to save</param>
    /// <param name="fmt">Rdf format type</param>
    void Save(Stream stream, RdfFormat fmt, SaveOptions options);

    /// <summary>Creates a new instance of <see cref="PageBase"/> class derived from <see cref="Page"/> class.</summary>
    /// <returns>Returns a new instance of created page.</returns>
    /// <remarks>
    /// Created page will not be automatically added
    /// to <see cref="Pages"/> property, and need to be added to
    /// the collection explicitly by the program.
    /// <see cref="IDocument{T}.Pages"/>
    /// <example>
    /// This example shows how to create a <see cref="GrapeCity.ActiveReports.Document.Section.Page"/>, add <see cref="GrapeCity.ActiveReports.Document.Section.ITextBox"/> and <see cref="GrapeCity.ActiveReports.Document.Section.IImage"/> objects to a page and save the page into a file as a report document file.
    /// <code>
    /// // Create a document with a single page.
    /// IDocument&lt;Page&gt; doc;
    /// Page page = doc.CreatePage();
    /// doc.Pages.Add(page);
    /// page.PageSettings.PaperSize = PaperKind.A4;
    /// page.PageSettings.Orientation = PageOrientation.Portrait;
    /// // Add text and image objects to the document
    /// TextBox tb = new TextBox();
    /// tb.Location = new Point(1440, 1440);
    /// tb.Width = 2000;
    /// tb.Height = 500;
    /// tb.Value = "This is a test";
    /// page.Items.Add(tb);
    /// ImageData imgData = ((ImageConverterService)ServiceProvider.Current.GetService(typeof(IImageConverterService))).Convert(System.IO.File.Open("logo.gif", System.IO.FileMode.Open), null);
    /// Image logo = new Image();
    /// logo.Image = imgData;
    /// logo.Location = new Point(5500, 1440);
    /// logo.Size = new Size(2540, 1270);
    /// page.Items.Add(logo);
    /// // Save the document into a file
    /// using (FileStream fs = File.Create("test.rdf"))
    /// {
    /// 		doc.Save(fs, RdfFormat.Rdf);
    /// }
    /// </code>
    /// </example>
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    T CreatePage();  

    /// <summary>
    /// Gets the document binary format version.
    /// </summary>
    short DocumentVersion { get; }
  }
}
