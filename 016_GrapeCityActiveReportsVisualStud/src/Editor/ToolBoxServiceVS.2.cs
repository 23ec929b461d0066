/*
 * Adapts the Visual Studio toolbox (IVsToolbox) to the WinForms designer IToolboxService so report
 * designers can publish and read toolbox items. AddToolboxItem wraps a ToolboxItem in an OLE data
 * object, attaches an icon looked up from the two static tables, and adds it to a named toolbox
 * tab. GetToolboxItems and GetSelectedToolboxItem read that same ToolboxItem format back out. A
 * per-category name cache stops the same display name from being added twice, and RemoveCategory
 * clears it. Members that call the toolbox check that they run on the UI thread before doing so.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using DataObject = System.Windows.Forms.DataObject;
using IDataObject = Microsoft.VisualStudio.OLE.Interop.IDataObject;
using IServiceProvider = System.IServiceProvider;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    internal sealed class ToolBoxServiceVS : IToolboxService
    {
        /// <summary>
        /// Icons for built-in report controls, keyed by the resolved Type. GetBitmapFromType tries
        /// this table first, so a type name matches only if it resolves to the same Type object
        /// that is loaded in the current AppDomain.
        /// </summary>
        private static readonly Dictionary<Type, Bitmap> _vsToolBoxIcons = new Dictionary<Type, Bitmap>
        {
            [typeof(ActiveReports.Core.ReportItems.Chart.Definition.Chart)] = VSToolbox.ReportItems_Chart_Definition_Chart,
            [typeof(PageReportModel.Chart)] = VSToolbox.PageReportModel_Chart,
            [typeof(PageReportModel.CheckBox)] = VSToolbox.PageReportModel_CheckBox,
            [typeof(PageReportModel.Image)] = VSToolbox.PageReportModel_Image,
            [typeof(PageReportModel.Line)] = VSToolbox.PageReportModel_Line,
            [typeof(PageReportModel.List)] = VSToolbox.PageReportModel_List,
            [typeof(PageReportModel.Map)] = VSToolbox.PageReportModel_Map,
            [typeof(PageReportModel.Matrix)] = VSToolbox.PageReportModel_Matrix,
            [typeof(PageReportModel.OverflowPlaceHolder)] = VSToolbox.PageReportModel_OverflowPlaceHolder,
            [typeof(PageReportModel.Container)] = VSToolbox.PageReportModel_Container,
            [typeof(PageReportModel.Shape)] = VSToolbox.PageReportModel_Shape,
            [typeof(PageReportModel.Subreport)] = VSToolbox.PageReportModel_Subreport,
            [typeof(PageReportModel.Table)] = VSToolbox.PageReportModel_Table,
            [typeof(PageReportModel.TableOfContents)] = VSToolbox.PageReportModel_TableOfContents,
            [typeof(PageReportModel.Tablix)] = VSToolbox.PageReportModel_Tablix,
            [typeof(PageReportModel.TextBox)] = VSToolbox.PageReportModel_TextBox,
            [typeof(SectionReportModel.Barcode)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Barcode,
            [typeof(SectionReportModel.ChartControl)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_ChartControl,
            [typeof(SectionReportModel.CheckBox)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CheckBox,
            [typeof(SectionReportModel.CrossSectionBox)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CrossSectionBox,
            [typeof(SectionReportModel.CrossSectionLine)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CrossSectionLine,
            [typeof(SectionReportModel.InputFieldCheckBox)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_InputFieldCheckBox,
            [typeof(SectionReportModel.InputFieldText)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_InputFieldText,
            [typeof(SectionReportModel.Label)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Label,
            [typeof(SectionReportModel.Line)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Line,
            [typeof(SectionReportModel.OleObject)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_OleObject,
            [typeof(SectionReportModel.PageBreak)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_PageBreak,
            [typeof(SectionReportModel.Picture)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Picture,
            [typeof(SectionReportModel.ReportInfo)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_ReportInfo,
            [typeof(SectionReportModel.RichTextBox)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_RichTextBox,
            [typeof(SectionReportModel.Shape)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Shape,
            [typeof(SectionReportModel.SubReport)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_SubReport,
            [typeof(SectionReportModel.TextBox)] = VSToolbox.GrapeCity_ActiveReports_SectionReportModel_TextBox,
        };

        /// <summary>
        /// Icons for designer-only items, looked up by their full type name string rather than by
        /// Type.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> _vsCustomItemToolBoxIcons = new Dictionary<string, Bitmap>
        {
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText.FormattedTextDesigner"] = VSToolbox.DdrDesigner_Designers_FormattedText_FormattedTextDesigner,
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner"] = VSToolbox.DdrDesigner_Designers_ContentPlaceHolderDesigner,
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner"] = VSToolbox.DdrDesigner_Designers_BandedList_BandedListDesigner,
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.BarcodeDesigner"] = VSToolbox.DdrDesigner_Designers_Barcode_BarcodeDesigner,
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.TextInputDesigner"] = VSToolbox.DdrDesigner_Designers_InputField_TextInputDesigner,
            ["GrapeCity.ActiveReports.Dashboard.Design.BulletChartDesigner"] = VSToolbox.Dashboard_Design_BulletChartDesigner,
            ["GrapeCity.ActiveReports.Dashboard.Design.SparklineChartDesigner"] = VSToolbox.Dashboard_Design_SparklineChartDesigner,
        };

        /// <summary>
        /// Invoked after SelectedToolboxItemUsed has reported the selection to the toolbox; may be
        /// null.
        /// </summary>
        private readonly Action _onActivate;
        private readonly IVsToolbox _toolbox;

        /// <summary>
        /// Frees the GDI bitmap handle created for each added item's icon.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Display names this instance has already added, grouped by category. Each set ignores
        /// case, so 'TextBox' and 'textbox' count as one item, but the category keys themselves are
        /// compared case-sensitively.
        /// </summary>
        private Dictionary<string, HashSet<string>> _namesCache = new Dictionary<string, HashSet<string>>();

        public ToolBoxServiceVS(IServiceProvider serviceProvider, Action onActivate)
        {
            _onActivate = onActivate;
            // Must be constructed on the UI thread because the toolbox service is queried here.
            ThreadHelper.ThrowIfNotOnUIThread();

            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            _toolbox = serviceProvider.GetService(typeof(SVsToolbox)) as IVsToolbox;
            // Throws if the shell does not provide the toolbox service, so _toolbox is non-null
            // for the rest of the object's life.
            Microsoft.Assumes.Present(_toolbox);
        }

        /// <summary>
        /// Adds the item to the given tab unless this instance already added an item with the same
        /// display name there. The item's Bitmap is overwritten with the icon from
        /// GetBitmapFromType, which may be null.
        /// </summary>
        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            if (toolboxItem == null)
            {
                throw new ArgumentNullException(nameof(toolboxItem));
            }

            if (category == null)
            {
                throw new ArgumentNullException(nameof(category));
            }

            // The name set for a tab is created on first use.
            if (!_namesCache.ContainsKey(category))
            {
                _namesCache[category] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            // The duplicate check consults only this cache, not the live toolbox contents.
            if (ContainsItem(category, toolboxItem.DisplayName))
            {
                return;
            }

            toolboxItem.Bitmap = GetBitmapFromType(toolboxItem.TypeName);

            var data = new OleDataObject();
            // Stored under the ToolboxItem type format, which GetToolboxItems, IsToolboxItem and
            // GetSelectedToolboxItem read back.
            data.SetData(typeof(ToolboxItem), toolboxItem);
            _namesCache[category].Add(toolboxItem.DisplayName);

            var itemHandle = IntPtr.Zero;
            try
            {
                var items = new TBXITEMINFO[1];
                items[0].bstrText = toolboxItem.DisplayName;
                // Magenta pixels in the icon are treated as transparent; the same colour is passed
                // to the 16-bit conversion below.
                items[0].clrTransparent = (uint)ColorTranslator.ToWin32(Color.Magenta);
                // Creates an unmanaged HBITMAP that this method owns; a null Bitmap gives no icon
                // and nothing to free.
                itemHandle = toolboxItem.Bitmap != null ? ControlPaint.CreateHBitmap16Bit(toolboxItem.Bitmap, Color.Magenta) : IntPtr.Zero;
                items[0].hBmp = itemHandle;
                // Flags the item so the toolbox does not persist it.
                items[0].dwFlags = (uint)__TBXITEMINFOFLAGS.TBXIF_DONTPERSIST;

                ThreadHelper.ThrowIfNotOnUIThread();
                ErrorHandler.ThrowOnFailure(
                    _toolbox.AddItem(data, items, category)
                );
            }
            finally
            {
                // Released in finally so the GDI handle is freed even when AddItem throws.
                if (itemHandle != IntPtr.Zero)
                {
                    DeleteObject(itemHandle);
                }
            }

            ErrorHandler.ThrowOnFailure(_toolbox.DataUsed());
        }

        /// <summary>
        /// Only a WinForms DataObject can be deserialized; any other object yields null, and so
        /// does a DataObject without the ToolboxItem format.
        /// </summary>
        public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
        {
            if (serializedObject is DataObject)
            {
                return (serializedObject as DataObject).GetData(typeof(ToolboxItem)) as ToolboxItem;
            }

            return null;
        }

        /// <summary>
        /// Returns null, not an empty collection, when the tab does not exist; a null or empty
        /// category throws through ContainsCategory.
        /// </summary>
        public ToolboxItemCollection GetToolboxItems(string category)
        {
            if (!ContainsCategory(category))
            {
                return null;
            }

            ThreadHelper.ThrowIfNotOnUIThread();
            ErrorHandler.ThrowOnFailure(
                _toolbox.EnumItems(category, out var enumerator)
            );

            var items = new List<ToolboxItem>();
            uint count;
            var dataObjects = new IDataObject[1];
            // Pulls one OLE data object per call; Next returns 0 (S_OK) while items remain, and a
            // zero count is also treated as the end.
            while (enumerator.Next(1, dataObjects, out count) == 0)
            {
                if (count == 0)
                {
                    break;
                }

                // Wraps the raw COM object so the managed ToolboxItem format can be read; entries
                // without that format are skipped.
                var dataObject = new OleDataObject(dataObjects[0]);
                if (dataObject.GetDataPresent(typeof(ToolboxItem)))
                {
                    if (dataObject.GetData(typeof(ToolboxItem)) is ToolboxItem item)
                    {
                        items.Add(item);
                    }
                }
            }

            return new ToolboxItemCollection(items.ToArray());
        }

        public bool IsToolboxItem(object serializedObject, IDesignerHost host)
        {
            // Same format test that DeserializeToolboxItem relies on, so a true result means
            // deserialization will return an item.
            return serializedObject is DataObject convertedDataObject
                && convertedDataObject.GetDataPresent(typeof(ToolboxItem));
        }

        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            return GetSelectedToolboxItem();
        }

        public ToolboxItem GetSelectedToolboxItem()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // The toolbox returns the selected entry's data object; only a WinForms DataObject
            // holding a ToolboxItem yields a result, otherwise null.
            _toolbox.GetData(out var dataObject);
            if (dataObject is DataObject convertedDataObject)
            {
                return convertedDataObject.GetData(typeof(ToolboxItem)) as ToolboxItem;
            }

            return null;
        }

        public void Refresh()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _toolbox.UpdateToolboxUI();
        }

        public bool SetCursor()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Returns true only for S_OK; any other HRESULT gives false.
            return _toolbox.SetCursor() == VSConstants.S_OK;
        }

        /// <summary>
        /// Tells the toolbox that its selected item was consumed, then runs the activation callback
        /// given to the constructor.
        /// </summary>
        public void SelectedToolboxItemUsed()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _toolbox.DataUsed();
            _onActivate?.Invoke();
        }

        public string SelectedCategory
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                // Returns the name of the tab the toolbox reports as active.
                _toolbox.GetTab(out var category);
                return category;
            }
            set
            {
                // Validates against the live tab list: an unknown name throws
                // ArgumentOutOfRangeException, and a null or empty one throws
                // ArgumentNullException.
                if (!ContainsCategory(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                ThreadHelper.ThrowIfNotOnUIThread();
                _toolbox.SelectTab(value);
            }
        }

        /// <summary>
        /// Most members from here on throw NotSupportedException, so callers must use the
        /// category-based AddToolboxItem and GetToolboxItems above.
        /// </summary>
        public void AddCreator(ToolboxItemCreatorCallback creator, string format)
        {
            throw new NotSupportedException();
        }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public void AddToolboxItem(ToolboxItem toolboxItem)
        {
            throw new NotSupportedException();
        }

        public ToolboxItemCollection GetToolboxItems()
        {
            throw new NotSupportedException();
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject)
        {
            throw new NotSupportedException();
        }

        public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public bool IsSupported(object serializedObject, IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public bool IsSupported(object serializedObject, System.Collections.ICollection filterAttributes)
        {
            throw new NotSupportedException();
        }

        public void RemoveCreator(string format)
        {
            throw new NotSupportedException();
        }

        public void RemoveCreator(string format, IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem)
        {
            throw new NotSupportedException();
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
        {
        }

        public object SerializeToolboxItem(ToolboxItem toolboxItem)
        {
            throw new NotSupportedException();
        }

        public void SetSelectedToolboxItem(ToolboxItem toolboxItem)
        {
            throw new NotSupportedException();
        }

        public bool IsToolboxItem(object serializedObject)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Enumerates the toolbox tabs one name per call and stops once Next returns non-zero or
        /// reports a zero count. Each access queries the toolbox again.
        /// </summary>
        public CategoryNameCollection CategoryNames
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                ErrorHandler.ThrowOnFailure(
                    _toolbox.EnumTabs(out var enumerator)
                );

                var list = new List<string>();
                uint count;
                var names = new string[1];
                while (enumerator.Next(1, names, out count) == 0)
                {
                    if (count == 0)
                    {
                        break;
                    }

                    list.Add(names[0]);
                }

                return new CategoryNameCollection(list.ToArray());
            }
        }

        /// <summary>
        /// Reads only the cache, so a category with no cache entry reports that it holds no items.
        /// </summary>
        private bool ContainsItem(string category, string name)
        {
            return _namesCache.TryGetValue(category, out var names) && names.Contains(name);
        }

        /// <summary>
        /// Compares exactly, case-sensitively, against the current tabs, and each call
        /// re-enumerates every tab name through CategoryNames.
        /// </summary>
        private bool ContainsCategory(string category)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            if (string.IsNullOrEmpty(category))
            {
                throw new ArgumentNullException(nameof(category));
            }

            return CategoryNames.Cast<string>().Any(s => s == category);
        }

        /// <summary>
        /// Removes the tab from the toolbox and forgets its cached names, so items with those names
        /// can be added again later.
        /// </summary>
        internal void RemoveCategory(string category)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _toolbox.RemoveTab(category);

            if (_namesCache.ContainsKey(category))
            {
                _namesCache.Remove(category);
            }
        }

        /// <summary>
        /// Resolves the name by scanning every loaded assembly and taking the first match, so it
        /// returns null when no loaded assembly defines the type. A Type-keyed icon is tried first,
        /// then the string-keyed designer icons; that second lookup also requires the name to
        /// resolve to a type.
        /// </summary>
        internal static Bitmap GetBitmapFromType(string stringType)
        {
            var type = AppDomain.CurrentDomain
                .GetAssemblies()
                .Select(a => a.GetType(stringType, false))
                .FirstOrDefault(x => x != null);

            if (type != null && _vsToolBoxIcons.TryGetValue(type, out Bitmap value))
            {
                return value;
            }

            if (type != null && _vsCustomItemToolBoxIcons.TryGetValue(stringType, out Bitmap vs))
            {
                return vs;
            }

            return null;
        }
    }
}
