/*
 * Holds the command and report-state logic for the designer's nested controller. Subscribers to
 * ActiveTabChanged are forwarded to the root view's tab controller, while ReloadReportEvent keeps
 * its own delegate field, which is updated without locks. IsDirty reads its value from the report
 * loader. Designer actions and menu command IDs are translated both ways through two static
 * dictionaries that are built lazily and shared by every instance. Loading, converting or setting
 * a master report all feed the report back through Load or ReloadReport, which rewire dirty
 * notifications and rebuild the host. The status-check methods decide whether conversion,
 * multi-section and report-parts commands are enabled.
 */
namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Allows to edit reports in the graphical designer.
	/// </summary>
	/// <example>This example demonstrates opening a report called TestReport.rdlx in the Preview mode.
	/// <code lang="cs" source="..\ARNETName_CS\Samples\ProgramControlDesignerExamples.cs" region="designerPreviewModeExample" title="preview designer"/>
	/// <code lang="VB.NET" source="..\ARNETName_VB\Samples\ProgramControlDesignerExamples.vb" region="designerPreviewModeExample" title="preview designer"/>
	/// </example>
	[System.ComponentModel.LicenseProviderAttribute(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ActiveReportsLicenseProvider))]
	[System.ComponentModel.ToolboxItem(true)]
	[System.Drawing.ToolboxBitmapAttribute(typeof(Resources.CommonResources), "CommonResources.Designer.bmp")]
	[GrapeCity.ActiveReports.Design.Win.Internal.LocalizedDescriptionAttribute("Desc_Designer")]
	public partial class Designer : System.Windows.Forms.UserControl, System.Windows.Forms.Design.IUIService, ArDesigner.IARDesignerService
	{
		internal sealed partial class DesignerController : GrapeCity.ActiveReports.Design.Win.Internal.DesignerHostBase
		{
			/// <summary>
			/// Fires when the active tab of the designer has been changed.
			/// </summary>
			public event System.EventHandler ActiveTabChanged
			{
				// The handler is attached only if a root view exists at the moment of
				// subscription; otherwise it is dropped, not stored, so callers must subscribe
				// after the designer view has been created.
				add
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.DesignerTabController.SelectionChanged += value;
					}
				}

				// Removal goes to whatever view is current now, so a handler added to an earlier
				// view stays attached to that view's tab controller.
				remove
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.DesignerTabController.SelectionChanged -= value;
					}
				}
			}

			/// <summary>
			/// Occurs when the report has been reloaded after a master report was set.
			/// </summary>
			public event System.Action ReloadReportEvent
			{
				// Lock-free add: take a snapshot of the field, build the combined delegate, and
				// swap it in only if the field still holds the snapshot; if another thread changed
				// it in between, retry from the newer value so neither subscription is lost.
				add
				{
					System.Action a;
					System.Action b = reloadReportHandler;
					do
					{
						a = b;
						System.Action c = (System.Action)System.Delegate.Combine(a, value);
						// CompareExchange returns the value it found; when that differs from the
						// snapshot a, the write did not happen and the loop runs again.
						b = System.Threading.Interlocked.CompareExchange(ref reloadReportHandler, c, a);
					} while ((object)b != (object)a);
				}

				// Same compare-and-swap loop as add; Delegate.Remove returns the list unchanged
				// when the handler is not in it, so removing an unknown handler just writes the
				// same value back.
				remove
				{
					System.Action a;
					System.Action b = reloadReportHandler;
					do
					{
						a = b;
						System.Action c = (System.Action)System.Delegate.Remove(a, value);
						b = System.Threading.Interlocked.CompareExchange(ref reloadReportHandler, c, a);
					} while ((object)b != (object)a);
				}
			}

			/// <summary>
			/// Gets or sets a value that indicates whether the <see cref="GrapeCity.ActiveReports.PageReport"/> has unsaved changes.
			/// </summary>
			public bool IsDirty
			{
				// Reports false when no loader exists yet, rather than throwing.
				get
				{
					return Loader != null && Loader.IsDirty;
				}

				// Only true has an effect: it sends the loader a component-changed notification
				// with all-null arguments, so the loader's change handling runs as if a component
				// had been edited; assigning false does nothing here.
				set
				{
					if (value && Loader != null)
					{
						Loader.OnDesignerChanged(this, new System.ComponentModel.Design.ComponentChangedEventArgs(null, null, null, null));
					}
				}
			}

			private DdrDesigner.Designers.ReportDefinitionDesignerView RootDesignerView
			{
				get
				{
					// Asks the root designer for its default view; the result is null when there
					// is no root designer or the view is not a report definition view, which is
					// why callers null-check it.
					return ((System.ComponentModel.Design.IRootDesigner)_rootDesigner)?.GetView(System.ComponentModel.Design.ViewTechnology.Default) as DdrDesigner.Designers.ReportDefinitionDesignerView;
				}
			}

			private GrapeCity.ActiveReports.Design.Win.Internal.ICommandTarget CmdTarget
			{
				get
				{
					// The cached target is resolved again while it is null or the null-object
					// placeholder, so a real command target registered on the host later still
					// gets picked up; if the host is null, the previous value (possibly null) is
					// returned.
					if (_commandTarget == null || _commandTarget is NullCommandTarget)
					{
						System.IServiceProvider dr = _designer._host;
						if (dr != null)
						{
							// When the host has no command target, the placeholder is stored
							// instead of null, so later callers get an object whose calls report
							// the command as unsupported.
							_commandTarget = (GrapeCity.ActiveReports.Design.Win.Internal.ICommandTarget)dr.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ICommandTarget)) ?? NullCommandTarget.Instance;
						}
					}

					return _commandTarget;
				}
			}

			/// <summary>
			/// Read from the outer designer on every access, not cached, so it tracks the
			/// designer's current loader field.
			/// </summary>
			private GrapeCity.ActiveReports.Design.Win.Internal.ReportLoader Loader => (GrapeCity.ActiveReports.Design.Win.Internal.ReportLoader)_designer._loader;

			/// <summary>
			/// Maps the DesignerAction enum to the corresponding <see cref="System.ComponentModel.Design.CommandID"/>.
			/// </summary>
			internal static System.ComponentModel.Design.CommandID Map(DesignerAction a)
			{
				// Actions missing from the map yield the Empty command instead of null, so callers
				// can pass the result on without a null check.
				InitActionsMap();
				if (!__actionsMap.TryGetValue(a, out System.ComponentModel.Design.CommandID r))
				{
					return GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.Empty;
				}

				return r;
			}

			private static void InitActionsMap()
			{
				// The map is static and built only on first use, then reused by every controller
				// instance.
				if (__actionsMap != null)
				{
					return;
				}

				// Two pairs of actions share one command each: FormatBringToFront and
				// FormatOrderBringToFront both map to BringToFront, and the two send-to-back
				// actions both map to SendToBack. A new action needs an entry here, or Map returns
				// Empty for it.
				__actionsMap = new System.Collections.Generic.Dictionary<DesignerAction, System.ComponentModel.Design.CommandID>
				{
					{ DesignerAction.EditCopy, System.ComponentModel.Design.StandardCommands.Copy },
					{ DesignerAction.EditCut, System.ComponentModel.Design.StandardCommands.Cut },
					{ DesignerAction.EditPaste, System.ComponentModel.Design.StandardCommands.Paste },
					{ DesignerAction.EditDelete, System.ComponentModel.Design.StandardCommands.Delete },
					{ DesignerAction.EditRedo, System.ComponentModel.Design.StandardCommands.Redo },
					{ DesignerAction.EditUndo, System.ComponentModel.Design.StandardCommands.Undo},
					{ DesignerAction.SelectAll, System.ComponentModel.Design.StandardCommands.SelectAll },
					{ DesignerAction.ZoomIn, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ZoomIn },
					{ DesignerAction.ZoomOut, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ZoomOut },
					{ DesignerAction.ZoomActual, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ZoomReset },
					{ DesignerAction.ZoomValue, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ZoomValue },
					{ DesignerAction.FormatAlignBottom, System.ComponentModel.Design.StandardCommands.AlignBottom },
					{ DesignerAction.FormatAlignCenter, System.ComponentModel.Design.StandardCommands.AlignVerticalCenters },
					{ DesignerAction.FormatAlignLeft, System.ComponentModel.Design.StandardCommands.AlignLeft },
					{ DesignerAction.FormatAlignMiddle, System.ComponentModel.Design.StandardCommands.AlignHorizontalCenters },
					{ DesignerAction.FormatAlignRight, System.ComponentModel.Design.StandardCommands.AlignRight },
					{ DesignerAction.FormatAlignTop, System.ComponentModel.Design.StandardCommands.AlignTop },
					{ DesignerAction.FormatSizeToGrid, System.ComponentModel.Design.StandardCommands.SizeToGrid },
					{ DesignerAction.FormatAlignToGrid, System.ComponentModel.Design.StandardCommands.AlignToGrid },
					{ DesignerAction.FormatSizeSameWidth, System.ComponentModel.Design.StandardCommands.SizeToControlWidth },
					{ DesignerAction.FormatSizeSameHeight, System.ComponentModel.Design.StandardCommands.SizeToControlHeight },
					{ DesignerAction.FormatSizeBoth, System.ComponentModel.Design.StandardCommands.SizeToControl },
					{ DesignerAction.FormatSpaceEquallyHorizontal, System.ComponentModel.Design.StandardCommands.HorizSpaceMakeEqual },
					{ DesignerAction.FormatSpaceIncreaseHorizontal, System.ComponentModel.Design.StandardCommands.HorizSpaceIncrease },
					{ DesignerAction.FormatSpaceDecreaseHorizontal, System.ComponentModel.Design.StandardCommands.HorizSpaceDecrease },
					{ DesignerAction.FormatSpaceRemoveHorizontal, System.ComponentModel.Design.StandardCommands.HorizSpaceConcatenate },
					{ DesignerAction.FormatSpaceEquallyVertical, System.ComponentModel.Design.StandardCommands.VertSpaceMakeEqual },
					{ DesignerAction.FormatSpaceIncreaseVertical, System.ComponentModel.Design.StandardCommands.VertSpaceIncrease },
					{ DesignerAction.FormatSpaceDecreaseVertical, System.ComponentModel.Design.StandardCommands.VertSpaceDecrease },
					{ DesignerAction.FormatSpaceRemoveVertical, System.ComponentModel.Design.StandardCommands.VertSpaceConcatenate },
					{ DesignerAction.FormatCenterHorizontally, System.ComponentModel.Design.StandardCommands.CenterHorizontally },
					{ DesignerAction.FormatCenterVertically, System.ComponentModel.Design.StandardCommands.CenterVertically },
					{ DesignerAction.FormatBringToFront, System.ComponentModel.Design.StandardCommands.BringToFront },
					{ DesignerAction.FormatOrderBringToFront, System.ComponentModel.Design.StandardCommands.BringToFront },
					{ DesignerAction.FormatSendToBack, System.ComponentModel.Design.StandardCommands.SendToBack },
					{ DesignerAction.FormatOrderSendToBack, System.ComponentModel.Design.StandardCommands.SendToBack },
					{ DesignerAction.FormatFontBold, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.Bold },
					{ DesignerAction.FormatFontItalic, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.Italic },
					{ DesignerAction.FormatFontUnderline, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.Underline },
					{ DesignerAction.FormatTextAlignLeft, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.JustifyLeft },
					{ DesignerAction.FormatTextAlignRight, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.JustifyRight },
					{ DesignerAction.FormatTextAlignCenter, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.JustifyCenter },
					{ DesignerAction.FormatTextAlignJustify, ArDesigner.ReportDesigner.ARMenuCommands.FullJustify },
					{ DesignerAction.FormatTextAlignTop, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.JustifyTop },
					{ DesignerAction.FormatTextAlignMiddle, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.JustifyMiddle },
					{ DesignerAction.FormatTextAlignBottom, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.JustifyBottom },
					{ DesignerAction.FormatStyle, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.StyleName },
					{ DesignerAction.FormatFontName, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.FontName },
					{ DesignerAction.FormatFontSize, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.FontSize },
					{ DesignerAction.BordersNone, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.NoBorder },
					{ DesignerAction.BorderTop, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.TopBorder },
					{ DesignerAction.BorderBottom, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.BottomBorder },
					{ DesignerAction.BorderLeft, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.LeftBorder },
					{ DesignerAction.BorderRight, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.RightBorder },
					{ DesignerAction.BordersAll, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.BordersAll },
					{ DesignerAction.FormatLineColor, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.BorderColor },
					{ DesignerAction.FormatForeColor, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ForeColor },
					{ DesignerAction.FormatBackColor, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.BackColor },
					{ DesignerAction.ReportParams, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ReportParams },
					{ DesignerAction.ReportSlicers, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ReportSlicers },
					{ DesignerAction.ReportParts, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ReportParts },
					{ DesignerAction.ReportImages, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ReportImages },
					{ DesignerAction.ReportProperties, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ReportProperties },
					{ DesignerAction.StyleSheetEditor, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.StyleSheetEditor },
					{ DesignerAction.HeadingLevel, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.HeadingLevel },
					{ DesignerAction.ConvertToMaster, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ConvertToMaster },
					{ DesignerAction.SetMasterReport, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.SetMasterReport },
					{ DesignerAction.PageHeader, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.PageHeader },
					{ DesignerAction.PageFooter, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.PageFooter },
					{ DesignerAction.ReportSection, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.AddReportSection },
					{ DesignerAction.EditDesigner, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ViewLayout },
					{ DesignerAction.EditScript, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ViewCode },
					{ DesignerAction.EditPreview, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ViewPreview },
					{ DesignerAction.GridMode, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.GridMode },
					{ DesignerAction.ToggleViewGrid, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ToggleViewGrid },
					{ DesignerAction.ToggleDimensionLines, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ToggleDimensionLines },
					{ DesignerAction.ToggleSnapToGrid, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ToggleSnapToGrid },
					{ DesignerAction.ToggleSnapToLines, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.ToggleSnapToLines },
					{ DesignerAction.MouseModeSelect, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.MouseModeSelect },
					{ DesignerAction.MouseModePan, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.MouseModePan },
					{ DesignerAction.ForeColorDlg, ArDesigner.ReportDesigner.ARMenuCommands.ForeColorDlg },
					{ DesignerAction.BackColorDlg, ArDesigner.ReportDesigner.ARMenuCommands.BackColorDlg },
					{ DesignerAction.AddLayer, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.AddLayer },
					{ DesignerAction.DeleteLayer, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.DeleteLayer },
					{ DesignerAction.LayerBringToFront, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.LayerBringToFront },
					{ DesignerAction.LayerSendToBack, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.LayerSendToBack },
					{ DesignerAction.LayerSetActive, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.LayerSetActive },
					{ DesignerAction.OpenChartWizard, GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.OpenChartWizard }
				};
			}

			/// <summary>
			/// Maps the command ID back to the corresponding designer action.
			/// </summary>
			internal static System.Nullable<DesignerAction> ReverseMap(System.ComponentModel.Design.CommandID a)
			{
				// Commands absent from the map, including the Empty command that Map returns for
				// unknown actions, produce null.
				InitReverseActionsMap();
				if (__reverseActionsMap.TryGetValue(a, out var r))
				{
					return r;
				}

				return null;
			}

			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null)
				{
					return;
				}

				// The reverse map is derived from the forward map, so the forward map has to exist
				// first.
				InitActionsMap();
				__reverseActionsMap = new System.Collections.Generic.Dictionary<System.ComponentModel.Design.CommandID, DesignerAction>();
				foreach (var kv in __actionsMap)
				{
					// The indexer is used instead of Add because some command IDs appear twice;
					// the pair enumerated later overwrites the earlier one, so BringToFront maps
					// back to only one of its two actions.
					__reverseActionsMap[kv.Value] = kv.Key;
				}
			}

			/// <summary>
			/// Create a new designer host and reset the associated <see cref="Loader"/>.
			/// </summary>
			private void Load(GrapeCity.ActiveReports.Design.Win.Internal.ReportLoader loader)
			{
				// The old loader is unsubscribed before the new one is subscribed, so dirty
				// changes from a replaced loader stop raising report-changed; passing the same
				// loader again leaves exactly one subscription.
				if (Loader != null)
				{
					Loader.IsDirtyChanged -= OnIsDirtyChanged;
				}

				if (loader != null)
				{
					loader.IsDirtyChanged += OnIsDirtyChanged;
				}

				// The host is created first because the services queried next come from the newly
				// created host.
				_designer.CreateDesignerHost(loader);
				var hostServices = (_designer._host as System.IServiceProvider).GetService(typeof(System.ComponentModel.Design.IServiceContainer)) as System.ComponentModel.Design.IServiceContainer;
				var packageService = (_designer._host as System.IServiceProvider).GetService(typeof(ArDesigner.IPackageService)) as ArDesigner.IPackageService;
				if (hostServices != null)
				{
					// The root designer builds its own toolbox only when no package service is
					// present.
					if (packageService == null)
					{
						_rootDesigner.InitToolbox();
					}

					// The report view is prepared only when the host exposes a service container;
					// tab button visibility is updated in either case.
					RootDesignerView.EnsureReport();
				}

				SetTabButtonsVisibility();
			}

			/// <summary>
			/// Passes the loader as the sender, so listeners of the designer's report-changed
			/// notification see which loader changed.
			/// </summary>
			private void OnIsDirtyChanged(object sender, System.EventArgs e)
			{
				//notify subscribed listeners that the report has changed
				_designer.OnReportChanged(sender, System.EventArgs.Empty);
			}

			private void UpdateCommandsState()
			{
				// The dispatcher asks for each command's state through the callback; if there is
				// no command processor, the callback returns null for every id.
				_commandDispatcher?.UpdateCommandState(id => _commandProcessor?.GetCommandState(id));
			}

			/// <summary>
			/// Forwards the page-change notification to the loader, which must already exist when
			/// this handler fires.
			/// </summary>
			private void FplTabController_SelectedPageChanging(object sender, System.EventArgs args)
			{
				Loader.OnSelectedPageChanging();
			}

			/// <summary>
			/// Counterpart of the changing handler, raised once the new page has been selected.
			/// </summary>
			private void FplTabController_SelectedPageChanged(object sender, System.EventArgs args)
			{
				Loader.OnSelectedPageChanged();
			}

			/// <summary>
			/// Pending edits are flushed before the tab-changed notification, so the new tab works
			/// on the current report. A missing master report is ignored, and an error is shown
			/// only when the tab being entered is Preview; other exceptions propagate and skip the
			/// notification.
			/// </summary>
			private void TabControl_SelectedTabChanged(object sender, GrapeCity.ActiveReports.Design.Win.Internal.CurrentTabChangedEventArgs e)
			{
				try
				{
					// flush pending changes
					Loader.Flush();
				}
				catch (GrapeCity.ActiveReports.PageReportModel.MasterReportNotFoundException)
				{
					// ignore incorrect master report links in design mode but show an error in the preview
					if (_designer.ActiveTab == DesignerTab.Preview)
					{
						((_rootDesigner.DesignerHost.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService).ShowError(Resources.CommonResources.UnableToLoadMasterReportException));
					}
				}

				// Built from the controller's ActiveTab after the flush, so listeners receive the
				// tab that is now active.
				var dtceArgs = new DesignerTabChangedEventArgs(ActiveTab);
				(_designer as ArDesigner.IARDesignerService).OnDesignerTabChanged(dtceArgs);
			}

			/// <summary>
			/// Convert the report to a master report and reloads it in the designer.
			/// </summary>
			private void ConvertReport()
			{
				if (_rootDesigner == null)
				{
					return;
				}

				// The converted report XML becomes the new document. In Single mode that text is
				// replaced by the downgraded report serialized to RDL.
				var reportXml = DdrDesigner.Tools.ReportConverter.ConvertCplToMaster(_rootDesigner.PageReport);
				if (_rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Single)
				{
					GrapeCity.ActiveReports.Rdl.Tools.ReportExtensions.Downgrade(_rootDesigner.PageReport.Report);
					reportXml = _rootDesigner.PageReport.ToRdlString();
				}
				ReloadReport(reportXml);
			}

			private void ReloadReport(string reportXml)
			{
				// When hosted in Visual Studio the control is hidden during the reload; the
				// finally block shows it again even if loading throws.
				var vsHosted = _rootDesigner.VSHosted;
				if (vsHosted)
				{
					(_designer as System.Windows.Forms.Control).Hide();
				}

				try
				{
					// The XML string is encoded as UTF-8 into a memory stream, which is disposed
					// as soon as Load returns.
					using (var xmlReport = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(reportXml)))
					{
						Load(xmlReport, _docPath, null);
					}

					// The reloaded report is marked dirty because it now differs from what was
					// saved, then listeners get a ReportLoad layout change and any package service
					// reloads its active document.
					IsDirty = true;
					(_designer as ArDesigner.IARDesignerService).OnLayoutChanged(LayoutChangeType.ReportLoad);
					if (_designer.DesignerHost.GetService(typeof(ArDesigner.IPackageService)) is ArDesigner.IPackageService packageService)
					{
						packageService.ReloadActiveDocument();
					}
				}
				finally
				{
					if (vsHosted)
					{
						(_designer as System.Windows.Forms.Control).Show();
					}
				}
			}

			/// <summary>
			/// False with no root designer or in Dashboard mode. For a report that is neither FPL
			/// nor master, SetMasterReport is enabled, and any other command only while no master
			/// report is assigned; e.g. with MasterReport set to a file, ConvertToMaster returns
			/// false but SetMasterReport returns true.
			/// </summary>
			private bool ConversionStatusCheck(System.ComponentModel.Design.CommandID id)
			{
				if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
				{
					return false;
				}

				if (!GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(_rootDesigner.PageReport) && !_masterContentService.IsMaster)
				{
					return id.ID == GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.SetMasterReport.ID || string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport);
				}

				return false;
			}

			/// <summary>
			/// Enabled only in Single mode, for a non-FPL report, and when the designer allows
			/// multi-section reports.
			/// </summary>
			private bool ConversionToMultiSectionStatusCheck(System.ComponentModel.Design.CommandID id)
			{
				if (_rootDesigner == null)
				{
					return false;
				}

				bool isFpl = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(_rootDesigner.PageReport);
				if (_rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Single)
				{
					return !isFpl && GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsMultiSectionReportsAllowed(_designer);
				}

				return false;
			}

			/// <summary>
			/// True only for a non-FPL report in MultiSection mode that neither uses a master
			/// report nor is a master itself; each failing condition returns false early.
			/// </summary>
			private bool ReportPartsStatusCheck(System.ComponentModel.Design.CommandID id)
			{
				if (_rootDesigner == null)
				{
					return false;
				}

				if (GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(_rootDesigner.PageReport))
				{
					return false;
				}

				if (_rootDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection)
				{
					return false;
				}

				if (!string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport) || _rootDesigner.PageReport.Report.IsMaster)
				{
					return false;
				}

				return true;
			}

			private void SetMasterReport()
			{
				if (_rootDesigner == null)
				{
					return;
				}

				// The helper receives Load as a callback for loading the chosen master. Reload
				// subscribers run only on success, but the report is marked dirty either way.
				GrapeCity.ActiveReports.Design.Win.Internal.MasterReportHelper.SetMasterReport(_rootDesigner, _designer, Load, out var isSuccess);
				if (isSuccess)
				{
					reloadReportHandler?.Invoke();
				}

				IsDirty = true;
			}

			/// <summary>
			/// Flips a boolean shadow property on the report; a null value leaves it unchanged, and
			/// the value is cast to bool, so only boolean properties fit here.
			/// </summary>
			private void ToggleShadowProperty(string name)
			{
				if (_rootDesigner == null)
				{
					return;
				}

				var p = _rootDesigner.ReportDesigner.ShadowProperties[name];
				var value = p.GetValue(_rootDesigner.ReportDesigner.Report);
				if (value == null)
				{
					return;
				}

				p.SetValue(_rootDesigner.ReportDesigner.Report, !(bool)value);
			}

			private void SetGridMode(object value)
			{
				// Without a root designer the mode is stored in the global design settings; a null
				// value, meaning toggle, is ignored in that case.
				if (_rootDesigner == null)
				{
					if (value != null)
					{
						GrapeCity.ActiveReports.Design.Win.Internal.DesignSettings.GridMode = (GrapeCity.ActiveReports.Design.GridMode)value;
					}

					return;
				}

				var p = _rootDesigner.ReportDesigner.ShadowProperties["GridMode"];
				var report = _rootDesigner.ReportDesigner.Report;
				if (value == null)
				{
					var oldValue = p.GetValue(report);
					if (!(oldValue is GrapeCity.ActiveReports.Design.GridMode))
					{
						return;
					}

					// A null value toggles between Dots and Lines: Dots becomes Lines and Lines
					// becomes Dots, while any other mode is left unchanged. A non-null value is
					// set directly.
					switch ((GrapeCity.ActiveReports.Design.GridMode)oldValue)
					{
						case GrapeCity.ActiveReports.Design.GridMode.Dots:
							p.SetValue(report, GrapeCity.ActiveReports.Design.GridMode.Lines);
							break;
						case GrapeCity.ActiveReports.Design.GridMode.Lines:
							p.SetValue(report, GrapeCity.ActiveReports.Design.GridMode.Dots);
							break;
					}
				}
				else
				{
					p.SetValue(report, (GrapeCity.ActiveReports.Design.GridMode)value);
				}
			}

			public void RunDataWizard()
			{
				if (_rootDesigner?.DesignerHost == null)
				{
					return;
				}

				// The wizard needs the host's service container; without a host or container it
				// silently does nothing.
				if (!(_rootDesigner.DesignerHost.GetService(typeof(System.ComponentModel.Design.IServiceContainer)) is System.ComponentModel.Design.IServiceContainer services))
				{
					return;
				}

				// The service is looked up by the service type but cast to the runner type, so it
				// is reused only when the registered service is a runner; otherwise a temporary
				// runner bound to this designer is created and disposed after it runs.
				var dataWizardExt = services.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DataWizardService)) as GrapeCity.ActiveReports.Design.Win.Internal.DataWizardRunner;
				if (dataWizardExt != null)
				{
					dataWizardExt.RunDataWizard();
					return;
				}

				using (var dataWizardExtTmp = new GrapeCity.ActiveReports.Design.Win.Internal.DataWizardRunner())
				{
					dataWizardExtTmp.ReportDesigner = _designer;
					dataWizardExtTmp.RunDataWizard();
				}
			}

			/// <summary>
			/// Process a command.
			/// </summary>
			private void ProcessCommand(System.ComponentModel.Design.CommandID commandID)
			{
				// Unlike GetCommandState2, this does not null-check the command processor, so it
				// must already exist when a command is processed.
				_commandProcessor.ProcessMenuCommand(commandID);
			}

			/// <summary>
			/// Query a command state.
			/// </summary>
			private ArDesigner.CommandProcessors.CommandState GetCommandState2(System.ComponentModel.Design.CommandID commandID)
			{
				// Returns null when there is no command processor, the same fallback
				// UpdateCommandsState uses.
				return _commandProcessor?.GetCommandState(commandID);
			}

			internal sealed partial class NullCommandTarget : GrapeCity.ActiveReports.Design.Win.Internal.ICommandTarget
			{
				/// <summary>
				/// Null-object target: every command is reported unsupported and results is an
				/// empty array, never null, so callers can iterate it directly.
				/// </summary>
				public DdrDesigner.CommandStatus Execute(System.ComponentModel.Design.CommandID id, System.Collections.ICollection args, out System.Collections.ICollection results)
				{
					results = new object[0];
					return DdrDesigner.CommandStatus.UnsupportedCommand;
				}

				DdrDesigner.CommandStatus GrapeCity.ActiveReports.Design.Win.Internal.ICommandTarget.QueryStatus(System.ComponentModel.Design.CommandID id)
				{
					return DdrDesigner.CommandStatus.UnsupportedCommand;
				}

				/// <summary>
				/// One shared instance, created in the static constructor; CmdTarget recognizes it
				/// by type and uses it as the placeholder that triggers a fresh lookup.
				/// </summary>
				public static readonly NullCommandTarget Instance;

				static NullCommandTarget()
				{
					Instance = new NullCommandTarget();
				}
			}
		}
	}
}
