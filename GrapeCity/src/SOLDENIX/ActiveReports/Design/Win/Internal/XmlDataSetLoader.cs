/*
 * Loads an XML data source on a background task and turns the nodes selected by its recordset
 * pattern into a field tree. The constructor passes the chart with expressions naming
 * XMLDataSource.FileURL and RecordsetPattern to ReflectionUtils.GetPropertyValue to build the data
 * source. ThreadProc then builds XmlTreeBuilder, and failures are stored through SetException
 * rather than thrown.
 */
using System;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class XmlDataSetLoader : BackgroundTaskBase
  {
    private readonly XMLDataSource _dataSource;
    public XmlFieldTreeBuilder XmlTreeBuilder { get; private set; }
    public XmlDataSetLoader(object chart, ResourceLocator resourceLocator, System.Windows.Forms.Control control)
      : base(control)
		{
		  _dataSource = new XMLDataSource(ReflectionUtils.GetPropertyValue(chart, (XMLDataSource _) => _.FileURL), ReflectionUtils.GetPropertyValue(chart, (XMLDataSource _) => _.RecordsetPattern));
      // When a locator is given, data paths are resolved as DataFile resources through it.
      if (resourceLocator != null)
        _dataSource.ResourceLocator = path => resourceLocator.GetResource(new ResourceInfo(path, ResourceType.DataFile)).Value;
    }

    /// <summary>
    /// Runs the exception safe version of the thread procedure
    /// </summary>
    public override void ThreadProc()
    {
      try
      {
        XmlTreeBuilder = new XmlFieldTreeBuilder(_dataSource.RecordsetPattern);

        // Generate treeview using SelectNodes to follow the recordset pattern.
        System.Xml.XmlNamespaceManager nsmgr;
        // The loop runs once. It either returns after building from NodeList when there is no
        // Document, or breaks out holding a namespace manager.
        while (true)
        {
          // if constructed from XML file only then exit from here
          if (_dataSource.Document == null)
          {
            XmlTreeBuilder.BuildFieldTree(_dataSource.NodeList);

            return;
          }

          nsmgr = new System.Xml.XmlNamespaceManager(_dataSource.Document.NameTable);

          break;
        }

        try
        {
          // Registers only prefixed xmlns declarations on the root element so that prefixes in the
          // recordset pattern resolve. A default xmlns attribute has an empty prefix and is
          // skipped.
          if (_dataSource.Document.DocumentElement != null)
            foreach (System.Xml.XmlAttribute xmlNamespace in
              _dataSource.Document.DocumentElement.Attributes.Cast<System.Xml.XmlAttribute>()
                .Where(a => a.Prefix == "xmlns"))
              nsmgr.AddNamespace(xmlNamespace.LocalName, xmlNamespace.Value);
          var nodeList = _dataSource.Document.SelectNodes(_dataSource.RecordsetPattern, nsmgr);
          // An empty match records an error but still goes on to BuildFieldTree with that list.
          if (nodeList == null || nodeList.Count == 0)
            SetException(string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.RecordsetPatternIncorrect, _dataSource.RecordsetPattern));

          XmlTreeBuilder.BuildFieldTree(nodeList);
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
        // Runs on every path, including the early return and caught exceptions.
        base.ThreadProc();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        XmlTreeBuilder = null;
      }
    }
  }
}
