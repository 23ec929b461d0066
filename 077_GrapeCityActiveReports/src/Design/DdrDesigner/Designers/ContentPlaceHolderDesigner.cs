/*
 * Provides the design-time behaviour of a content placeholder, which acts differently in a master
 * report and in a report that uses one. Initialize checks the master-content service and sets
 * SupportsComposition. That flag decides which action list is attached and which behaviour the
 * body glyph gets. In a master report the placeholder is a movable, resizable marker with editable
 * text. Elsewhere it is a fixed container: it accepts dropped report items and report data, and
 * its own properties are read-only. The placeholder text and the ConsumeWhiteSpace flag are stored
 * as custom properties on the underlying CustomReportItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using DesignerActionListBase = GrapeCity.ActiveReports.Design.Win.Internal.ReportItemCompositeCommands;
	using CplOnly = GrapeCity.ActiveReports.PageReportModel.CplOnlyAttribute;
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Guid("42708BB1-54C2-42F9-9803-D2680ED9BD70")]
	[ToolboxItem(false), ToolboxBitmap(typeof(Resources.Toolbox.ToolboxResources), "ContentPlaceHolder.bmp")]
	[GrapeCity.ActiveReports.Design.Win.Internal.ControlName("ContentPlaceHolder")]
	internal sealed class ContentPlaceHolderDesigner : ReportItemContainerDesigner
	{
		/// <summary>
		/// Created lazily by ControlGlyph and replaced whenever SupportsComposition is set, so the
		/// glyph's behaviour always matches the current flag.
		/// </summary>
		private ContentPlaceHolderControlGlyph controlGlyph;
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Assigning through the property setter, rather than the field, also builds the action
			// list and the glyph, so BehaviorService must already be available after
			// base.Initialize.
			SupportsComposition = !IsMasterReport();
			if (!IsMasterReport())
			{
				// Outside a master report, every shadow property becomes read-only, because the
				// placeholder's layout and settings are governed by the master.
				foreach (var shadowPropertyName in ShadowProperties.PropertyNames)
				{
					(ShadowProperties[shadowPropertyName] as ShadowProperty)?.SetReadonly(true);
				}
			}
		}


		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			ContentText = CommonResources.ContentPlaceHolderText;
		}

		public override Glyph ControlGlyph => controlGlyph ?? (controlGlyph = new ContentPlaceHolderControlGlyph(BehaviorService, this));

		internal new CustomReportItem ReportItem => (CustomReportItem)base.ReportItem;

		protected override bool IsApplicable(string propertyName)
		{
			// Size, location, name and ID are shown in every report; any other property is hidden
			// unless the report is a master.
			if (propertyName == "ComponentSize"
				|| propertyName == "ComponentLocation"
				|| propertyName == "ComponentName"
				|| propertyName == "ID")
			{
				return true;
			}
			if (IsMasterReport())
			{
				return propertyName == "ContentText" || propertyName == "ConsumeWhiteSpace";
			}
			return false;
		}

		public override void CopyReportItemProperties(ReportItem source)
		{
			var sourcePlaceHolder = source as CustomReportItem;
			// Copying is skipped when either side is not a CustomReportItem. CustomProperties are
			// appended with AddRange rather than replaced.
			if (ReportItem == null || sourcePlaceHolder == null) return;
			ReportItem.Type = sourcePlaceHolder.Type;
			ReportItem.AltReportItem = sourcePlaceHolder.AltReportItem;
			ReportItem.Custom = sourcePlaceHolder.Custom;
			ReportItem.CustomData = sourcePlaceHolder.CustomData;
			ReportItem.CustomProperties.AddRange(sourcePlaceHolder.CustomProperties);
			ReportItem.InnerXml = sourcePlaceHolder.InnerXml;
		}

		private bool supportsComposition;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override bool SupportsComposition
		{
			get { return supportsComposition; }
			set
			{
				supportsComposition = value;
				// The index is decremented after a removal so the element shifted into slot i is
				// checked too; this leaves exactly one PlaceHolderActionList after the Add below.
				for (int i = 0; i < ActionLists.Count; i++)
					if (ActionLists[i] is PlaceHolderActionList)
						ActionLists.RemoveAt(i--);
				ActionLists.Add(new PlaceHolderActionList(this));
				// The glyph picks its behaviour only in its constructor, so it is rebuilt here to
				// switch between the default and the placeholder drag-drop behaviour.
				controlGlyph = new ContentPlaceHolderControlGlyph(BehaviorService, this);
			}
		}

		public override CompositionCapabilities CanAccept(object data)
		{
			// A placeholder that does not support composition rejects everything; data that itself
			// contains a content placeholder is refused so placeholders cannot be nested.
			if (!SupportsComposition)
				return new CompositionCapabilities(false, false);
			if (DesignerHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), data))
				return new CompositionCapabilities(false);
			return base.CanAccept(data);
		}

		/// <summary>
		/// Drag, move and drop handling for placeholders in a composing report.
		/// </summary>
		private sealed class ContentPlaceHolderBehavior : RubberBandBehavior
		{
			public override bool CanMoveGlyph(Glyph glyph)
			{
				if (glyph is ContentPlaceHolderControlGlyph pGlyph)
				{
					if (pGlyph.ComponentDesigner is ContentPlaceHolderDesigner placeHolderDesigner)
					{
						// In a report that is not a master, the placeholder's position is fixed
						// and the glyph cannot be moved.
						if(!placeHolderDesigner.IsMasterReport()) return false;
					}
				}
				return base.CanMoveGlyph(glyph);
			}

			internal override bool CanAutoResizeGlyph(Glyph glyph)
			{
				return true;
			}

			public override void OnDragDrop(Glyph g, DragEventArgs e)
			{
				if (g is ContentPlaceHolderControlGlyph pGlyph)
				{
					if (pGlyph.ComponentDesigner is ContentPlaceHolderDesigner placeHolderDesigner)
					{
						// Only a copy or move of data is handled here, and only while a drag is in
						// progress. Everything else falls through to the base handling at the end.
						if (DragDrop.Dragging && DragDrop.BehaviorService != null && e?.Data != null && (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)
						{
							if (DragDrop.DataObjectNavigator != null && DragDrop.Glyphs == null && DragDrop.ContainerGlyph?.ComponentDesigner != null)
							{
								var containerDesigner = DragDrop.ContainerGlyph.ComponentDesigner as IReportItemCompositeDesigner;
								// The custom path applies only to items dragged from the report
								// data tree (ReportData category), with no glyphs being dragged
								// and a designer on the target container.
								if (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
								{
									ClearDraggedGlyphs(g);
									DragDrop = new DragDropInfo(this, g, e, false);

									ReportItem reportItem = null;
									ReportItemDesigner reportItemDelaigner = null;

									IDataSetResolver dataSetResolver = DragDrop.DataObjectNavigator;
									// A whole dataset dropped onto a host that implements
									// IDataSetItemDropHost is given to that host at the grid point
									// of the drop, and no single item is created.
									if (dataSetResolver != null && dataSetResolver.IsDataSet())
									{
										var intelliSenseEditor = containerDesigner as IDataSetItemDropHost;
										if (intelliSenseEditor != null)
										{
											var gridLocation = placeHolderDesigner.ConversionService.ToGridPoint(DragDrop.PointInClient());
											intelliSenseEditor.Add(dataSetResolver.GetDataSet(), gridLocation);

											//break sizing:
											TrackingInfo = new MouseTrackingInfo();
											//break drag and drop:
											DragDrop = new DragDropInfo();
											return;
										}
									}

									if (containerDesigner == null)
									{
										reportItemDelaigner = DragDrop.ContainerGlyph.ComponentDesigner as ReportItemDesigner;
									}
									else
									{
										// An embedded image collection, or data that
										// DesignerHelpers judges suitable for an image, produces
										// an Image; anything else produces a TextBox. Either way
										// it is placed at the drop point with an empty size.
										var type = (
											DragDrop.DataObjectNavigator.GetObject() is EmbeddedImageCollection ||
											DesignerHelpers.IsDataSuitableForImage(DragDrop.DataObjectNavigator)
											) ?
											typeof(Image) :
											typeof(TextBox);
										var location = placeHolderDesigner.ConversionService.ToGridPoint(DragDrop.PointInClient());
										reportItem = containerDesigner.Add(type, location, new DesignSize());
										if (reportItem != null && reportItem.Site != null)
										{
											if (reportItem.Site.GetService(typeof (IDesignerHost)) is IDesignerHost currentDesignerHost)
												reportItemDelaigner = currentDesignerHost.GetDesigner(reportItem) as ReportItemDesigner;
										}
									}

									var isHandled = false;
									var droppedObject = DragDrop.DataObjectNavigator.GetObject();
									if (reportItemDelaigner != null)
									{
										// Image designers, and text items receiving a Report or
										// ReportParameterCollection object, are bound through
										// AdjustDataBinding; when that does not handle the drop,
										// the generic field binding below is used.
										if (reportItemDelaigner is ImageDesigner || ((reportItemDelaigner is TextItemDesigner) && (droppedObject is Report || droppedObject is ReportParameterCollection)))
											isHandled = DesignerHelpers.AdjustDataBinding(reportItemDelaigner, DragDrop.DataObjectNavigator);
									}

									if(!isHandled)
										AssignDataToTextbox(reportItemDelaigner, placeHolderDesigner.ReportItem, DragDrop.DataObjectNavigator);

									//break sizing:
									TrackingInfo = new MouseTrackingInfo();
									//break drag and drop:
									DragDrop = new DragDropInfo();
									return;
								}
							}
						}
					}
				}
				base.OnDragDrop(g, e);
			}

			/// <summary>
			/// Binds a newly created item to the first node of the dragged data when that node is a
			/// schema field; if it is not, nothing is set.
			/// </summary>
			private static void AssignDataToTextbox(ReportComponentDesigner reportItemDelaigner, ReportItem reportItem, DataObjectNavigator dataObjectNavigator)
			{
				var dataSet = dataObjectNavigator.GetObject() as IDataSet;
				ISchemaField schemaField = null;
				if (dataSet != null || dataObjectNavigator.Nodes.Count > 0) schemaField = dataObjectNavigator.Nodes[0].GetObject() as ISchemaField;
				if (schemaField != null)
				{
					// The numeric-or-date flag is passed so the expression built for the field can
					// take the field's type into account; the two out values are discarded.
					var expressionInfo = DesignerHelpers.GetFieldValueForCustomReportItem(reportItem, dataObjectNavigator, true, DesignerHelpers.IsNumericOrDateField(schemaField), out _, out _);
					reportItemDelaigner.SetShadowProperty("Value", expressionInfo);
					if (reportItemDelaigner is ImageDesigner)
					{
						// A field whose DataType is an array is treated as database image bytes;
						// any other type marks the image as embedded.
						var source = schemaField.DataType.IsArray ? (object)ImageSource.Database : ImageSource.Embedded;
						reportItemDelaigner.SetShadowProperty("Source", source);
						reportItemDelaigner.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
					}
				}
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			// When the first child arrives, the glyph area is repainted so the placeholder text is
			// removed; Paint draws it outside a master only while there are no items.
			if (Controls.Count == 1)
			{
				BehaviorService.Invalidate(ControlGlyph.Bounds);
			}
			base.OnControlAdded(e);
		}

		[ShadowPropertyAttribute("PropertySize", "PropertySizeDescription")]
		[LocalizedCategory("Layout")]
		[DisplayName("Size")]
		protected override DesignSize ComponentSize
		{
			get { return base.ComponentSize; }
			set
			{
				var report = GetReport();
				// A report that names a MasterReport cannot resize the placeholder, so the new
				// size is ignored there.
				if (report != null && !string.IsNullOrEmpty(report.MasterReport))
					return;
				base.ComponentSize = value;
			}
		}

		[ShadowPropertyAttribute("PropertyContentText", "PropertyContentTextDescription")]
		[Category("Data")]
		private string ContentText
		{
			get
			{
				// A missing "Text" custom property reads as an empty string.
				var textProperty = ReportItem.CustomProperties["Text"];
				return textProperty != null ? textProperty.Value.ToString() : string.Empty;
			}
			set
			{
				// The old entry is removed and a new definition is added, so the collection never
				// holds two "Text" properties.
				var textProperty = ReportItem.CustomProperties["Text"];
				if (textProperty != null)
					ReportItem.CustomProperties.Remove(textProperty);
				textProperty = new CustomPropertyDefinition("Text", ExpressionInfo.FromString(value));
				ReportItem.CustomProperties.Add(textProperty);
			}
		}

		[ShadowPropertyAttribute("PropertyConsumeWhiteSpace", "PropertyConsumeWhiteSpaceDescription")]
		[Category("Appearance")]
		[CplOnly]
		private bool ConsumeWhiteSpace
		{
			get
			{
				var consumeProperty = ReportItem.CustomProperties["ConsumeWhiteSpace"];
				// Stored as the string form of a bool; a missing property reads as false, and the
				// comparison ignores case, so "true" and "True" both count.
				return consumeProperty != null && consumeProperty.Value.ToString().Equals("True", StringComparison.InvariantCultureIgnoreCase);
			}
			set
			{
				var consumeProperty = ReportItem.CustomProperties["ConsumeWhiteSpace"];
				if (consumeProperty != null)
				{
					// An existing entry is updated in place; a new one is added only when none
					// exists.
					consumeProperty.Value = (ExpressionInfo)value.ToString();
					return;
				}
				ReportItem.CustomProperties.Add(new CustomPropertyDefinition("ConsumeWhiteSpace", (ExpressionInfo)value.ToString()));
			}
		}

		private Report GetReport()
		{
			PageReport reportDefinition;
			// Returns null for an item that is not sited or has no report definition;
			// ComponentSize then allows the change.
			if (ReportItem.Site == null || (reportDefinition = GetReportDefinition()) == null)
				return null;
			return reportDefinition.Report;
		}

		private bool IsMasterReport()
		{
			return MasterContentService != null && MasterContentService.IsMaster;
		}

		/// <summary>
		/// Draws the placeholder body and supplies snap targets, with the drag behaviour fixed when
		/// the glyph is constructed.
		/// </summary>
		private sealed class ContentPlaceHolderControlGlyph : ControlBodyGlyph
		{
			private const float DefaultFontSize = 8f;

			private readonly ContentPlaceHolderDesigner designer;
			public ContentPlaceHolderControlGlyph(BehaviorService behaviorService, ContentPlaceHolderDesigner designer) :
				base(behaviorService, designer, designer == null || !designer.SupportsComposition ?
					new DefaultControlBehavior() : new ContentPlaceHolderBehavior())
			{
				if (designer == null)
					throw new ArgumentNullException(nameof(designer));
				this.designer = designer;
			}

			public override void Paint(PaintEventArgs pe)
			{
				base.Paint(pe);
				// The clip area is filled white first, so the border, grid and text below are
				// drawn on a clean background.
				pe.Graphics.FillRectangle(Brushes.White, pe.ClipRectangle);
				var bounds = designer.BehaviorService.ControlRectInAdornerWindow(designer);
				using (var borderPen = new Pen(Brushes.Silver) { Alignment = PenAlignment.Inset })
					pe.Graphics.DrawRectangle(borderPen, bounds);
				if (designer.SupportsComposition && designer.ReportDesigner.DrawGrid)
				{
					// The transform moves grid drawing to the control's top-left corner; saving
					// and restoring the graphics state keeps that shift from affecting the text
					// drawn next.
					var state = pe.Graphics.Save();
					try
					{
						pe.Graphics.TranslateTransform(bounds.Left, bounds.Top);
						DesignerHelpers.DrawGrid(pe.Graphics, new Rectangle(0, 0, pe.ClipRectangle.Width, pe.ClipRectangle.Height), designer.ReportDesigner, DesignerHelpers.GetBackgroundColor(designer), designer.ConversionService, false);
					}
					finally { pe.Graphics.Restore(state); }
				}
				if (designer.IsMasterReport() || designer.ReportItem.ReportItems.Count == 0)
				{
					using (var font = GetTextFont())
					{
						var drawingRectangle = pe.ClipRectangle;
						// Shrinks the text area by 2 pixels on each side, so a 100x40 clip gives a
						// 96x36 box, and the centred text stays off the border.
						drawingRectangle.Inflate(-2, -2);
						using (var format = new StringFormat(StringFormat.GenericDefault)
						{

							LineAlignment = StringAlignment.Center,
							Alignment = StringAlignment.Center
						})
							pe.Graphics.DrawString(designer.ContentText, font, Brushes.DimGray, drawingRectangle, format);
					}
				}
			}

			private Font GetTextFont()
			{
				var fontFamily = FontFamily.GenericSansSerif.Name;
				// The base 8-point size is scaled by the conversion service so the text follows
				// the designer's zoom.
				var fontSize = designer.ConversionService.ScaleFontSize(DefaultFontSize);
				return new Font(fontFamily, fontSize);
			}

			internal override IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				// Without a site or designer host there is nothing to snap to, so an empty
				// sequence is returned.
				IServiceProvider site = Component?.Site;
				if (site == null) return Enumerable.Empty<Glyph>();
				IDesignerHost designerHost = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (designerHost == null) return Enumerable.Empty<Glyph>();
				// The glyphs of contained items are included, so items dragged inside the
				// placeholder can snap to their siblings as well as to the placeholder itself.
				var content = DesignerHelpers.GetItemGlyphs(designerHost, designer.ReportItem.ReportItems).SelectMany(a => a.GetAllSnapGlyphs());
				var glyphs = content.Concat(base.GetAllSnapGlyphs());
				return glyphs;
			}
		}

		#region ActionLists
		/// <summary>
		/// Supplies the smart-tag items for the placeholder.
		/// </summary>
		private sealed class PlaceHolderActionList : DesignerActionListBase
		{
			private readonly ContentPlaceHolderDesigner designer;

			public PlaceHolderActionList(ContentPlaceHolderDesigner designer) : base(designer)
			{
				this.designer = designer;
			}
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection();
				foreach (PropertyDescriptor property in designer.ShadowProperties.PropertyDescriptors)
				{
					if (!ReportComponentDesigner.IsDesignerProperty(property, typeof(CustomReportItem))) continue;
					// A property declared on this designer, such as ContentText, is edited on the
					// designer; any other property is edited on the underlying report item.
					items.Add(new PropertyActionItem(property, property.ComponentType == typeof(ContentPlaceHolderDesigner) ? (IComponent)designer : designer.ReportItem));
				}
				// Composite commands are offered only when the placeholder can contain items.
				if (designer.SupportsComposition) InferCommandItems(this, items);
				return items;
			}
		}
		#endregion
	}
}
