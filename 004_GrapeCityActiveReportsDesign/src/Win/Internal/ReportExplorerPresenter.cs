/*
 * Builds and keeps up to date the explorer tree beside a section-report designer. The tree has a
 * structure root with one node per section and its controls, a fields root split into bound and
 * calculated fields, a parameters root and a settings root. Assigning ReportDesigner or Report
 * rebuilds the roots through CreateRoots and hooks report, selection, rename and transaction
 * events, so later edits touch only the affected branch. Tree selection is pushed to the
 * designer's selection service, and Delete, Insert and context-menu commands run inside designer
 * transactions. Bound fields load in the background, and section and control events raised during
 * an open transaction are queued until the host closes it.
 */
using CommonCommandImages = GrapeCity.ActiveReports.Design.Win.Internal.CommandIcons;
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.ComponentModel;
using System.Diagnostics;

using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms;

    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
    using GrapeCity.ActiveReports.Document.Section;
    using ExplorerTreeBase = GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerBase;
    using ExplorerItem = GrapeCity.ActiveReports.Design.Win.Internal.ITreeNode;
    using ExplorerItem2 = GrapeCity.ActiveReports.Design.Win.Internal.ExplorerNode;

	internal class ReportExplorerPresenter : ExplorerTreeBase
	{
		/// <summary>
		/// Icon cache filled once by InitImages at the DPI-scaled size, then read only through the
		/// virtual accessors below.
		/// </summary>
		private Image cmdReportImage;
		private Image cmdSectionDetail;
		private Image cmdSectionFooter;
		private Image cmdSectionHeader;
		private Image cmdControl;
		private Image cmdFields;
		private Image cmdCalculatedFields;
		private Image cmdParameters;
		private Image cmdProperties;
		private Image cmdXmlAttribute;
		private Image cmdXmlNode;
		private Image cmdXmlArrow;

		/// <summary>
		/// Virtual so a subclass can swap icons; the bound-fields root, each bound field and the
		/// fields root all share the same cached image by default.
		/// </summary>
		protected virtual Image CmdReportImage => this.cmdReportImage;
		protected virtual Image CmdDetailImage => this.cmdSectionDetail;
		protected virtual Image CmdPageHeaderImage => this.cmdSectionHeader;
		protected virtual Image CmdPageFooterImage => this.cmdSectionFooter;
		protected virtual Image CmdControlImage => this.cmdControl;
		protected virtual Image CmdFieldsImage => this.cmdFields;
		protected virtual Image CmdBoundFieldsImage => this.cmdFields;
		protected virtual Image CmdCalculatedFieldsImage => this.cmdCalculatedFields;
		protected virtual Image CmdBoundFieldImage => this.cmdFields;
		protected virtual Image CmdCalculatedFieldImage => this.cmdCalculatedFields;
		protected virtual Image CmdParametersImage => this.cmdParameters;
		protected virtual Image CmdPropertiesImage => this.cmdProperties;
		protected virtual Image CmdXmlAttributeImage => this.cmdXmlAttribute;
		protected virtual Image CmdXmlNodeImage => this.cmdXmlNode;
		protected virtual Image CmdXmlArrowImage => this.cmdXmlArrow;

		/// <summary>
		/// Logical icon size at 96 DPI; the constructor rescales it before any image is fetched.
		/// </summary>
		private int _iconSize = 16;

		/// <summary>
		/// The root nodes are created once and reused for every report that is assigned; only their
		/// Children, Label and, for the structure root, Tag change afterwards. The bound-fields
		/// root is also the lock object shared by OnBoundedFieldsModified and OnFieldsReady.
		/// </summary>
		private readonly ExplorerItem2 _boundFieldsRoot;
		private readonly ExplorerItem2 _calculatedFieldsRoot;
		private readonly ExplorerItem2 _structureRoot;
		private readonly ExplorerItem2 _fieldsRoot;
		private readonly ExplorerItem2 _settingsRoot;
		private readonly ExplorerItem2 _parametersRoot;
		private readonly BackgroundFieldGrabber _asyncFieldGrabber = new BackgroundFieldGrabber();
		/// <summary>
		/// Set in the finally block of OnFieldsReady, so a waiter is released on every exit path,
		/// including early returns and errors.
		/// </summary>
		internal readonly ManualResetEvent FOR_TEST_ONLY_AsyncDbFieldsReadySignal = new ManualResetEvent(false);

		/// <summary>
		/// The current background field-load task; each call to OnBoundedFieldsModified replaces
		/// it, and OnFieldsReady reads its result, error or aborted state.
		/// </summary>
		private FieldLoadTask _asyncFieldInfo;

		private System.ComponentModel.Design.IComponentChangeService _componentChangeService;

		private SectionReportProxy _report;
		private Designer _reportDesigner;
		private readonly Control _owner;
		private CredentialsService _credentialsService;
		private readonly IUIThreadInvokerFactory _factory;
		/// <summary>
		/// Counts how many times OnBoundedFieldsModified started a field reload.
		/// </summary>
		public int FOR_TESTS_ONLY_DataSetWrappingCount;

		public ReportExplorerPresenter(Control owner, CredentialsService credentialsService, IUIThreadInvokerFactory factory)
		{
			this._owner = owner;
			// Scales the 16-pixel base by the owner's horizontal DPI over 96, e.g. 16 * 144 / 96 =
			// 24 pixels on a 144 DPI screen.
			this._iconSize = (int)(_iconSize * DpiScaler.GetDpiX(owner) / 96);
			// Must run after the size is scaled and before the roots below are created, because
			// each root takes its image from the cache.
			this.InitImages();
			this._credentialsService = credentialsService;
			this._factory = factory;
			this._boundFieldsRoot = this.CreateExplorerItem(CommonResources.BoundFields, NoItems, RootTag.BoundFields, false, this.CmdBoundFieldsImage, true);
			this._calculatedFieldsRoot = this.CreateExplorerItem(CommonResources.CalculatedFields, NoItems, RootTag.CalculatedFields, false, this.CmdCalculatedFieldsImage, true);
			// The fields root always holds exactly the bound-fields and calculated-fields roots as
			// children; CreateRoots reassigns the same pair.
			this._fieldsRoot = this.CreateExplorerItem(CommonResources.Fields, new ExplorerItem2[]{ this._boundFieldsRoot, this._calculatedFieldsRoot }, RootTag.Fields, false, this.CmdFieldsImage, true);
			this._structureRoot = this.CreateExplorerItem(CommonResources.ReportTitle, NoItems, RootTag.Structure, false, this.CmdReportImage, true);
			this._structureRoot.AutoExpand = true;
			this._settingsRoot = this.CreateExplorerItem(CommonResources.ReportSettings, NoItems, RootTag.Settings, false, this.CmdPropertiesImage, true);
			this._parametersRoot = this.CreateExplorerItem(CommonResources.Parameters, NoItems, RootTag.Parameters, false, this.CmdParametersImage, true);

			// Placeholder order for the roots until a report is assigned; the Report setter then
			// replaces it with the result of CreateRoots.
			this.Roots = new ExplorerItem2[]{ this._structureRoot, this._fieldsRoot, this._parametersRoot, this._settingsRoot };
		}

		private void InitImages()
		{
			cmdReportImage = ExplorerIconSet.CmdARReport.GetNearestImage(_iconSize);
			cmdSectionDetail = ExplorerIconSet.CmdSectionDetail.GetNearestImage(_iconSize);
			cmdSectionFooter = ExplorerIconSet.CmdSectionFooter.GetNearestImage(_iconSize);
			cmdSectionHeader = ExplorerIconSet.CmdSectionHeader.GetNearestImage(_iconSize);
			cmdControl = ExplorerIconSet.ArControlNode.GetNearestImage(_iconSize);
			cmdFields = ExplorerIconSet.ArFieldsNode.GetNearestImage(_iconSize);
			cmdCalculatedFields = ExplorerIconSet.CmdCalculatedFields.GetNearestImage(_iconSize);
			cmdParameters = ExplorerIconSet.ArParametersNode.GetNearestImage(_iconSize);
			cmdProperties = ExplorerIconSet.CmdARProperties.GetNearestImage(_iconSize);
			cmdXmlAttribute = ExplorerIconSet.ArXmlAttributeFieldNode.GetNearestImage(_iconSize);
			cmdXmlNode = ExplorerIconSet.ArXmlFieldNode.GetNearestImage(_iconSize);
			cmdXmlArrow = ExplorerIconSet.ArXmlArrowNode.GetNearestImage(_iconSize);
		}

		/// <summary>
		/// Tags of the fixed root nodes; they let SelectedItem and OnNodesVisibilityChanged tell a
		/// root apart from an item whose tag is a report component.
		/// </summary>
		protected enum RootTag
		{
			Structure,
			Fields,
			Parameters,
			Settings,
			BoundFields,
			CalculatedFields,
		}

		public override ExplorerItem SelectedItem
		{
			get
			{
				return this._selectedItem;
			}
			set
			{
				if(this._selectedItem == value)
					return;

				// Only roots are expected to have no parent; the assert catches a parentless node
				// that was never registered as a root.
				if(value != null && value.Parent == null)
				{
					Debug.Assert(this.Roots.Contains(value), "A root node without a parent");
				}

				this._selectedItem = value;
				object primarySelection = null;
				if(this._selectedItem != null)
				{
					object tag = this._selectedItem.Tag;
					// Root nodes and untagged nodes leave the designer selection empty. Field tags
					// pass only for items under the calculated-fields root; bound-field items
					// carry Field objects built in CreateExplorerItemForField and so select
					// nothing.
					if(tag != null && !(tag is RootTag))
					{
						// for CalculatedFields we select nothing
						if(tag.GetType().InheritsFrom(typeof(GrapeCity.ActiveReports.Data.Field)) == false ||
							this._calculatedFieldsRoot.Children.Contains(this._selectedItem))
						{
							primarySelection = tag;
						}
					}
				}
				if(this.SelectionService != null)
				{
					// The handler is detached while the selection is pushed, so this change does
					// not come back through ComponentSelectionChanged, and is reattached right
					// after.
					this.SelectionService.SelectionChanged -= ComponentSelectionChanged;
					var sectionReport = primarySelection as GrapeCity.ActiveReports.SectionReport;
					// A disposed report is not handed to the selection service; a null primary
					// selection clears the selection instead.
					if(sectionReport == null || !sectionReport.IsDisposed)
						this.SelectionService.SetSelectedComponents(primarySelection != null ? new object[] { primarySelection } : null);
					this.SelectionService.SelectionChanged += ComponentSelectionChanged;
				}

				RaiseSelectionChangedEvent();
			}
		}

		/// <summary>
		/// Only the settings root reacts. The dialog is shown through the host's IUIService when
		/// one is available, otherwise modally over the owner control.
		/// </summary>
		public override void ProcessDoubleClick(ExplorerItem item)
		{
			if(this._report == null || this._report.Site == null)
				return;
			if(item == this._settingsRoot)
			{
				IUIService uiSvc = this._report.Site.GetService(typeof(IUIService)) as IUIService;
				var reportSettingsDialog = new ReportSettingsDlg((GrapeCity.ActiveReports.SectionReport)this._report.Component);
				if(uiSvc != null)
					uiSvc.ShowDialog(reportSettingsDialog);
				else
					reportSettingsDialog.ShowDialog(this._owner);
			}
		}

		public override void ProcessMouseClick(ExplorerItem item)
		{
		}

		/// <summary>
		/// Nothing is shown when the report is not sited or the item has no commands, which is
		/// signalled by GetContextMenuItemsFor returning null.
		/// </summary>
		public override void ProcessContextMenu(ExplorerItem item, Point screenMouseCoords)
		{
			if(this._report == null || this._report.Site == null)
				return;

			ToolStripMenuItem[] items = this.GetContextMenuItemsFor(item);
			if(items == null)
				return;

			var menu = new ContextMenuStrip();
			menu.Renderer = ColorableToolStrip.Instance;
			menu.Font = DefaultFontFactory.ApplicationDefaultFont;
			menu.Items.AddRange(items);
			menu.Show(screenMouseCoords);
		}

		/// <summary>
		/// Delete, Insert and Enter map to DeleteItem, InsertItem and ProcessDoubleClick; each
		/// target applies its own checks on which items it accepts.
		/// </summary>
		public override void ProcessKeyDown(Keys key)
		{
			if (_report == null || _report.Site == null)
			{
				return;
			}

			if (this._selectedItem == null)
			{
				return;
			}

			if (key == Keys.Delete)
			{
				this.DeleteItem(this._selectedItem);
			}

			if (key == Keys.Insert)
			{
				this.InsertItem(this._selectedItem);
			}

			if (key == Keys.Enter)
			{
				this.ProcessDoubleClick(this._selectedItem);
			}
		}

		/// <summary>
		/// Returns the commands available for an item, or null when it has none, such as sections,
		/// bound fields and the structure and fields roots.
		/// </summary>
		private ToolStripMenuItem[] GetContextMenuItemsFor(ExplorerItem item)
		{
			if(item == this._settingsRoot)
			{
				return new ToolStripMenuItem[]
				{
					new ToolStripMenuItem(CommonResources.ExplorerTreeViewShow, this.CmdPropertiesImage, (a, b) => this.ProcessDoubleClick(item))
				};
			}
			// && binds tighter than ||, so the calculated-fields root always gets Add, while the
			// parameters root gets it only when parameter nodes are enabled.
			if(item == this._calculatedFieldsRoot || item == this._parametersRoot && this.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
			{
				return new ToolStripMenuItem[]
				{
					new ToolStripMenuItem(
						CommonResources.ExplorerTreeViewAdd,
						CommonCommandImages.CmdCommonAdd.GetNearestImage(16 * _owner.DeviceDpi / 96),
						(a, b) => this.InsertItem(item))
				};
			}
			// Delete is offered for controls, for parameters when parameter nodes are enabled, and
			// for calculated fields; bound fields fall through to null.
			if(item.Tag.GetType().InheritsFrom(typeof(ARControl)) ||
				(item.Tag.GetType().InheritsFrom(typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter)) && this.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters)) ||
				(item.Tag.GetType().InheritsFrom(typeof(GrapeCity.ActiveReports.Data.Field)) && this._calculatedFieldsRoot.Children.Contains(item)))
			{
				return new ToolStripMenuItem[]
				{
					new ToolStripMenuItem(
						CommonResources.ExplorerTreeViewDelete,
						CommonCommandImages.CmdCommonDelete.GetNearestImage(16 * _owner.DeviceDpi / 96),
						(a, b) => this.DeleteItem(item))
				};
			}

			return null;
		}

		/// <summary>
		/// Builds the drag payload: a one-string list holding either the field name or "param:"
		/// followed by the parameter label, e.g. "param:Year". It is wrapped in a DataObject under
		/// a fixed format name that a drop target must ask for.
		/// </summary>
		public override object GetItemDragnDropValue(ExplorerItem item)
		{
			var valueList = new System.Collections.ArrayList();
			if(item.Tag.GetType().InheritsFrom(typeof(GrapeCity.ActiveReports.Data.Field)))
			{
				GrapeCity.ActiveReports.Data.Field field = null;
				// The field name is read from the tag through GetPropertyValue.
				valueList.Add(item.Tag.GetPropertyValue<GrapeCity.ActiveReports.Data.Field, string>( _ => field.Name));
			}
			else if(item.Tag.GetType().InheritsFrom(typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter)))
			{
				valueList.Add(string.Format("param:{0}", item.Label));
			}
			else
			{
				// Any other tag fails loudly; only field and parameter items are built as
				// draggable by WrapField, WrapParameter and CreateExplorerItemForField.
				throw new ArgumentException(item.Tag + " doesn't support drag'n'drop");
			}

			return new DataObject("{FCED4213-77BB-42ec-8358-0482CEDDA500}", valueList);
		}

		public override IServiceProvider ServiceProvider
		{
			get;
			protected set;
		}

		/// <summary>
		/// Sections are ignored. The parameters root adds a parameter only when parameter nodes are
		/// enabled, and the calculated-fields root adds a calculated field; each runs in a
		/// transaction that reports the matching report property as changed.
		/// </summary>
		protected void InsertItem(ExplorerItem item)
		{
			if(item.Tag.GetType().InheritsFrom(typeof(Section)))
				return;
			if(this.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) && item == this._parametersRoot)
			{
				this.ExecuteInTransaction(host => this._report.CreateParameter(host), "Parameters", CommonResources.AddParameter);
			}
			if (item == this._calculatedFieldsRoot)
			{
				this.ExecuteInTransaction(host => this._report.CreateCalculatedField(host), "CalculatedFields", CommonResources.AddFields);
			}
		}

		/// <summary>
		/// Checks run in order: sections, roots, and parameters while parameter nodes are disabled
		/// are refused before the user is asked. Confirmation comes only after those checks, and
		/// the branch taken then depends on which root owns the item.
		/// </summary>
		protected void DeleteItem(ExplorerItem item)
		{
			if(item.Tag.GetType().InheritsFrom(typeof(Section)))
				return;
			if(this.Roots.Contains(item))
				return;
			if(item.Tag.GetType().InheritsFrom(typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter)) && !this.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
				return;

			if(DeletePrompt.CheckIfUserCancelledDeletion(this._owner, new[] { item.Label }))
				return;
			if(this.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) && this._parametersRoot.Children.Contains(item))
			{
				this.ExecuteInTransaction(host => this._report.RemoveParameter((System.ComponentModel.IComponent)item.Tag, host), "Parameters", CommonResources.RemoveParameter);
			}
			else if (this._calculatedFieldsRoot.Children.Contains(item))
			{
				this.ExecuteInTransaction(host => this._report.RemoveCalculatedField((System.ComponentModel.IComponent)item.Tag, host), "CalculatedFields", CommonResources.DeleteFields);
			}
			else if(item.Tag.GetType().InheritsFrom(typeof(ARControl)))
			{
				// The control is looked up among the report's sections; when no section holds it
				// nothing is deleted.
				SectionAdapter section = this._report.FindSection((System.ComponentModel.IComponent)item.Tag);
				if(section == null)
					return;

				// Unlike parameters and fields, the transaction targets the owning section's
				// component rather than the report.
				ExecuteInTransaction(section.Component, host =>
				{
					var designer = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
					bool canContinue = true;

					if (designer != null)
					{
						// The designer service may veto the delete by clearing canContinue; when
						// no designer service is present the delete always goes ahead.
						designer.OnLayoutChanging(LayoutChangeType.ControlDelete, SelectionType.Control, new ReportControlWrapper((System.ComponentModel.IComponent) item.Tag).Name,
							null, null, null, null, ref canContinue);
					}

					if(!canContinue)
						return;

					// After removal the owning section becomes the only selection, so the removed
					// control is no longer selected.
					section.RemoveControl((System.ComponentModel.IComponent)item.Tag, host);

					if(this.SelectionService != null)
						this.SelectionService.SetSelectedComponents(new object[] { section.Component }, SelectionTypes.Replace);

					if (designer != null)
					{
						designer.OnLayoutChanged(LayoutChangeType.ControlDelete);
					}
				}, "Controls", CommonResources.DeleteControl);
			}
		}

		/// <summary>
		/// Returns true whenever the report, its host or the inheritance service is missing, so
		/// everything is shown in that case; otherwise only components with
		/// InheritanceLevel.NotInherited pass.
		/// </summary>
		private bool IsNotInherited(System.ComponentModel.IComponent component)
		{
			if (_report == null || _report.Site == null)
				return true;
			var host = _report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
				return true;
			var inheritanceService = host.GetService(typeof(IInheritanceService)) as IInheritanceService;
			if(inheritanceService == null)
				return true;
			var inheritanceAttribute = inheritanceService.GetInheritanceAttribute(component);
			return inheritanceAttribute.InheritanceLevel == InheritanceLevel.NotInherited;
		}

		/// <summary>
		/// A null image falls back to the generic control icon.
		/// </summary>
		private ExplorerItem WrapControl(ArControlWrapper control, Image image = null)
		{
			if(image == null)
				image = CmdControlImage;
			return this.CreateExplorerItem(control.Name, NoItems, control.Component, false, image, true);
		}

		/// <summary>
		/// An empty list returns before the toolbox lookup. Otherwise one image resolver is built
		/// per call and shared by every control, inherited controls are skipped, and a type without
		/// a toolbox image gets the generic icon.
		/// </summary>
		private IEnumerable<ExplorerItem> WrapControls(IList<ArControlWrapper> controls)
		{
			if(controls.Count == 0)
				return Enumerable.Empty<ExplorerItem>();
			var imageResolver = GetTypeImageResolver();
			return controls.Where(c => IsNotInherited(c.Component)).Select(control => WrapControl(control, imageResolver.Invoke(control.Component.GetType())));
		}

		/// <summary>
		/// Reads the toolbox tab holding the report controls, or returns null when there is no
		/// toolbox service, the tab yields nothing, or the service does not implement
		/// GetToolboxItems.
		/// </summary>
		private static IEnumerable<ToolboxItem> TryGetToolboxItems(IDesignerHost designerHost)
		{
			if (!(designerHost?.GetService(typeof(IToolboxService)) is IToolboxService toolboxService))
			{
				return null;
			}

			string name;
			// The version-formatted tab name is used when either package service is present;
			// otherwise the end-user designer tab name is used.
			if (designerHost?.GetService(typeof(IPackageService)) is IPackageService
			    || designerHost?.GetService(typeof(ICodeDomPackageService)) is ICodeDomPackageService)
			{
				name = string.Format(CommonResources.ActiveReportsTabName, ProductInfo.MajorVersion);
			}
			else
			{
				name = CommonResources.ActiveReportsTabNameEud;
			}

			try
			{
				return toolboxService.GetToolboxItems(name)?.Cast<ToolboxItem>();
			}
			catch (NotImplementedException)
			{
				// Some toolbox service implementations don't support toolbox items and throw a NotImplementedException
				// https://learn.microsoft.com/en-us/dotnet/api/system.drawing.design.itoolboxservice.gettoolboxitems?view=netframework-4.8
				return null;
			}

		}

		/// <summary>
		/// Maps a control type to its toolbox bitmap; when no toolbox items are available every
		/// type resolves to null, so the default control icon is used.
		/// </summary>
		private Func<Type, Image> GetTypeImageResolver()
		{
			var toolboxItems = TryGetToolboxItems(this.DesignerHost);
			if (toolboxItems == null)
			{
				return _ => null;
			}

			// Keeps section-model items whose assembly has the same major and minor version as
			// this assembly, newest version first.
			var filteredToolboxItems = toolboxItems
				.Where(item => item.TypeName.StartsWith("GrapeCity.ActiveReports.SectionReportModel") 
				               && item.AssemblyName?.Version?.Major == MajorVersion
				               && item.AssemblyName?.Version.Minor == MinorVersion)
				.OrderByDescending(item => item.AssemblyName.Version);

			var typeImages = new Dictionary<string, Bitmap>();
			foreach (var item in filteredToolboxItems)
			{
				// Because items are sorted newest first, the first entry per type name wins, e.g.
				// of two matching versions of one control the higher build supplies the bitmap.
				if (!typeImages.ContainsKey(item.TypeName))
				{
					typeImages.Add(item.TypeName, ToolboxItemInfo.GetBitmapFromTypeName(item.TypeName));
				}
			}
			// Lookup is by the type's full name; unknown types yield null.
			return type => typeImages.TryGetValue(type.FullName, out Bitmap image) ? image : null;
		}

		/// <summary>
		/// Page, report and group headers get the header icon, the matching footers get the footer
		/// icon, and every other section type gets the detail icon.
		/// </summary>
		private ExplorerItem WrapSection(SectionAdapter section)
		{
			if(section.Type == SectionType.PageHeader || section.Type == SectionType.ReportHeader || section.Type == SectionType.GroupHeader)
				return this.CreateExplorerItem(section.Name, this.WrapControls(section.Controls).ToArray(), section.Component, false, this.CmdPageHeaderImage, true);
			if(section.Type == SectionType.PageFooter || section.Type == SectionType.ReportFooter || section.Type == SectionType.GroupFooter)
				return this.CreateExplorerItem(section.Name, this.WrapControls(section.Controls).ToArray(), section.Component, false, this.CmdPageFooterImage, true);
			return this.CreateExplorerItem(section.Name, this.WrapControls(section.Controls).ToArray(), section.Component, false, this.CmdDetailImage, true);
		}

		/// <summary>
		/// A null list yields no nodes; inherited sections are skipped.
		/// </summary>
		private IEnumerable<ExplorerItem> WrapSections(IList<SectionAdapter> sections)
		{
			if(sections == null)
				return new ExplorerItem[0];
			return sections.Where(s => IsNotInherited(s.Component)).Select(section => this.WrapSection(section));
		}

		private ExplorerItem WrapField(FieldAdapter field, bool isCalculated)
		{
			// Field items are draggable; isCalculated only chooses the icon.
			return this.CreateExplorerItem(field.Name, NoItems, field.Component, true, isCalculated ? this.CmdCalculatedFieldImage : this.CmdBoundFieldImage, true);
		}

		private IEnumerable<ExplorerItem> WrapFields(IList<FieldAdapter> fields, bool isCalculated)
		{
			if(fields == null)
				return new ExplorerItem[0];

			return fields.Select(field => this.WrapField(field, isCalculated));
		}

		private ExplorerItem WrapParameter(ParameterAdapter parameter)
		{
			return this.CreateExplorerItem(parameter.Key, NoItems, parameter.Component, true, this.CmdParametersImage, true);
		}

		/// <summary>
		/// Parameters flagged QueryCreated are left out of the tree; the others are labelled with
		/// their Key.
		/// </summary>
		private IEnumerable<ExplorerItem> WrapParameters(IList<ParameterAdapter> parameters)
		{
			return parameters.Where(p => !p.QueryCreated).Select(parameter => this.WrapParameter(parameter));
		}

		/// <summary>
		/// The setter detaches everything from the old report and drops queued updates that belong
		/// to it. It then rebuilds the roots, reattaches handlers, and syncs the selected item by
		/// writing the field directly, so no selection change is pushed back to the designer,
		/// before Refresh.
		/// </summary>
		public SectionReportProxy Report
		{
			get
			{
				return this._report;
			}
			set
			{
				if(this._report != null)
				{
					this.UnsubscribeFromReportChanges(this._report);
					this.UnsubscribeFromDesignerHostEvents();
				}

				this.ClearUpdateActionsQueue();

				this._report = value;
				this._structureRoot.Tag = value != null ? value.Component : null;

				if(this._report == null)
				{
					this.Roots = NoItems;
				}
				else
				{
					this.Roots = this.CreateRoots().ToArray();
					this.SubscribeToReportChanges(this._report);
					this.SubscribeToDesignerHostEvents();
					if(this.SelectionService != null)
					{
						this._selectedItem = this.FindElementByTag(this.SelectionService.PrimarySelection);
					}
				}

				this.Refresh();
			}
		}

		/// <summary>
		/// Lazily yields the visible roots and, as a side effect, rebuilds their children and
		/// starts a bound-field reload; callers enumerate it with ToArray so those effects run.
		/// When contents are hidden it yields nothing.
		/// </summary>
		private IEnumerable<ExplorerItem> CreateRoots()
		{
			if(this.ContentsVisible)
			{
				this._structureRoot.Children = this.WrapSections(this._report.Sections).ToArray();
				yield return this._structureRoot;

				if(this.VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
				{
					this._fieldsRoot.Children = new[] { this._boundFieldsRoot, this._calculatedFieldsRoot };
					// Resets the bound-fields branch to its loading state and starts the
					// background load that OnFieldsReady completes.
					this.OnBoundedFieldsModified();

					this._calculatedFieldsRoot.Children = this.WrapFields(this._report.CalculatedFields, true).ToArray();

					yield return this._fieldsRoot;
				}

				if(this.VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
				{
					this._parametersRoot.Children = this.WrapParameters(this._report.Parameters).ToArray();
					yield return this._parametersRoot;
				}

				// The settings root appears only when the report component really is a
				// SectionReport, since ReportSettingsDlg needs one.
				if(this.VisibleNodes.HasFlag(ReportExplorerNodes.Settings) && this._report.Component is GrapeCity.ActiveReports.SectionReport)
				{
					yield return this._settingsRoot;
				}
			}
		}

		/// <summary>
		/// Finds the renamed component anywhere in the tree by its tag and updates the label only;
		/// children stay as they are.
		/// </summary>
		private void OnComponentChangeServiceComponentRename(object sender, ComponentRenameEventArgs e)
		{
			var renamedItem = ExplorerTreeBase.BreadthFirstFind(this.Roots, e.Component);
			if (renamedItem != null)
			{
				renamedItem.Label = e.NewName;
			}
		}

		/// <summary>
		/// Attaches report-level events, then the selection and rename services from the report's
		/// site. The handler is called once right away so the tree reflects the selection that
		/// already exists.
		/// </summary>
		private void SubscribeToReportChanges(SectionReportProxy report)
		{
			if(this._report == null)
				return;
			report.DataSourceChanged += this.OnReportDataSourceChanged;
			report.CalculatedFieldsChanged += this.OnCalculatedFieldsModified;
			report.ParametersChanged += this.OnParametersModified;
			report.SectionAdded += this.OnReportSectionAdded;
			report.SectionRemoved += this.OnReportSectionRemoved;
			report.ControlAdded += this.OnSectionControlAdded;
			report.ControlRemoved += this.OnSectionControlRemoved;
			if(report.Site != null)
			{
				this.SelectionService = report.Site.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
				if(this.SelectionService != null)
				{
					this.SelectionService.SelectionChanged += ComponentSelectionChanged;
					this.ComponentSelectionChanged(this, EventArgs.Empty);
				}
				this._componentChangeService = report.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
				if(this._componentChangeService != null)
				{
					this._componentChangeService.ComponentRename += this.OnComponentChangeServiceComponentRename;
				}
			}
		}

		/// <summary>
		/// Mirrors SubscribeToReportChanges and also clears both service references, so a later
		/// report starts from fresh services.
		/// </summary>
		private void UnsubscribeFromReportChanges(SectionReportProxy report)
		{
			if(report == null)
				return;

			report.DataSourceChanged -= this.OnReportDataSourceChanged;
			report.CalculatedFieldsChanged -= this.OnCalculatedFieldsModified;
			report.ParametersChanged -= this.OnParametersModified;
			report.SectionAdded -= this.OnReportSectionAdded;
			report.SectionRemoved -= this.OnReportSectionRemoved;
			report.ControlAdded -= this.OnSectionControlAdded;
			report.ControlRemoved -= this.OnSectionControlRemoved;

			if(this._componentChangeService != null)
			{
				this._componentChangeService.ComponentRename -= this.OnComponentChangeServiceComponentRename;
				this._componentChangeService = null;
			}

			if(this.SelectionService != null)
			{
				this.SelectionService.SelectionChanged -= ComponentSelectionChanged;
				this.SelectionService = null;
			}
		}

		/// <summary>
		/// Rebuilds the whole calculated-fields branch and, when the branch is visible, selects the
		/// last item in it.
		/// </summary>
		private void OnCalculatedFieldsModified(object sender, EventArgs e)
		{
			this._calculatedFieldsRoot.Children = this.WrapFields(this._report.CalculatedFields, true).ToList().AsReadOnly();
			var lastField = this._calculatedFieldsRoot.Children.LastOrDefault();
			if (lastField != null)
			{
				if (this.ContentsVisible && this.SelectionService != null && VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
				{
					this.SelectionService.SetSelectedComponents(new object[] { lastField.Tag });
				}
			}
		}

		private void OnReportDataSourceChanged(object sender, EventArgs e)
		{
			this.OnBoundedFieldsModified();
		}

		/// <summary>
		/// Completion handler of the current load task; it detaches itself first, so each task
		/// reports only once. Results are dropped when the presenter is disposed or has no report,
		/// or when the task was aborted.
		/// </summary>
		private void OnFieldsReady(object sender, EventArgs e)
		{
			((BackgroundTaskBase)sender).ResultReady -= OnFieldsReady;

			if (_report == null || _isDisposed)
			{
				return;
			}

			try
			{
				List<FieldNode> fields = null;
				lock (this._boundFieldsRoot)
				{
					// The loading label is cleared first, so every later exit leaves either the
					// normal title or an error message on the node.
					this._boundFieldsRoot.Label = CommonResources.BoundFields;

					if (this._asyncFieldInfo == null || this._asyncFieldInfo.IsAborted)
						return;

					if (this._asyncFieldInfo.HasException())
					{
						_boundFieldsRoot.Children = NoItems;
						var exception = _asyncFieldInfo.GetException();
						// Designer, XML and JSON data source errors show their own message as the
						// label; any other error is wrapped in the BoundFieldsError format.
						this._boundFieldsRoot.Label = exception is DesignerException ? exception.Message : exception is GrapeCity.ActiveReports.Data.XmlDataSourceException ? exception.Message : 
							exception is GrapeCity.ActiveReports.Data.JsonDataSourceException ?exception.Message : string.Format(CommonResources.BoundFieldsError, exception.Message);
						return;
					}

					var asyncFieldInfo = this._asyncFieldInfo;

					if(asyncFieldInfo == null || this._report == null)
					{
						this._boundFieldsRoot.Children = NoItems;
						return;
					}
					fields = asyncFieldInfo.Fields;

					if (fields == null)
					{
						this._boundFieldsRoot.Children = NoItems;
						return;
					}
				}
				// Nodes are built outside the lock. Before they are assigned, the aborted flag is
				// checked again, because a newer reload may have cancelled this task in the
				// meantime.
				var children = fields.Select(CreateExplorerItemForField).ToArray();
				lock (this._boundFieldsRoot)
				{
					if (!_asyncFieldInfo.IsAborted)
						this._boundFieldsRoot.Children = children;
				}
			}
			finally
			{
				FOR_TEST_ONLY_AsyncDbFieldsReadySignal.Set();
			}
		}

		/// <summary>
		/// Recursively turns a loaded field description into a tree node. The tag is a new Field
		/// named after the data field, document nodes cannot be dragged, and the icon follows the
		/// field kind.
		/// </summary>
		private ExplorerItem2 CreateExplorerItemForField(FieldNode field)
		{
			string label = field.Name;

			IEnumerable<ExplorerItem> children = new List<ExplorerItem>();

			object tag = new GrapeCity.ActiveReports.Data.Field { Name = field.DataField };
			bool isDraggable = field.Type != FieldInfoType.Document;
			Image image;
			switch (field.Type)
			{
				case FieldInfoType.Attribute:
					image = CmdXmlAttributeImage;
					break;
				case FieldInfoType.Node:
					image = CmdXmlNodeImage;
					break;
				case FieldInfoType.Iterator:
					image = CmdXmlArrowImage;
					break;
				case FieldInfoType.Document:
					image = CmdFieldsImage;
					break;
				default:
					image = CmdBoundFieldImage;
					break;
			}

			var item = CreateExplorerItem(label, children, tag, isDraggable, image, true);

			// Children is declared as IEnumerable, so each child node is added through the IList
			// it was created with.
			foreach (var fld in field.Children)
			{
				var explorerItemForField = CreateExplorerItemForField(fld);
				((System.Collections.IList)item.Children).Add(explorerItemForField);
			}
			return item;
		}

		/// <summary>
		/// During a transaction the update is queued under the section name and the section's
		/// children are rebuilt later; otherwise the child at the removed index is dropped at once.
		/// </summary>
		private void OnSectionControlRemoved(object sender, IndexEventArgs e)
		{
			var section = (SectionAdapter)sender;
			if(this.IsTransactionRunning)
			{
				this.EnqueueUpdateAction(section.Name, () =>
				{
					var sectionItem = ExplorerTreeBase.BreadthFirstFind(this._structureRoot.Children, section.Component);
					if(sectionItem != null)
					{
						sectionItem.Children = this.WrapControls(section.Controls).ToList().AsReadOnly();
					}
				});
			}
			else
			{
				var sectionItem = ExplorerTreeBase.BreadthFirstFind(this._structureRoot.Children, section.Component);
				var children = new List<ExplorerItem>(sectionItem.Children);
				sectionItem.Children = children
					.Where(child => children.IndexOf(child) != e.Index)
					.ToList()
					.AsReadOnly();
			}
		}

		/// <summary>
		/// Both paths rebuild every control node of the section; during a transaction this is
		/// queued under the section name until the transaction closes.
		/// </summary>
		private void OnSectionControlAdded(object sender, IndexEventArgs e)
		{
			var section = (SectionAdapter)sender;
			if(this.IsTransactionRunning)
			{
				this.EnqueueUpdateAction(section.Name, () =>
				{
					var sectionItem = BreadthFirstFind(this._structureRoot.Children, section.Component);
					if(sectionItem != null)
					{
						sectionItem.Children = this.WrapControls(section.Controls).ToList().AsReadOnly();
					}
				});
			}
			else
			{
				var sectionItem = BreadthFirstFind(this._structureRoot.Children, section.Component);
				if(sectionItem != null)
				{
					sectionItem.Children = this.WrapControls(section.Controls).ToList().AsReadOnly();
				}
			}
		}

		/// <summary>
		/// During a transaction the whole structure branch is rebuilt later; otherwise the node of
		/// the section at the event's index is removed from the structure root.
		/// </summary>
		private void OnReportSectionRemoved(object sender, IndexEventArgs e)
		{
			if (this.IsTransactionRunning)
			{
				this.EnqueueUpdateAction(string.Empty, () => this._structureRoot.Children = this.WrapSections(this._report.Sections).ToList().AsReadOnly());
			}
			else
			{
				var section = this._report.Sections[e.Index];
				var removedSectionItem = BreadthFirstFind(this._structureRoot.Children, section.Component);
				this._structureRoot.Children = this._structureRoot.Children.Where(i => i != removedSectionItem).ToList().AsReadOnly();
			}
		}

		private void OnReportSectionAdded(object sender, IndexEventArgs e)
		{
			// Rebuilds every section node, with its controls, from the report's current section
			// list.
			Action refreshStructure = () => this._structureRoot.Children = this.WrapSections(this._report.Sections).ToList().AsReadOnly();

			if (this.IsTransactionRunning)
			{
				this.EnqueueUpdateAction(string.Empty, refreshStructure);
			}
			else
			{
				refreshStructure.Invoke();
			}
		}

		/// <summary>
		/// Rebuilds the parameters branch and, when parameters are visible, selects the last
		/// parameter in it.
		/// </summary>
		private void OnParametersModified(object sender, EventArgs e)
		{
			this._parametersRoot.Children = this.WrapParameters(this._report.Parameters).ToArray();
			var lastParameter = this._parametersRoot.Children.LastOrDefault();
			if (lastParameter != null)
			{
				if(this.ContentsVisible && this.SelectionService != null && VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
				{
					this.SelectionService.SetSelectedComponents(new object[] { lastParameter.Tag });
				}
			}
		}

		/// <summary>
		/// Puts the bound-fields root into its loading state under the shared lock and picks a load
		/// task by data source type name. For example, "CsvDataSource" uses the CSV factory, while
		/// a null or unrecognised source falls to the report fields factory. The task is then
		/// handed to the background grabber.
		/// </summary>
		private void OnBoundedFieldsModified()
		{
			FOR_TESTS_ONLY_DataSetWrappingCount++;
			lock(this._boundFieldsRoot)
			{
				this._boundFieldsRoot.Children = NoItems;
				this._boundFieldsRoot.Label = CommonResources.BoundFieldsLoading;
			}

			// The task is created through the invoker that the factory builds for the owner
			// control, and the call completes before ResultReady is hooked below.
			_factory.Create(_owner).Invoke(() =>
			{
				string dataSourceType = _report.DataSource?.GetTypeName();
				switch (dataSourceType)
				{
					case "CsvDataSource":
						_asyncFieldInfo = CsvFieldsFactory.Create(_report.DataSource, _report.ResourceLocator, _owner);
						break;
					case "XMLDataSource":
						_asyncFieldInfo = XmlFieldsFactory.Create(_report.DataSource, _report.ResourceLocator, _owner);
						break;
					case "JsonDataSource":
						_asyncFieldInfo = JsonFieldsFactory.Create(_report.DataSource, _report.ResourceLocator, _owner);
						break;
					default:
						_asyncFieldInfo = ReportFieldsFactory.CreateInstance(_report, _owner, _credentialsService);
						break;
				}
			});

			this._asyncFieldInfo.ResultReady += this.OnFieldsReady;
			this._asyncFieldGrabber.GrabFields(this._asyncFieldInfo);
		}

		/// <summary>
		/// Hiding the contents empties the roots; showing them rebuilds them through CreateRoots,
		/// which also reloads bound fields.
		/// </summary>
		protected override void OnContentsVisibilityChanged()
		{
			this.RaiseContentsVisibleChangedEvent();
			if(this._report == null)
				this.Roots = NoItems;
			else
				this.Roots = this.CreateRoots().ToArray();
			this.Refresh();
		}

		/// <summary>
		/// Removes the three optional roots by their RootTag, then adds back each one whose flag is
		/// set, placing every one at position 2 through InsertOrAppend. Children are not rebuilt
		/// here.
		/// </summary>
		protected override void OnNodesVisibilityChanged()
		{
			if(!this.ContentsVisible)
				return;
			
			Roots = Roots.Where(el => !RootTag.Parameters.Equals(el.Tag)).ToArray();
			Roots = Roots.Where(el => !RootTag.Fields.Equals(el.Tag)).ToArray();
			Roots = Roots.Where(el => !RootTag.Settings.Equals(el.Tag)).ToArray();

			if (this.VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
			{
				this.Roots = this.Roots.InsertOrAppend(this._parametersRoot, 2).ToArray();
			}
			if(this.VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
			{
				this.Roots = this.Roots.InsertOrAppend(this._fieldsRoot, 2).ToArray();
			}
			if(this.VisibleNodes.HasFlag(ReportExplorerNodes.Settings))
			{
				this.Roots = this.Roots.InsertOrAppend(this._settingsRoot, 2).ToArray();
			}
			this.Refresh();
		}
		
		/// <summary>
		/// Handlers are detached while DesignerHost still resolves through the old report. The
		/// Report setter then rebuilds the tree, and host events are attached for the new report
		/// last.
		/// </summary>
		public override Designer ReportDesigner
		{
			get
			{
				return this._reportDesigner;
			}

			set
			{
				if (_reportDesigner == value)
				{
					return;
				}

				UnsubscribeFromDesignerEvents();
				UnsubscribeFromDesignerHostEvents();

				_reportDesigner = value;
				SubscribeToDesignerEvents();
				Report = _reportDesigner?.ARReport != null ? new SectionReportProxy(_reportDesigner.ARReport) : null;
				SubscribeToDesignerHostEvents();
			}
		}

		private void UnsubscribeFromDesignerHostEvents()
		{
			if (this.DesignerHost != null)
			{
				this.DesignerHost.TransactionClosed -= OnTransactionClosed;
			}
		}

		/// <summary>
		/// Detaching before attaching keeps a repeated call from registering OnTransactionClosed
		/// twice.
		/// </summary>
		private void SubscribeToDesignerHostEvents()
		{
			if (this.DesignerHost != null)
			{
				this.DesignerHost.TransactionClosed -= OnTransactionClosed;
				this.DesignerHost.TransactionClosed += OnTransactionClosed;
			}
		}

		private void SubscribeToDesignerEvents()
		{
			if (this._reportDesigner == null)
			{
				return;
			}

			this._reportDesigner.DesignerHostUnload += OnDesignerHostUnload;
			this._reportDesigner.LayoutChanged += OnReportDesignerLayoutChanged;

			if (this._reportDesigner.DesignerHost != null && _reportDesigner.ARReport != null)
			{
				var rootDesigner = (GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)this._reportDesigner.DesignerHost.GetDesigner(this._reportDesigner.ARReport);
			}
		}

		private void UnsubscribeFromDesignerEvents()
		{
			if (this._reportDesigner == null)
			{
				return;
			}

			this._reportDesigner.LayoutChanged -= OnReportDesignerLayoutChanged;
			this._reportDesigner.DesignerHostUnload -= OnDesignerHostUnload;

			var host = this._reportDesigner.DesignerHost;
			if (host == null)
				return;

			var report = _reportDesigner.ARReport;
			if (report != null)
			{
				var rootDesigner = (GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)host.GetDesigner(report);
			}
		}

		/// <summary>
		/// When the host closes a transaction, the section and control updates queued meanwhile are
		/// replayed.
		/// </summary>
		private void OnTransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
		{
			this.FlushActions();
		}

		/// <summary>
		/// When the host unloads, the report is dropped, which empties the tree and detaches all
		/// report handlers.
		/// </summary>
		private void OnDesignerHostUnload(object sender, EventArgs e)
		{
			Report = null;
		}

		/// <summary>
		/// On report load or clear, a new proxy is built around the designer's current report and
		/// designer events are reattached.
		/// </summary>
		private void OnReportDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			switch (e.Type)
			{
				case LayoutChangeType.ReportClear:
				case LayoutChangeType.ReportLoad:
					UnsubscribeFromDesignerEvents();
					Report = ReportDesigner?.ARReport != null ? new SectionReportProxy(ReportDesigner.ARReport) : null;
					SubscribeToDesignerEvents();
					break;
			}
		}

		/// <summary>
		/// Uses the container of the report component's site as the host; when the report is
		/// missing or unsited, the base class host is used instead.
		/// </summary>
		protected override IDesignerHost DesignerHost
		{
			get
			{
				var component = this._report?.Component;
				if(component == null || component.Site == null)
					return base.DesignerHost;
				return (IDesignerHost)component.Site.Container;
			}
		}

		private bool _isDisposed;

		/// <summary>
		/// Safe to call twice; after the first call, OnFieldsReady ignores any background result
		/// that still arrives.
		/// </summary>
		public override void Dispose()
		{
			if (_isDisposed) return;
			UnsubscribeFromDesignerEvents();
			if(this._report!=null)
				this.UnsubscribeFromReportChanges(this._report);
			_isDisposed = true;
		}

		private void ExecuteInTransaction(Action<IDesignerHost> action, string propertyDescriptorName, string transactionName)
		{
			ExecuteInTransaction(this._report.Component, action, propertyDescriptorName, transactionName);
		}

		/// <summary>
		/// Runs the action in a named, undoable designer transaction and raises changing and
		/// changed notifications for the named property. If the component, host or change service
		/// is missing, the action is skipped silently.
		/// </summary>
		private static void ExecuteInTransaction(System.ComponentModel.IComponent component, Action<IDesignerHost> action, string propertyDescriptorName, string transactionName)
		{
			if(component == null)
				return;

			var host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if(host == null)
				return;

			var changeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if(changeService == null)
				return;

			using(var transaction = host.CreateTransaction(transactionName))
			{
				var pd = TypeDescriptor.GetProperties(component)[propertyDescriptorName];
				changeService.OnComponentChanging(component, pd);
				
				// If the action throws, Commit is never reached and disposing the uncommitted
				// DesignerTransaction cancels it.
				action.Invoke(host);

				changeService.OnComponentChanged(component, pd, null, null);
				transaction.Commit();
			}
		}

		#region Internal members

		internal ExplorerItem FOR_TEST_ONLY_BoundFieldsRoot => this._boundFieldsRoot;

		internal ExplorerItem FOR_TEST_ONLY_CalculatedFieldsRoot => this._calculatedFieldsRoot;

		internal ExplorerItem FOR_TEST_ONLY_StructureRoot => this._structureRoot;

		internal ExplorerItem FOR_TEST_ONLY_FieldsRoot => this._fieldsRoot;

		internal ExplorerItem FOR_TEST_ONLY_ParameterRoot => this._parametersRoot;

		internal ExplorerItem FOR_TEST_ONLY_SettingsRoot => this._settingsRoot;

		/// <summary>
		/// Major and minor version of this assembly; GetTypeImageResolver keeps only toolbox items
		/// whose assembly versions match both.
		/// </summary>
		private static readonly int MajorVersion = 
			System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;

		private static readonly int MinorVersion = 
			System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;

		#endregion
	}
}
