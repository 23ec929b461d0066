/*
 * Captures report items as plain strings so they can be held in serializable form, for example on
 * the clipboard, and rebuilt later on a designer surface. A SerializedReportItem is built from an
 * item that is sited or given an explicit serialization provider: it stores the serializer's
 * output as UTF-8 text, the item's type and assembly name, and its localization resources.
 * Deserialize rebuilds the item unsited, checks that the target designer and the
 * IARDesignerService allow it, sites it and restores its localization, and can add it to a parent
 * container. SerializedReportItemCollection is a list of these entries that also records which one
 * was the primary selection.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Windows.Forms.Design;
    using Design.DdrDesigner.Services.Infrastructure;
    using Design.Resources;
    using PageReportModel;

    using Runtime;
    using Win.Internal;
    using Design;
    using Design.ArDesigner;
    using Design.DdrDesigner.Designers;


    /// <summary>
    /// Serializes one RDL item - consists of serialized RDL data and type of serialized item
    /// </summary>
    [Serializable]
    internal sealed class SerializedReportItem
    {
        /// <summary>
        /// Text of the serializer's stream, decoded as UTF-8; it is empty only if serialization
        /// never completed.
        /// </summary>
        private readonly string _serializedData;

        /// <summary>
        /// Type full name and assembly simple name joined with a comma, for example "Ns.Box, Lib";
        /// no version or culture is stored.
        /// </summary>
        private readonly string _objectType;

        /// <summary>
        /// Localization resources taken from the source item and applied again to the rebuilt copy.
        /// </summary>
        private readonly SerializedLocalizationResources _resources;

        /// <summary>
        /// Keeps at most the first two comma-separated parts, the type name and the assembly name,
        /// before resolving. Any further parts such as a version would be dropped. The result is
        /// null when the type cannot be loaded, and the Deserialize overload that takes a container
        /// checks for that.
        /// </summary>
        private Type ObjectType => Type.GetType(string.Join(", ", _objectType.Split(',').Take(2)));

        /// <summary>
        /// Constructor for serialization
        /// </summary>
        private SerializedReportItem()
        {
        }

        /// <summary>
        /// Constructor for the serialized item
        /// </summary>
        /// <param name="item">RDL item to serialize</param>
        internal SerializedReportItem(ReportItem item, IComponentSerializationProvider serializationProvider = null)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // A provider is needed either from the caller or from the item's site. Because of this
            // check, item.Site is non-null wherever the fallback below reads it.
            if (item.Site == null && serializationProvider == null)
            {
                throw new ArgumentException("Invalid item", "item");
            }
            Type itemType = item.GetType();
            string assemblyName = itemType.Assembly.GetName().Name;

            this._objectType = itemType.FullName + ", " + assemblyName;
            this._serializedData = string.Empty;


            // An explicitly passed provider takes precedence over the one registered on the item's
            // site.
            var serializationProviderForItem = (serializationProvider 
                ?? item.Site.GetService(typeof(IComponentSerializationProvider))) as IComponentSerializationProvider;
            if (serializationProviderForItem == null)
            {
                throw new InvalidOperationException("Failed to obtain serialization provider");
            }

            IComponentSerializationService serializer = serializationProviderForItem.GetSerializer(item.GetType()) as IComponentSerializationService;
            if (serializer == null)
            {
                throw new InvalidOperationException("Failed to obtain serialization service");
            }
            using (MemoryStream data = new MemoryStream())
            {
                serializer.Serialize(item, data);
                // The serialized bytes are stored as a UTF-8 string, so the class holds only
                // strings and stays [Serializable]; DeserializeWithoutSiting reverses this with
                // Encoding.UTF8.GetBytes.
                this._serializedData = Encoding.UTF8.GetString(data.ToArray());
            }
            this._resources = DesignerHelpers.GetSerializedLocalizationResources(item);
        }

        /// <summary>
        /// Deserializes the item on RDL designer surface
        /// </summary>
        /// <returns></returns>
        public ReportItem Deserialize(IDesignerHost host, Action<ReportItem> additionalOperation = null)
        {
            var reportItem = this.DeserializeWithoutSiting(host);
            // The localization map is built while the item is still unsited and applied only after
            // SiteReportComponent has run.
            var itemsMapForLoc = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetItemsMapForLocalizationResources(this._resources, reportItem);

            if (additionalOperation != null)
            {
                // The callback sees the rebuilt item before it is sited, so its changes are in
                // place when the item joins the host.
                additionalOperation(reportItem);
            }

            DesignerHelpers.SiteReportComponent(host, reportItem);

            DesignerHelpers.ApplyLocalizationResources(this._resources, reportItem, itemsMapForLoc);

            return reportItem;
        }

        public ReportItem DeserializeWithoutSiting(IDesignerHost host)
        {
            // Returns null instead of throwing when the host has no serialization provider or no
            // serializer for the stored type. Callers must handle a null result.
            IComponentSerializationProvider serializationProvider =
            host.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
            if (serializationProvider == null)
            {
                return null;
            }

            IComponentSerializationService serializationService = serializationProvider.GetSerializer(this.ObjectType) as IComponentSerializationService;
            if (serializationService == null)
            {
                return null;
            }

            using (MemoryStream serializationStream = new MemoryStream(Encoding.UTF8.GetBytes(this._serializedData)))
            {
                return DesignerHelpers.DeserializeReportComponentWithoutSiting(host, serializationService, serializationStream, null) as ReportItem;
            }
        }

        /// <summary>
        /// Deserializes the item on RDL designer surface
        /// </summary>
        /// <param name="parentContainer">Item's container</param>
        /// <returns>Deserialized RDL item</returns>
        public ReportItem Deserialize(IRdlContainer parentContainer)
        {
            // The pattern match both tests and captures the host. A container without a site, or
            // whose site has no IDesignerHost, is rejected.
            if (parentContainer.Site == null || parentContainer.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host == false)
            {
                throw new ArgumentException("Parent container should have valid Site", "parentContainer");
            }

            // The composite designer may be null, for example when the container has no designer
            // of that kind; the acceptance check then lets every item through.
            IReportItemCompositeDesigner compositeDesigner = host.GetDesigner(parentContainer) as IReportItemCompositeDesigner;

            return this.Deserialize(parentContainer, compositeDesigner);
        }

        /// <summary>
        /// Steps in order: validate the container, give up on empty data or an unresolvable type,
        /// rebuild the item unsited, ask the container's designer and then the IARDesignerService
        /// whether it may be added, then site it, restore localization, add it to the container and
        /// raise OnLayoutChanged. Every rejection returns null.
        /// </summary>
        public ReportItem Deserialize(IRdlContainer parentContainer, IReportItemCompositeDesigner compositeDesigner)
        {
            if (parentContainer == null)
            {
                throw new ArgumentNullException("parentContainer");
            }

            IDesignerHost host = null;
            if (parentContainer.Site == null || (host = parentContainer.Site.GetService(typeof(IDesignerHost)) as IDesignerHost) == null)
            {
                throw new ArgumentException("Parent container should have valid Site", "parentContainer");
            }
            if (string.IsNullOrEmpty(this._serializedData))
            {
                return null;
            }

            if (this.ObjectType == null)
            {
                // An unresolved type is reported through IUIService when one is available, using
                // the same two-part name that ObjectType tried to load; without that service the
                // method returns null silently.
                IUIService uiSvc = host.GetService(typeof(IUIService)) as IUIService;
                if (uiSvc != null)
                {
                    uiSvc.ShowError(
                        string.Format(
                            CommonResources.FailedToLoadType,
                            string.Join(", ", this._objectType.Split(',').Take(2))));
                }
                return null;
            }

            var newReportItem = this.DeserializeWithoutSiting(host);
            if (newReportItem == null)
            {
                return null;
            }
            // The helper returns true when the item is acceptable, so this branch runs on
            // rejection. The unsited item is handed to DestroyRecursively before null is returned.
            if (!CheckIfCompositeDesignerCantAcceptItem(newReportItem, compositeDesigner))
            {
                DesignerHelpers.DestroyRecursively(host, newReportItem, null, true);
                return null;
            }

            IARDesignerService service = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
            bool allowAdd = true;
            if (service != null)
            {
                // allowAdd is passed by ref, so the service can veto the paste by setting it to
                // false.
                service.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, newReportItem.Name, newReportItem, null, string.Empty, string.Empty, ref allowAdd);
            }

            if (!allowAdd)
            {
                DesignerHelpers.DestroyRecursively(host, newReportItem, null, true);
                return null;
            }
            var itemsMapForLoc = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetItemsMapForLocalizationResources(this._resources, newReportItem);
            DesignerHelpers.SiteReportComponent(host, newReportItem);
            DesignerHelpers.ApplyLocalizationResources(this._resources, newReportItem, itemsMapForLoc);
            if (newReportItem == null)
            {
                return null;
            }
            // The item is added to the parent's ReportItems only if siting produced a site.
            if (newReportItem.Site != null)
            {
                parentContainer.ReportItems.Add(newReportItem);
            }

            // OnLayoutChanged is raised only on paths that passed the OnLayoutChanging veto.
            if (service != null)
            {
                service.OnLayoutChanged(LayoutChangeType.ControlAdd);
            }
            return newReportItem;
        }

        /// <summary>
        /// Returns false only when a composite designer exists,
        /// DesignerHelpers.CanAcceptRequiresDesigner is false for the item's type, and the
        /// designer's CanAccept answers false. Every other combination accepts the item.
        /// </summary>
        private bool CheckIfCompositeDesignerCantAcceptItem(object newReportItem, IReportItemCompositeDesigner compositeDesigner)
        {
            Type newReportItemType = newReportItem.GetType();
            if (compositeDesigner != null)
            {
                if (!DesignerHelpers.CanAcceptRequiresDesigner(newReportItemType))
                {
                    bool accept = (bool)compositeDesigner.CanAccept(newReportItem);
                    if (!accept)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Serializes collection of RDL items for clipboard and internal serialization
    /// </summary>
    [Serializable]
    internal sealed class SerializedReportItemCollection : List<SerializedReportItem>
    {
        /// <summary>
        /// Set by the code that fills the collection, to mark which entry was the primary
        /// selection.
        /// </summary>
        public SerializedReportItem PrimarySelection { get; set; }
    }
}
