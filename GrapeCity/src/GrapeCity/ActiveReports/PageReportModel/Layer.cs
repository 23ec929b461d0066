using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    /// <summary>
    /// A Layer defines the available layers for designer and target device visibility and behavior.
    /// </summary>
    public class Layer : IValidateable
    {
        /// <summary>
        /// The default layer name; LayerCollection adds a layer with this name and Validate
        /// requires it.
        /// </summary>
        public const string DefaultLayerName = "default";

        /// <summary>
        /// Gives every default from Defaults except TargetDevice, which is set directly to the same
        /// value.
        /// </summary>
        public Layer()
        {
            TargetDevice = TargetDevices.All;
            DesignerVisible = Defaults.DesignerVisible;
            DesignerLock = Defaults.DesignerLock;
            DesignerTransparency = Defaults.DesignerTransparency;
            DesignerDataFieldVisible = Defaults.DesignerDataFieldVisible;
        }

        public Layer(string name) : this()
        {
            // Rejects null or empty names; the parameterless constructor leaves Name null.
            if (String.IsNullOrEmpty(name))
                throw new ArgumentException("Name can not be empty");

            Name = name;
        }

        /// <summary>
        /// Unique identifier of the layer.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The target device that the layer is intended for.
        /// </summary>
        public TargetDevices TargetDevice { get; set; }

        /// <summary>
        /// Indicates if the layer is locked for manipulation in the designer.
        /// </summary>
        public bool DesignerLock { get; set; }

        /// <summary>
        /// Indicates if the layer is visible in the designer.
        /// </summary>
        public bool DesignerVisible { get; set; }

        /// <summary>
        /// Indicates if the designer should display the data fields on the top of the child report items
        /// </summary>
        public bool DesignerDataFieldVisible { get; set; }

        /// <summary>
        /// Represents the transparency of the layer in the designer.<br/>
        /// The value must be a float between [0, 1].<br/>
        /// Default is 0 which means opaque.
        /// </summary>
        public float DesignerTransparency { get; set; }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var retval = new List<ValidationEntry>();
            if (String.IsNullOrEmpty(Name))
            {
                retval.Add(new ValidationEntry(Severity.Error, Resources.ErrLayerNameIsNotSet, this));
            }
            // A null or empty name fails this check as well as the one above, so it can produce
            // two entries with the same message.
            if (!ReportComponentValidation.IsValidCLRIdentifier(Name))
            {
                retval.Add(new ValidationEntry(Severity.Error, Resources.ErrLayerNameIsNotSet, this));
            }
            // The allowed range is 0 to 1 inclusive; for example 0.5 passes and 1.2 fails.
            if ((0 > DesignerTransparency) || (1 < DesignerTransparency))
            {
                retval.Add(new ValidationEntry(Severity.Error, Resources.ErrInvalidDesignerTransparency, this));
            }

            return retval.ToArray();
        }

        public class Defaults
        {
            /// <summary>
            /// The default value for TargetDevice.
            /// </summary>
            public const TargetDevices TargetDevice = TargetDevices.All;
            /// <summary>
            /// The default value for DesignerLock.
            /// </summary>
            public const Boolean DesignerLock = false;
            /// <summary>
            /// The default value for DesignerVisible.
            /// </summary>
            public const Boolean DesignerVisible = true;
            /// <summary>
            /// The default value for DesignerDataFieldVisible.
            /// </summary>
            public const Boolean DesignerDataFieldVisible = true;
            /// <summary>
            /// The default value for DesignerTransparency.
            /// </summary>
            public const float DesignerTransparency = 0.0F;
        }
    }

    /// <summary>
    /// A Collection of Layers
    /// </summary>
    public class LayerCollection : System.Collections.CollectionBase, IList<Layer>, IValidateable
    {
        private readonly Report _report;

        /// <summary>
        /// Each collection starts with the default layer, and it is kept as DefaultLayer.
        /// </summary>
        public LayerCollection(Report report)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }
            _report = report;
            DefaultLayer = new Layer(Layer.DefaultLayerName);
            Add(DefaultLayer);
        }

        public Layer DefaultLayer { get; private set; }

        public new IEnumerator<Layer> GetEnumerator()
        {
            return InnerList.Cast<Layer>().GetEnumerator();
        }

        public void Add(Layer item)
        {
            List.Add(item);
        }

        public bool Contains(Layer item)
        {
            return List.Contains(item);
        }

        public void CopyTo(Layer[] array, int arrayIndex)
        {
            List.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Nothing stops removing the default layer; Validate then reports that it is missing.
        /// </summary>
        public bool Remove(Layer item)
        {
            if (List.Contains(item))
            {
                List.Remove(item);
                return true;
            }
            return false;
        }

        public bool IsReadOnly { get; private set; }

        public int IndexOf(Layer item)
        {
            return List.IndexOf(item);
        }

        public void Insert(int index, Layer item)
        {
            List.Insert(index, item);
        }

        public Layer this[int index]
        {
            get { return (Layer)List[index]; }
            set { List[index] = value; }
        }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var retval = new List<ValidationEntry>();

            // Names are compared ignoring case, so "Default" and "default" count as duplicates and
            // both match the default layer name.
            var layerNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var layer in this)
            {
                // A duplicate name is reported once for each repeat, and that layer is still
                // validated.
                if (!layerNames.Add(layer.Name))
                {
                    //layer must be unique.
                    retval.Add(new ValidationEntry(Severity.Error, string.Format(Resources.ErrInvalidDuplicatedLayerName, layer.Name), this));
                }
                retval.AddRange(layer.Validate(context));
            }

            // Missing layer - default layer must be included in all layer collections.
            if (!layerNames.Contains(Layer.DefaultLayerName))
            {
                retval.Add(new ValidationEntry(Severity.Error, Resources.ErrMissingDefaultLayer, this));
            }
            // Layer references are checked only under the body; with no body, only the layers are
            // checked.
            if (_report.Body != null)
            {
                retval.AddRange(ValidateReportItemsReferences(layerNames, _report.Body.ReportItems));
            }
            return retval.ToArray();
        }

        /// <summary>
        /// Items whose layer name is empty are allowed; a non-empty name must match a layer,
        /// ignoring case.
        /// </summary>
        private IEnumerable<ValidationEntry> ValidateReportItemsReferences(HashSet<string> layers, IEnumerable<ReportItem> reportItems)
        {
            return TraverseReportItems(reportItems.Cast<IReportComponent>())
            .Where(x => (!string.IsNullOrEmpty(x.LayerName)) && (!layers.Contains(x.LayerName)))
            .Select(x => new ValidationEntry(Severity.Error, string.Format(Resources.ErrInvalidLayerUsage, x.LayerName), x));
        }

        /// <summary>
        /// Walks depth-first, returning each container item before the items nested in it.
        /// </summary>
        private IEnumerable<ReportItem> TraverseReportItems(IEnumerable<IReportComponent> components)
        {
            foreach (var component in components)
            {
                if (component is ReportItem reportItem)
                {
                    yield return reportItem;
                }
                if (component is IReportComponentContainer container)
                {
                    foreach (var item in TraverseReportItems(container.Components.Cast<IReportComponent>()))
                    {
                        yield return item;
                    }
                }
            }
        }
    }
}
