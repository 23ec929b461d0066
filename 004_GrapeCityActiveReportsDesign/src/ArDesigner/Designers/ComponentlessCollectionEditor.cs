using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Controls.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Defines the ComponentlessCollectionEditor class
    /// </summary>
    internal class ComponentlessCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// Set only by the dialog's OK button and reset each time a form is created, so EditValue
        /// can tell accept from cancel or close.
        /// </summary>
        private bool _isAccepted;

        public ComponentlessCollectionEditor(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Create instance of defined item in type.
        /// </summary>
        /// <param name="itemType">Item type.</param>
        /// <returns>Instance of item type.</returns>
        protected override object CreateInstance(Type itemType)
        {
            return Activator.CreateInstance(itemType);
        }

        /// <summary>
        /// Creates a new form to display and edit the current collection.
        /// </summary>
        /// <returns>An <see cref="T:System.ComponentModel.Design.CollectionEditor.CollectionForm" /> to provide as the user interface for editing the collection.</returns>
        protected override CollectionForm CreateCollectionForm()
        {
            // The flag is reset here rather than in EditValue because the base class builds the
            // form during editing; a stale true from an earlier session would otherwise commit a
            // cancelled edit.
            var result = base.CreateCollectionForm();
            _isAccepted = false;
            // If the base form has no Button as its accept button, the flag stays false and every
            // edit is treated as cancelled and rolled back.
            if (result.AcceptButton is Button okBtn)
            {
                okBtn.Click += (s, e) => _isAccepted = true;
            }
            return result;
        }

        /// <summary>
        /// Edits the specified value using the specified context and service provider.
        /// </summary>
        /// <returns>
        /// The new value of the object.If the value of the object has not changed, this should
        /// return the same object it was passed.</returns>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that can be used to gain additional context information.</param>
        /// <param name="provider">A service provider object through which editing services can be obtained.</param>
        /// <param name="value">The object to edit.</param>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a sited component there is no change service or host, so the edit runs with
            // no transaction and no snapshot to restore.
            IComponent instance = context?.Instance as IComponent;
            var ccs = instance?.Site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            var host = instance?.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
            string savedState = null;
            if (instance != null)
            {
                // Snapshot taken before any change so cancel can roll the chart back; null when
                // the instance cannot write XML or writing throws.
                savedState = GetChartXml(instance);
            }
            DesignerTransaction ct = null;
            // OnComponentChanging is raised inside the transaction so the whole collection edit
            // becomes one undo step.
            if (host != null && ccs != null && instance != null)
            {
                ct = host.CreateTransaction("Chart Collection Edit");
                ccs.OnComponentChanging(instance, null);
            }
            object value1 = null;
            try
            {
                value1 = base.EditValue(context, provider, value);
                // The base editor may already have changed the live collection, so a cancel has to
                // replay the saved XML as well as cancel the transaction.
                if (_isAccepted)
                {
                    if (ccs != null && instance != null)
                    {
                        ccs.OnComponentChanged(instance, null, null, null);
                    }
                    ct?.Commit();
                }
                else
                {
                    // Nothing is restored when no snapshot was taken, so on cancel such a chart
                    // keeps whatever the dialog changed.
                    if (instance != null && !string.IsNullOrEmpty(savedState))
                    {
                        RestoreChartXml(instance, savedState);
                    }
                    ct?.Cancel();
                }
            }
            catch
            {
                // Cancels the transaction on any failure and rethrows; the chart state is not
                // restored on this path.
                ct?.Cancel();
                throw;
            }
            return value1;
        }

        /// <summary>
        /// Returns the chart serialized under a ChartControl root, or null when it is not
        /// IPersistControl, WriteXml returns false, or an exception occurs.
        /// </summary>
        private string GetChartXml(object chartInstance)
        {
            try
            {
                if (chartInstance is IPersistControl persistCtr)
                {
                    XmlDocument xml = new XmlDocument();
                    XmlElement xmlElem = xml.CreateElement("ChartControl");
                    if (persistCtr.WriteXml(xmlElem))
                    {
                        xml.AppendChild(xmlElem);
                        return xml.InnerXml;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Reloads the chart from a string made by GetChartXml; every exception is swallowed, so a
        /// failed restore leaves the chart as it is.
        /// </summary>
        private void RestoreChartXml(object chartInstance, string xml)
        {
            try
            {
                if (chartInstance is IPersistControl persistCtr)
                {
                    var xmlDoc = new XmlDocument();

                    // DTDs are prohibited and no resolver is set, so loading cannot fetch external
                    // entities.
                    var readerSettings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Prohibit,
                        #pragma warning disable S2755
                        XmlResolver = null
                        #pragma warning restore S2755
                    };

                    using (var reader = XmlReader.Create(new StringReader(xml), readerSettings))
                    {
                        xmlDoc.Load(reader);
                    }
                    if (xmlDoc.DocumentElement != null)
                    {
                        var support = chartInstance as System.ComponentModel.ISupportInitialize;
                        var si = chartInstance as System.ComponentModel.ISupportInitialize;
                        // Reading inside BeginInit/EndInit defers the chart's reaction to each
                        // property until all are read.
                        if (chartInstance is System.ComponentModel.ISupportInitialize)
                        {
                            si.BeginInit();
                        }
                        persistCtr.ReadXml(xmlDoc.DocumentElement);
                        // References between chart items are fixed after ReadXml and before
                        // EndInit, once every item exists again.
                        var graph = chartInstance as ISharpGraph;
                        graph?.FixReferences();
                        support?.EndInit();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
