/*
 * Loads an XML data source on a worker and builds a field tree from it. The constructor copies the
 * file URL and recordset pattern from the given data-source object into a new XMLDataSource. When
 * a resource locator is supplied, it routes URL loading through that locator. ThreadProc builds
 * the tree, records errors through SetException and finishes with the base ThreadProc.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports;
using NativeResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class XmlDataSourceLoader : WorkerBase
    {
        public XmlDataSourceLoader(object dataSource, GrapeCity.ActiveReports.ResourceLocator resourceLocator, Control owner)
            : base(owner)
        {
            // ds stays null. The lambdas passed to PropertyReader only name the FileURL and
            // RecordsetPattern properties to read.
            GrapeCity.ActiveReports.Data.XMLDataSource ds = null;
            _dataSource = new GrapeCity.ActiveReports.Data.XMLDataSource(
                PropertyReader.GetPropertyValue<GrapeCity.ActiveReports.Data.XMLDataSource, string>(dataSource, _ => ds.FileURL),
                PropertyReader.GetPropertyValue<GrapeCity.ActiveReports.Data.XMLDataSource, string>(dataSource, _ => ds.RecordsetPattern));
            if (resourceLocator != null)
            {
                // Each URL is wrapped as a file resource, and the located resource's Value is
                // returned.
                _dataSource.ResourceLocator = (url) => resourceLocator.GetResource(new ResourceInfo(url, ResourceType.File)).Value;
            }
        }

        public override void ThreadProc()
        {
            try
            {
                this.XmlTreeBuilder = new XmlFieldTreeBuilder(_dataSource.RecordsetPattern);

                // Without a document, the tree is built straight from NodeList and namespace
                // handling is skipped. The finally block still runs after the return.
                if (_dataSource.Document == null)
                {
                    XmlTreeBuilder.BuildFieldTree(_dataSource.NodeList);
                    return;
                }

                XmlNamespaceManager ns = new XmlNamespaceManager(_dataSource.Document.NameTable);

                try
                {
                    // Prefixed namespace declarations on the root element are registered so that
                    // prefixed recordset patterns resolve. A default xmlns declaration has no
                    // xmlns prefix and is not added.
                    if (_dataSource.Document.DocumentElement != null)
                        foreach (XmlAttribute attr in _dataSource.Document.DocumentElement.Attributes.Cast<XmlAttribute>().Where(a => a.Prefix == "xmlns"))
                            ns.AddNamespace(attr.LocalName, attr.Value);
                    var selectedNodes = _dataSource.Document.SelectNodes(_dataSource.RecordsetPattern, ns);
                    // An empty or null selection records an error, but BuildFieldTree is still
                    // called with that selection.
                    if (selectedNodes == null || selectedNodes.Count == 0)
                        SetException(string.Format(NativeResources.RecordsetPatternIncorrect, _dataSource.RecordsetPattern));
                    XmlTreeBuilder.BuildFieldTree(selectedNodes);
                }
                catch (Exception ex)
                {
                    SetException(ex);
                }
            }
            catch (Exception ex)
            {
                SetException(ex);
            }
            finally
            {
                // The base ThreadProc runs on every path, including the early return and both
                // caught failures.
                base.ThreadProc();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.XmlTreeBuilder = null;
            }
        }
    }
}
