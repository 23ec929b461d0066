/*
 * Renders a table of contents as a report item that is also an ITocList, and passes Contents and
 * Levels through to an inner ReportListItem built over the report's document map. Level style
 * programs and level descriptors are built lazily on first access and shared by every inner list.
 * Each DocumentMapChanged event replaces the inner list, so reads always go to the latest one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.RenderingService;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using ReportItem = GrapeCity.ActiveReports.Rendering.Components.ReportItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal sealed class TableOfContentsItem : ReportItem, ITocList
	{
		/// <summary>
		/// Handed to every ReportListItem this item builds, including the ones rebuilt after a
		/// document map change.
		/// </summary>
		internal readonly string LicenseBannerText;
		/// <summary>
		/// The inner list that Contents and Levels read through; it is reassigned whenever the
		/// document map changes.
		/// </summary>
		ITocList tocList;
		readonly TableOfContents definition;
		Lazy<IItemCollection<StyleProgram>> styles;
		string overflowName;
		Length fixedHeight;
		/// <summary>
		/// The base constructor runs first. The definition is then cast to TableOfContents, so any
		/// other definition type throws InvalidCastException here.
		/// </summary>
		public TableOfContentsItem(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope, string licenseBannerText)
			: base(program, dataScope) {
			this.LicenseBannerText = licenseBannerText;
			var tableOfContents = (TableOfContents)program.Definition;
			var renderingContext = program.RenderingContext;
			this.definition = tableOfContents;
			this.Initialize(tableOfContents, renderingContext);
		}

		public TableOfContentsItem(PageReportModel.TableOfContents definition, IReportRenderingContext context, IDataScopeInternal dataScope, string licenseBannerText)
			: this(new ReportItemProgram<PageReportModel.ReportItem>(context, definition, null, null, false), dataScope, licenseBannerText) {
		}

		private IItemCollection<StyleProgram> StylePrograms {
			get {
				return this.styles.Value;
			}
		}

		/// <summary>
		/// With no levels defined, a single default TableOfContentsLevel stands in, so there is
		/// always at least one style program and one level descriptor.
		/// </summary>
		private void Initialize(PageReportModel.TableOfContents tableOfContents, IReportRenderingContext context) {
			IList<TableOfContentsLevel> levelDefs = tableOfContents.Levels.Count == 0 ? (IList<TableOfContentsLevel>)new PageReportModel.TableOfContentsLevel[] {
				new TableOfContentsLevel()
			} : tableOfContents.Levels;
			this.FixedHeight = tableOfContents.FixedHeight;
			this.OverflowName = tableOfContents.OverflowName;
			this.styles = new Lazy<IItemCollection<StyleProgram>>(
														() => {
															return levelDefs.Select(
																										levelDef => {
																											return this.RenderingContext.GetProgram(levelDef.Style, this);
																										}).ToItemCollection();
														}
												);
			var report = context.Report;
			var programBase = this.Program as ProgramBase;
			// ZipEx pairs each style program with the level definition at the same index. Reading
			// Levels first therefore also forces the styles to compile.
			var levels = new Lazy<IItemCollection<ITocLevel>>(() => {
				return this.StylePrograms.ZipEx(levelDefs,
															(style, levelDef) => {
																return (ITocLevel)new TocLevelItem {
																	Name = levelDef.Name,
																	Style = this.RenderingContext.CreateStyle(style, this),
																	DataElementName = levelDef.DataElementName
																};
															}).ToItemCollection();
			});
			// Returns whatever map the context holds at the moment of the call, not the map
			// present at construction.
			DocumentMapNode GetChangedDocumentMap() {
				return context.DocumentMapContext.DocumentMap;
			}

			// Each change builds a fresh list with the same report, services, levels and banner
			// text; the shared level collection is not rebuilt.
			context.DocumentMapContext.DocumentMapChanged += (sender, e) => {
				this.tocList = new ReportListItem(report, this, programBase?.Services, GetChangedDocumentMap, levels, this.LicenseBannerText);
			};
			DocumentMapNode GetDocumentMap() {
				return context.DocumentMapContext.DocumentMap;
			}

			// Services are null when Program is not a ProgramBase.
			this.tocList = new ReportListItem(report, this, programBase?.Services, GetDocumentMap, levels, this.LicenseBannerText);
		}

		///<inheritdoc />
		public override bool RequiresRenderingServices {
			get {
				// Reading this forces the lazy style programs to compile, because any level style
				// that needs services makes the whole item need them.
				return base.RequiresRenderingServices || this.StylePrograms.Any(style => {
					return style.RequiresRenderingServices;
				});
			}
		}

		///<inheritdoc />
		public bool NewSection => false;

		///<inheritdoc />
		public string DataSetName => null;

		///<inheritdoc />
		public string NoRowsMessage => "";

		///<inheritdoc />
		public bool NoRows => false;

		///<inheritdoc />
		public ITextBox NoRowsTextBox => null;

		///<inheritdoc />
		public bool PageBreakAtStart => this.definition.PageBreakAtStart;

		///<inheritdoc />
		public bool PageBreakAtEnd => this.definition.PageBreakAtEnd;

		///<inheritdoc />
		public GrapeCity.ActiveReports.Layout.EndSection EndSection {
			get {
				return this.definition.NewPage.ToEndSection();
			}
		}

		///<inheritdoc />
		public bool CanGrowHorizontally => false;

		///<inheritdoc />
		public string OverflowName {
			get {
				return this.overflowName;
			}
			private set {
				this.overflowName = value;
			}
		}

		///<inheritdoc />
		public Length FixedWidth => Length.Empty;

		///<inheritdoc />
		public Length FixedHeight {
			get {
				return this.fixedHeight;
			}
			private set {
				this.fixedHeight = value;
			}
		}

		///<inheritdoc />
		public IEnumerable<IListContent> Contents {
			get {
				// Reads through the current tocList, so after a document map change this returns
				// the new list's contents.
				return this.tocList.Contents;
			}
		}

		///<inheritdoc />
		public override IEnumerable<IRenderComponent> RenderComponents => this.Contents.Cast<IRenderComponent>();

		///<inheritdoc />
		public bool ConsumeWhiteSpace => false;

		///<inheritdoc />
		public IItemCollection<ITocLevel> Levels => this.tocList.Levels;
		/// <summary>
		/// Settable holder for one level's name, resolved style and data element name, filled once
		/// when the lazy level collection is built.
		/// </summary>
		private class TocLevelItem : ITocLevel
		{
			string name;
			IStyle style;
			string dataElementName;
			public string Name {
				get {
					return this.name;
				}

				set {
					this.name = value;
				}
			}
			public IStyle Style {
				get {
					return this.style;
				}

				set {
					this.style = value;
				}
			}
			public string DataElementName {
				get {
					return this.dataElementName;
				}

				set {
					this.dataElementName = value;
				}
			}
		}
	}
}
