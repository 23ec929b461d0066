/*
 * Implements the designer toolbox service on top of the Visual Studio toolbox window. Report items
 * are added under named tabs, read back, selected and removed through IVsToolbox, and each
 * ToolboxItem travels inside an OLE data object. A static set of names per category, shared by
 * every instance, records which items were added here. That set blocks duplicate adds and lets
 * RemoveCategory delete only those items, then drop the tab once it is empty. On add, the item's
 * type name is looked up in two static icon tables, and the match is scaled to the DPI and cached
 * per pixel size. Most members that touch the toolbox check they are on the UI thread, and many
 * interface members throw NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Microsoft;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IDataObject = Microsoft.VisualStudio.OLE.Interop.IDataObject;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    internal sealed class ToolBoxServiceVS : IToolboxService
    {
        /// <summary>
        /// Logical icon edge in pixels at 96 DPI. Scaled icons are this times the DPI scale, e.g.
        /// 16 * 1.25 = 20 pixels.
        /// </summary>
        internal const int LogicalIconSize = 16;

        // Cache of toolbox item names per category.
        private static readonly Dictionary<string, HashSet<string>> _namesCache = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Invoked after the toolbox is told its selected item was used; may be null.
        /// </summary>
        private readonly Action _onActivate;
        private readonly IVsToolbox _toolbox;
        /// <summary>
        /// Returns the DPI scale used to size icons for new items, where 1.0 means 96 DPI. It is
        /// read afresh on each AddToolboxItem call, and the public constructor supplies the system
        /// scale.
        /// </summary>
        private readonly Func<double> _dpiScale;

        /// <summary>
        /// Icons for known report item types, keyed by the resolved Type. GetBitmapFromType
        /// consults this table first, then the name-keyed designer table.
        /// </summary>
        private static readonly Dictionary<Type, Bitmap> _vsToolBoxIcons = new Dictionary<Type, Bitmap>
        {
            { typeof(Core.ReportItems.Chart.Definition.Chart), VSToolbox.ReportItems_Chart_Definition_Chart },
            { typeof(PageReportModel.Chart), VSToolbox.PageReportModel_Chart },
            { typeof(PageReportModel.CheckBox), VSToolbox.PageReportModel_CheckBox },
            { typeof(PageReportModel.Image), VSToolbox.PageReportModel_Image },
            { typeof(PageReportModel.Line), VSToolbox.PageReportModel_Line },
            { typeof(PageReportModel.List), VSToolbox.PageReportModel_List },
            { typeof(PageReportModel.Map), VSToolbox.PageReportModel_Map },
            { typeof(PageReportModel.Matrix), VSToolbox.PageReportModel_Matrix },
            { typeof(PageReportModel.OverflowPlaceHolder), VSToolbox.PageReportModel_OverflowPlaceHolder },
            { typeof(PageReportModel.Container), VSToolbox.PageReportModel_Container },
            { typeof(PageReportModel.Shape), VSToolbox.PageReportModel_Shape },
            { typeof(PageReportModel.Subreport), VSToolbox.PageReportModel_Subreport },
            { typeof(PageReportModel.Table), VSToolbox.PageReportModel_Table },
            { typeof(PageReportModel.TableOfContents), VSToolbox.PageReportModel_TableOfContents },
            { typeof(PageReportModel.Tablix), VSToolbox.PageReportModel_Tablix },
            { typeof(PageReportModel.TextBox), VSToolbox.PageReportModel_TextBox },
            { typeof(SectionReportModel.Barcode), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Barcode },
            { typeof(SectionReportModel.ChartControl), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_ChartControl },
            { typeof(SectionReportModel.CheckBox), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CheckBox },
            { typeof(SectionReportModel.CrossSectionBox), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CrossSectionBox },
            { typeof(SectionReportModel.CrossSectionLine), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CrossSectionLine },
            { typeof(SectionReportModel.InputFieldCheckBox), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_InputFieldCheckBox },
            { typeof(SectionReportModel.InputFieldText), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_InputFieldText },
            { typeof(SectionReportModel.Label), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Label },
            { typeof(SectionReportModel.Line), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Line },
            { typeof(SectionReportModel.OleObject), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_OleObject },
            { typeof(SectionReportModel.PageBreak), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_PageBreak },
            { typeof(SectionReportModel.Picture), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Picture },
            { typeof(SectionReportModel.ReportInfo), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_ReportInfo },
            { typeof(SectionReportModel.RichTextBox), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_RichTextBox },
            { typeof(SectionReportModel.Shape), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Shape },
            { typeof(SectionReportModel.SubReport), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_SubReport },
            { typeof(SectionReportModel.TextBox), VSToolbox.GrapeCity_ActiveReports_SectionReportModel_TextBox }
        };

        /// <summary>
        /// Resolves the name by asking each loaded assembly in turn and taking the first hit.
        /// GetType with throwOnError false yields null for a miss, so an unknown name returns null
        /// instead of throwing.
        /// </summary>
        internal static Bitmap GetBitmapFromType(string stringType)
        {
            var cType = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(stringType, false))
                .FirstOrDefault(x => x != null);

            if (cType != null && _vsToolBoxIcons.TryGetValue(cType, out var image))
            {
                return image;
            }

            // The name-keyed table is tried only when the name resolved to a loaded type that is
            // not in the Type-keyed table.
            return cType != null && _vsCustomItemToolBoxIcons.TryGetValue(stringType, out image) ? image : null;
        }

        /// <summary>
        /// Icons for designer classes, keyed by full type name string rather than by Type.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> _vsCustomItemToolBoxIcons = new Dictionary<string, Bitmap>
        {
            { "GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText.FormattedTextDesigner", VSToolbox.DdrDesigner_Designers_FormattedText_FormattedTextDesigner },
            { "GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner", VSToolbox.DdrDesigner_Designers_ContentPlaceHolderDesigner },
            { "GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner", VSToolbox.DdrDesigner_Designers_BandedList_BandedListDesigner },
            { "GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.BarcodeDesigner", VSToolbox.DdrDesigner_Designers_Barcode_BarcodeDesigner },
            { "GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.TextInputDesigner", VSToolbox.DdrDesigner_Designers_InputField_TextInputDesigner},
            { "GrapeCity.ActiveReports.Dashboard.Design.BulletChartDesigner", VSToolbox.Dashboard_Design_BulletChartDesigner },
            { "GrapeCity.ActiveReports.Dashboard.Design.SparklineChartDesigner", VSToolbox.Dashboard_Design_SparklineChartDesigner }

        };

        // System DPI scale, resolved on first use from a DC with no window — works even before any form exists.
        private static readonly Lazy<double> _systemDpiScale = new Lazy<double>(() =>
        {
            // A zero window handle gives a device context for the whole screen, so no window is
            // needed.
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // 96 DPI is the baseline scale of 1.0, so 144 DPI yields 1.5. The Lazy computes
                // this once per process and keeps it, so later DPI changes are not picked up.
                return graphics.DpiX / 96d;
            }
        });

        // Cache of icons scaled for each (type name, pixel size) pair, so the resize runs once.
        private static readonly ConcurrentDictionary<(string TypeName, int Size), Bitmap> _scaledIcons =
            new ConcurrentDictionary<(string TypeName, int Size), Bitmap>();

        /// <summary>
        /// Defaults the icon scale to the lazily computed system DPI scale. The chained constructor
        /// does the service lookup and argument checks before this body runs.
        /// </summary>
        public ToolBoxServiceVS(IServiceProvider serviceProvider, Action onActivate)
            : this(serviceProvider, onActivate, () => _systemDpiScale.Value)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
        }

        /// <summary>
        /// Takes the scale as a function so each add reads the current value. Throws if the scale
        /// function or the provider is null, if called off the UI thread, or if the provider has no
        /// IVsToolbox service.
        /// </summary>
        internal ToolBoxServiceVS(IServiceProvider serviceProvider, Action onActivate, Func<double> dpiScale)
        {
            _onActivate = onActivate;
            _dpiScale = dpiScale ?? throw new ArgumentNullException(nameof(dpiScale));

            ThreadHelper.ThrowIfNotOnUIThread();

            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            // The 'as' cast turns a service of the wrong type into null, which Assumes.Present
            // then rejects.
            _toolbox = serviceProvider.GetService(typeof(SVsToolbox)) as IVsToolbox;
            Assumes.Present(_toolbox);
        }

        /// <summary>
        /// Adds one item under a tab, skipping names already recorded for that category, compared
        /// case-insensitively. For example, adding 'TextBox' after 'textbox' in the same category
        /// does nothing.
        /// </summary>
        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            if (toolboxItem == null)
            {
                throw new ArgumentNullException("toolboxItem");
            }
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            // Creates the category's name set on first use. The outer dictionary compares category
            // names case-sensitively, while names inside a set do not.
            if (!_namesCache.ContainsKey(category))
            {
                _namesCache[category] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            if (ContainsItem(category, toolboxItem.DisplayName))
            {
                return;
            }

            // Sets toolboxItem.Bitmap to the DPI-sized icon and OriginalBitmap to the unscaled
            // table image. The return value is that unscaled image, or null when the type has no
            // table icon.
            var bitmap = ApplyVsIcon(toolboxItem, _dpiScale.Invoke());

            var dataObject = new OleDataObject();
            dataObject.SetData(typeof(ToolboxItem), toolboxItem);

            // Recording the name here is what later lets RemoveCategory find and remove this item.
            _namesCache[category].Add(toolboxItem.DisplayName);

            IntPtr hbitmap = IntPtr.Zero;
            try
            {
                // AddItem takes an array; only element 0 describes this item.
                TBXITEMINFO[] info = new TBXITEMINFO[1];
                info[0].bstrText = toolboxItem.DisplayName;
                // Magenta is the transparent key both here and in CreateHBitmap16Bit, so magenta
                // pixels show as background.
                info[0].clrTransparent = (uint)ColorTranslator.ToWin32(Color.Magenta);
                // Preference order is the table icon, then the item's original bitmap, then its
                // current bitmap. If all three are null, the item is added with no image handle.
                Bitmap selectedBitmap = bitmap ?? toolboxItem.OriginalBitmap ?? toolboxItem.Bitmap;
                hbitmap = selectedBitmap != null ? ControlPaint.CreateHBitmap16Bit(selectedBitmap, Color.Magenta) : IntPtr.Zero;
                info[0].hBmp = hbitmap;
                info[0].dwFlags = (uint)__TBXITEMINFOFLAGS.TBXIF_DELETEITEM;

                ThreadHelper.ThrowIfNotOnUIThread(nameof(AddToolboxItem));
                ErrorHandler.ThrowOnFailure(_toolbox.AddItem(dataObject, info, category));
            }
            finally
            {
                // The HBITMAP is an unmanaged GDI object, so it is freed after AddItem returns,
                // whether the call succeeded or threw.
                if (hbitmap != IntPtr.Zero)
                {
                    DeleteObject(hbitmap);
                }
            }
            // Reached only when AddItem succeeded, since a failing HRESULT throws above.
            ErrorHandler.ThrowOnFailure(_toolbox.DataUsed());
        }

        /// <summary>
        /// Recognises only a WinForms DataObject. Any other serialized form, or one without a
        /// ToolboxItem, gives null, and the host is not used.
        /// </summary>
        public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
        {
            if (serializedObject is DataObject data)
            {
                return data.GetData(typeof(ToolboxItem)) as ToolboxItem;
            }
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty collection for a tab that does not exist.
        /// ContainsCategory throws for a null or empty name.
        /// </summary>
        public ToolboxItemCollection GetToolboxItems(string category)
        {
            if (!ContainsCategory(category))
            {
                return null;
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetToolboxItems));
            ErrorHandler.ThrowOnFailure(_toolbox.EnumItems(category, out var items));
            var list = new List<ToolboxItem>();
            uint celt;
            var rgelt = new IDataObject[1];
            // Next returns 0 while it yields an element. The loop ends on any other HRESULT, or
            // when zero elements come back.
            while ((items.Next(1, rgelt, out celt) == 0))
            {
                if (celt == (uint)0)
                {
                    break;
                }

                var oleData = new OleDataObject(rgelt[0]);
                // Entries that carry no ToolboxItem, such as those placed by other code, are
                // skipped without failing the enumeration.
                if (oleData.GetDataPresent(typeof(ToolboxItem)) && oleData.GetData(typeof(ToolboxItem)) is ToolboxItem item)
                {
                    list.Add(item);
                }
            }
            return new ToolboxItemCollection(list.ToArray());
        }

        /// <summary>
        /// Same test as DeserializeToolboxItem: true only for a WinForms DataObject holding a
        /// ToolboxItem.
        /// </summary>
        public bool IsToolboxItem(object serializedObject, IDesignerHost host) =>
            serializedObject is DataObject data && data.GetDataPresent(typeof(ToolboxItem));

        /// <summary>
        /// The host is not used; the selection comes from the single toolbox window.
        /// </summary>
        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetSelectedToolboxItem));
            return GetSelectedToolboxItem();
        }

        public ToolboxItem GetSelectedToolboxItem()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetSelectedToolboxItem));
            // The returned HRESULT is ignored. A null or non-DataObject result makes the method
            // return null.
            _toolbox.GetData(out var pDataObject);
            if (pDataObject is DataObject data)
            {
                return data.GetData(typeof(ToolboxItem)) as ToolboxItem;
            }
            return null;
        }

        public void Refresh()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(Refresh));
            _toolbox.UpdateToolboxUI();
        }

        public bool SetCursor()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetCursor));
            return _toolbox.SetCursor() == VSConstants.S_OK;
        }

        /// <summary>
        /// Tells the toolbox the selection was consumed, then runs the activation callback passed
        /// to the constructor, if any.
        /// </summary>
        public void SelectedToolboxItemUsed()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SelectedToolboxItemUsed));
            _toolbox.DataUsed();
            _onActivate?.Invoke();
        }

        /// <summary>
        /// The getter reports the active tab name. The setter only selects existing tabs:
        /// ContainsCategory throws ArgumentNullException for null or empty, and an unknown tab
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public string SelectedCategory
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(SelectedCategory));
                _toolbox.GetTab(out var categoryName);
                return categoryName;
            }
            set
            {
                if (!ContainsCategory(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                ThreadHelper.ThrowIfNotOnUIThread(nameof(SelectedCategory));
                _toolbox.SelectTab(value);
            }
        }

        /// <summary>
        /// The members below that throw NotSupportedException are parts of IToolboxService not
        /// provided here. Callers must use the category-taking and host-taking overloads above.
        /// </summary>
        public void AddCreator(ToolboxItemCreatorCallback creator, string format) => throw new NotSupportedException();

        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) =>
            throw new NotSupportedException();

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) => throw new NotSupportedException();

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) =>
            throw new NotSupportedException();

        public void AddToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();

        public ToolboxItemCollection GetToolboxItems() => throw new NotSupportedException();

        public ToolboxItem DeserializeToolboxItem(object serializedObject) => throw new NotSupportedException();

        public ToolboxItemCollection GetToolboxItems(IDesignerHost host) => throw new NotSupportedException();

        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) =>
            throw new NotSupportedException();

        public bool IsSupported(object serializedObject, IDesignerHost host) => throw new NotSupportedException();

        public bool IsSupported(object serializedObject, System.Collections.ICollection filterAttributes) =>
            throw new NotSupportedException();

        public void RemoveCreator(string format) => throw new NotSupportedException();

        public void RemoveCreator(string format, IDesignerHost host) => throw new NotSupportedException();

        public void RemoveToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();

        public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
        {
        }

        public object SerializeToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();

        public void SetSelectedToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();

        public bool IsToolboxItem(object serializedObject) => throw new NotSupportedException();

        /// <summary>
        /// Enumerates all tab names afresh on every access. Each ContainsCategory call therefore
        /// walks the whole tab list.
        /// </summary>
        public CategoryNameCollection CategoryNames
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(CategoryNames));
                ErrorHandler.ThrowOnFailure(_toolbox.EnumTabs(out var items));
                var list = new List<string>();
                uint celt;
                var rgelt = new string[1];
                while ((items.Next(1, rgelt, out celt) == 0))
                {
                    if (celt == (uint)0)
                    {
                        break;
                    }

                    list.Add(rgelt[0]);
                }
                return new CategoryNameCollection(list.ToArray());
            }
        }

        /// <summary>
        /// Answers only from the in-memory name sets, so items added under the same tab by other
        /// code are not seen. Name matching is case-insensitive.
        /// </summary>
        private bool ContainsItem(string category, string name) =>
            _namesCache.TryGetValue(category, out var names) && names.Contains(name);

        /// <summary>
        /// Exact, case-sensitive match against the current tab names, so 'Reports' does not match
        /// 'reports'. A null or empty name throws before any toolbox call is made.
        /// </summary>
        private bool ContainsCategory(string category)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ContainsCategory));
            if (string.IsNullOrEmpty(category))
            {
                throw new ArgumentNullException("category");
            }
            return CategoryNames.Cast<string>().Any(s => s == category);
        }

        /// <summary>
        /// Removes only the items this service recorded by name, and removes the tab only when
        /// nothing is left in it.
        /// </summary>
        internal void RemoveCategory(string category)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(RemoveCategory));
            if (ContainsCategory(category))
            {
                if (_namesCache.TryGetValue(category, out var ownNames))
                {
                    RemoveOwnItems(category, ownNames);
                }
                if (!HasItems(category)) // the whole category may be removed only when every item of it is ours
                {
                    _toolbox.RemoveTab(category);
                }
            }
            // The set is cleared even when the tab no longer exists, so later AddToolboxItem calls
            // for this category start with no recorded names.
            _namesCache.Remove(category);
        }

        // True if the toolbox tab still holds at least one item.
        private bool HasItems(string category)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(HasItems));
            ErrorHandler.ThrowOnFailure(_toolbox.EnumItems(category, out var items));
            var rgelt = new IDataObject[1];
            // Asks for a single element; success with a non-zero count means at least one item
            // remains.
            return items.Next(1, rgelt, out var celt) == 0 && celt != 0;
        }

        /// <summary>
        /// Walks the tab and asks the toolbox to remove each item whose display name is in
        /// ownNames. The set's case-insensitive comparer applies, so a recorded 'Label' also
        /// matches an item named 'label'.
        /// </summary>
        private void RemoveOwnItems(string category, HashSet<string> ownNames)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(RemoveOwnItems));
            ErrorHandler.ThrowOnFailure(_toolbox.EnumItems(category, out var items));
            uint celt;
            var rgelt = new IDataObject[1];
            while ((items.Next(1, rgelt, out celt) == 0))
            {
                if (celt == (uint)0)
                {
                    break;
                }

                var oleData = new OleDataObject(rgelt[0]);
                if (oleData.GetDataPresent(typeof(ToolboxItem))
                    && oleData.GetData(typeof(ToolboxItem)) is ToolboxItem item
                    && ownNames.Contains(item.DisplayName))
                {
                    _toolbox.RemoveItem(rgelt[0]);
                }
            }
        }

        // Replace the item's icon with the matching toolbox image, scaled to the current DPI.
        internal static Bitmap ApplyVsIcon(ToolboxItem toolboxItem, double dpiScale)
        {
            // With no table icon the method returns null and leaves the item's bitmaps untouched.
            var vsBitmap = GetBitmapFromType(toolboxItem.TypeName);
            if (vsBitmap == null)
            {
                return null;
            }

            // The image must reach 16*scale physical pixels.
            var expectedPixels = Math.Max(1, (int)Math.Round(LogicalIconSize * dpiScale));

            // OriginalBitmap receives the shared, unscaled table image itself.
            toolboxItem.OriginalBitmap = vsBitmap;
            // The cache key uses the rounded pixel size, so scales that round alike share one
            // bitmap. For example, 1.5 and 1.52 both give 24 pixels and reuse whichever was built
            // first. Every item of one type at one size gets the same Bitmap instance.
            toolboxItem.Bitmap = _scaledIcons.GetOrAdd((toolboxItem.TypeName, expectedPixels), _ => ScaleIcon(vsBitmap, dpiScale));
            return vsBitmap;
        }

        /// <summary>
        /// Builds a DPI-sized copy of a table icon with magenta made transparent. At scale 2.5 the
        /// target is 40, floor(2.5)=2 and 40/16=2, so sourceCap is 32: a 16-pixel icon is doubled
        /// to 32 by nearest neighbour, then bicubic-resized to 40. At 1.5 sourceCap stays 16, so
        /// only a bicubic step to 24 runs. At 0.5 the Math.Max keeps sourceCap at 16, and the icon
        /// shrinks to 8.
        /// </summary>
        internal static Bitmap ScaleIcon(Bitmap logicalBitmap, double dpiScale)
        {
            // Uses the same rounding as ApplyVsIcon, so the result matches the cache key size.
            // Math.Max keeps at least one pixel for tiny scales.
            var expectedPixels = Math.Max(1, (int)Math.Round(LogicalIconSize * dpiScale));

            // Point sampling up to a whole multiple of the logical size, then bicubic to the exact target.
            var sourceCap = LogicalIconSize * Math.Max(1, Math.Min((int)Math.Floor(dpiScale), expectedPixels / LogicalIconSize));
            // Copies the input, so MakeTransparent and the disposal inside Resize affect only this
            // copy and never the shared table bitmap.
            var bitmap = new Bitmap(logicalBitmap);

            bitmap.MakeTransparent(Color.Magenta);

            // The size checks look at Width only, and every Resize output is square.
            if (bitmap.Width != sourceCap)
            {
                bitmap = Resize(bitmap, sourceCap, InterpolationMode.NearestNeighbor);
            }

            if (bitmap.Width != expectedPixels)
            {
                bitmap = Resize(bitmap, expectedPixels, InterpolationMode.HighQualityBicubic);
            }

            return bitmap;
        }

        /// <summary>
        /// Draws the source into a new square 32-bit ARGB bitmap of the given size and disposes the
        /// source. Callers must pass a bitmap they own and use the returned one from then on.
        /// </summary>
        private static Bitmap Resize(Bitmap source, int size, InterpolationMode mode)
        {
            var bitmap = new Bitmap(size, size, PixelFormat.Format32bppArgb);
            using (source)
            using (var graphics = Graphics.FromImage(bitmap))
            using (var attributes = new ImageAttributes())
            {
                // Mirrored tiling gives samples at the edges real neighbouring pixels, so
                // filtering does not blend empty fringes into the border.
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                graphics.InterpolationMode = mode;

                // Centered sampling keeps source and target pixel grids aligned.
                graphics.PixelOffsetMode = PixelOffsetMode.Half;
                // The whole source rectangle is stretched onto the square target, so a non-square
                // source would be distorted.
                graphics.DrawImage(source, new Rectangle(0, 0, size, size), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
            }
            return bitmap;
        }

        /// <summary>
        /// Frees the GDI bitmap handle created for AddItem.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
