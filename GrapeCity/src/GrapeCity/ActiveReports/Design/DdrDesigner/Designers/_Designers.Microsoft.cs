/*
 * Designs a content placeholder, a CustomReportItem whose behaviour turns on whether the
 * MasterContentService reports a master report. In a master report, composition is off and only
 * ContentText and ConsumeWhiteSpace join the size, location, name and ID properties as applicable.
 * In a content report, composition is on, every shadow property is made read-only, the glyph
 * cannot be moved, and report data dropped on it becomes a bound TextBox or Image. Setting
 * SupportsComposition rebuilds both the action list and the glyph, because the glyph picks its
 * drag behaviour once, in its constructor. The glyph paints a white box with a silver border, an
 * optional grid and the placeholder caption.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// The designer is hidden from the toolbox but still carries a bitmap and a control name, so it
	/// is only created for placeholder items already in the report.
	/// </summary>
	[System.Runtime.InteropServices.Guid("42708BB1-54C2-42F9-9803-D2680ED9BD70")]
	[System.ComponentModel.ToolboxItem(false)]
	[System.Drawing.ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources), "ContentPlaceHolder.bmp")]
	[GrapeCity.ActiveReports.Design.Win.Internal.ControlNameAttribute("ContentPlaceHolder")]
	public sealed class ContentPlaceHolderDesigner : ReportItemContainerDesigner
	{
		public override void Initialize(global::System.ComponentModel.IComponent component)
		{
			// Base initialization runs first, because the SupportsComposition setter below uses
			// ActionLists and BehaviorService.
			base.Initialize(component);
			// Composition is the opposite of master mode: a content report fills the placeholder
			// with items, and a master report only defines it.
			this.SupportsComposition = !this.IsMasterReport();
			// In a content report the placeholder's own settings come from the master, so every
			// ShadowProperty entry is locked; entries of another type are skipped by the
			// null-conditional call.
			if (!this.IsMasterReport())
			{
				foreach (string text in base.ShadowProperties.PropertyNames)
				{
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty shadowProperty = base.ShadowProperties[text] as global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty;
					shadowProperty?.SetReadonly(new bool?(true));
				}
			}
		}

		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			// New placeholders start with the localized caption, which is stored as the "Text"
			// custom property through the ContentText setter.
			this.ContentText = global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ContentPlaceHolderText;
		}

		public override global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph ControlGlyph
		{
			get
			{
				// The glyph is created lazily here, but the SupportsComposition setter replaces
				// it, so callers should not keep an old reference after the mode changes.
				return this.controlGlyph ?? (this.controlGlyph = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderControlGlyph(base.BehaviorService, this));
			}
		}

		internal global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem ReportItem
		{
			get
			{
				// The cast throws InvalidCastException if the underlying item is not a
				// CustomReportItem.
				return (global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem)base.ReportItem;
			}
		}

		protected override bool IsApplicable(string propertyName)
		{
			string text = propertyName;
			// Size, location, name and ID always apply. ContentText and ConsumeWhiteSpace apply
			// only in a master report. Any other name, for example "Value", returns false in both
			// modes.
			if (!(text == "ComponentSize") && !(text == "ComponentLocation") && !(text == "ComponentName") && !(text == "ID"))
			{
				return this.IsMasterReport() && (text == "ContentText" || text == "ConsumeWhiteSpace");
			}
			return true;
		}

		public override void CopyReportItemProperties(global::GrapeCity.ActiveReports.PageReportModel.ReportItem fromItem)
		{
			global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem customReportItem = fromItem as global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
			// Copying is a no-op unless this designer has an item and the source is also a
			// CustomReportItem.
			if (this.ReportItem == null || customReportItem == null)
			{
				return;
			}
			this.ReportItem.Type = customReportItem.Type;
			this.ReportItem.AltReportItem = customReportItem.AltReportItem;
			this.ReportItem.Custom = customReportItem.Custom;
			this.ReportItem.CustomData = customReportItem.CustomData;
			// AddRange appends the source's custom properties to whatever this item already holds;
			// it does not replace them.
			this.ReportItem.CustomProperties.AddRange(customReportItem.CustomProperties);
			this.ReportItem.InnerXml = customReportItem.InnerXml;
		}

		public override bool SupportsComposition
		{
			get
			{
				return this.supportsComposition;
			}
			set
			{
				// The backing field is set before the glyph is rebuilt, because the glyph
				// constructor reads SupportsComposition to pick its behaviour.
				this.supportsComposition = value;
				// Every earlier PlaceHolderActionList is removed so that exactly one stays after
				// each set. The index steps back after RemoveAt so the entry that shifts into slot
				// i is still checked.
				for (int i = 0; i < base.ActionLists.Count; i++)
				{
					if (base.ActionLists[i] is global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.PlaceHolderActionList)
					{
						base.ActionLists.RemoveAt(i--);
					}
				}
				base.ActionLists.Add(new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.PlaceHolderActionList(this));
				// The behaviour is chosen in the constructor: ContentPlaceHolderBehavior when
				// composition is on, DefaultControlBehavior otherwise. The old glyph is therefore
				// dropped, not updated.
				this.controlGlyph = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderControlGlyph(base.BehaviorService, this);
			}
		}

		public override global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CompositionCapabilities CanAccept(object data)
		{
			// Without composition nothing may be dropped in; this returns the two-flag form
			// (false, false), as the master-mode placeholder does.
			if (!this.SupportsComposition)
			{
				return new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CompositionCapabilities(false, false);
			}
			// Data that itself contains a content placeholder is refused, so placeholders never
			// nest.
			if (global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.DataContainsContentPlaceHolder(base.GetDesignerHost(), data))
			{
				return new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CompositionCapabilities(false);
			}
			return base.CanAccept(data);
		}

		protected override void OnControlAdded(global::System.Windows.Forms.ControlEventArgs e)
		{
			// When the first child arrives, the glyph area is repainted; the glyph draws its
			// caption in a content report only while the item has no report items.
			if (this.Controls.Count == 1)
			{
				base.BehaviorService.Invalidate(this.ControlGlyph.Bounds);
			}
			base.OnControlAdded(e);
		}

		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertySize", "PropertySizeDescription")]
		[LocalizedCategory("Layout")]
		[global::System.ComponentModel.DisplayName("Size")]
		protected override global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize ComponentSize
		{
			get
			{
				return base.ComponentSize;
			}
			set
			{
				global::GrapeCity.ActiveReports.PageReportModel.Report report = this.GetReport();
				// When the report names a master report, size edits are dropped silently and the
				// placeholder keeps the size it had.
				if (report != null && !string.IsNullOrEmpty(report.MasterReport))
				{
					return;
				}
				base.ComponentSize = value;
			}
		}

		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyContentText", "PropertyContentTextDescription")]
		[global::System.ComponentModel.Category("Data")]
		private string ContentText
		{
			get
			{
				// The caption is stored as the "Text" custom property. If there is none, an empty
				// string is returned rather than null.
				global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition customPropertyDefinition = this.ReportItem.CustomProperties["Text"];
				if (customPropertyDefinition != null)
				{
					return customPropertyDefinition.Value.ToString();
				}
				return string.Empty;
			}
			set
			{
				// The old "Text" entry is removed before a new one is added, so at most one "Text"
				// entry is left after this setter. The string is wrapped with
				// ExpressionInfo.FromString.
				global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition customPropertyDefinition = this.ReportItem.CustomProperties["Text"];
				if (customPropertyDefinition != null)
				{
					this.ReportItem.CustomProperties.Remove(customPropertyDefinition);
				}
				customPropertyDefinition = new global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition("Text", global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(value));
				this.ReportItem.CustomProperties.Add(customPropertyDefinition);
			}
		}

		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyConsumeWhiteSpace", "PropertyConsumeWhiteSpaceDescription")]
		[global::System.ComponentModel.Category("Appearance")]
		[global::GrapeCity.ActiveReports.PageReportModel.CplOnly]
		private bool ConsumeWhiteSpace
		{
			get
			{
				global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition customPropertyDefinition = this.ReportItem.CustomProperties["ConsumeWhiteSpace"];
				// Only a stored value of "True", in any letter case, reads as true. A missing
				// property, "False" or "1" all read as false. Because bool.ToString yields "True"
				// or "False", the setter's values round-trip.
				return customPropertyDefinition != null && customPropertyDefinition.Value.ToString().Equals("True", global::System.StringComparison.InvariantCultureIgnoreCase);
			}
			set
			{
				global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition customPropertyDefinition = this.ReportItem.CustomProperties["ConsumeWhiteSpace"];
				// Unlike ContentText, an existing entry is updated in place; a new entry is added
				// only when none exists.
				if (customPropertyDefinition != null)
				{
					customPropertyDefinition.Value = value.ToString();
					return;
				}
				this.ReportItem.CustomProperties.Add(new global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition("ConsumeWhiteSpace", value.ToString()));
			}
		}

		private global::GrapeCity.ActiveReports.PageReportModel.Report GetReport()
		{
			global::GrapeCity.ActiveReports.PageReport reportDefinition;
			// Returns null when the item is not sited or no report definition is found, so callers
			// such as the ComponentSize setter must check for null.
			if (this.ReportItem.Site == null || (reportDefinition = this.GetReportDefinition()) == null)
			{
				return null;
			}
			return reportDefinition.Report;
		}

		private bool IsMasterReport()
		{
			// With no MasterContentService the designer is treated as not being in a master
			// report, so a stand-alone placeholder takes the content-report path.
			return base.MasterContentService != null && base.MasterContentService.IsMaster;
		}

		/// <summary>
		/// Glyph cache filled by ControlGlyph and replaced on every SupportsComposition set.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderControlGlyph controlGlyph;

		/// <summary>
		/// Backing field for SupportsComposition. Initialize sets it from IsMasterReport.
		/// </summary>
		private bool supportsComposition;

		/// <summary>
		/// Drag behaviour used by placeholder glyphs while composition is on, that is, in a content
		/// report.
		/// </summary>
		private sealed class ContentPlaceHolderBehavior : global::GrapeCity.ActiveReports.Design.Win.Internal.SnapDragControlBehavior
		{
			public override bool CanMoveGlyph(global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph a)
			{
				// A placeholder in a content report keeps the position set by its master, so
				// moving it is refused. Any other glyph, or a master placeholder, follows the base
				// rules.
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderControlGlyph contentPlaceHolderControlGlyph = a as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderControlGlyph;
				if (contentPlaceHolderControlGlyph != null)
				{
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner contentPlaceHolderDesigner;
					if ((contentPlaceHolderDesigner = contentPlaceHolderControlGlyph.ComponentDesigner as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner) != null && !contentPlaceHolderDesigner.IsMasterReport())
					{
						return false;
					}
				}
				return base.CanMoveGlyph(a);
			}

			internal override bool CanAutoResizeGlyph(global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph a)
			{
				// Auto-resize is allowed for every glyph this behaviour handles.
				return true;
			}

			public override void OnDragDrop(global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph a, global::System.Windows.Forms.DragEventArgs b)
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderControlGlyph contentPlaceHolderControlGlyph = a as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderControlGlyph;
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner contentPlaceHolderDesigner;
				// Each guard below hands the drop to the base behaviour unless the target is a
				// placeholder glyph.
				if (contentPlaceHolderControlGlyph == null || (contentPlaceHolderDesigner = contentPlaceHolderControlGlyph.ComponentDesigner as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner) == null)
				{
					base.OnDragDrop(a, b);
					return;
				}
				// The custom path also requires an active drag with a behaviour service, non-null
				// data, and an allowed effect that includes Copy or Move.
				if (!base.DragDrop.Dragging || base.DragDrop.BehaviorService == null || b == null || b.Data == null || (b.AllowedEffect & (global::System.Windows.Forms.DragDropEffects.Copy | global::System.Windows.Forms.DragDropEffects.Move)) == (global::System.Windows.Forms.DragDropEffects)0)
				{
					base.OnDragDrop(a, b);
					return;
				}
				// It also needs a data navigator, no report glyphs being dragged (Glyphs is null),
				// and a container glyph that has a designer.
				if (base.DragDrop.DataObjectNavigator == null || base.DragDrop.Glyphs != null || base.DragDrop.ContainerGlyph == null || base.DragDrop.ContainerGlyph.ComponentDesigner == null)
				{
					base.OnDragDrop(a, b);
					return;
				}
				// The composite designer is read from the container before DragDrop is replaced
				// below.
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner reportItemCompositeDesigner = base.DragDrop.ContainerGlyph.ComponentDesigner as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner;
				// Only report-data items, such as fields, parameters or images, are handled here.
				// Other categories go to the base behaviour.
				if (base.DragDrop.DataObjectNavigator.ObjectCategory != global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator.Category.ReportData)
				{
					base.OnDragDrop(a, b);
					return;
				}
				// Dragged glyphs are cleared and a fresh DragDropInfo is built from this drop. The
				// later reads of ContainerGlyph and DataObjectNavigator come from that new info.
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior.ClearDraggedGlyphs(a);
				base.DragDrop = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior.DragDropInfo(this, a, b, false);
				global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem;
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner reportItemDesigner = null;
				// If the container cannot hold items, its own designer becomes the binding target
				// and no new item is created.
				if (reportItemCompositeDesigner == null)
				{
					reportItemDesigner = base.DragDrop.ContainerGlyph.ComponentDesigner as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner;
				}
				else
				{
					// Embedded images, and data that DesignerUtilities judges suitable for an
					// image, create an Image; everything else creates a TextBox.
					global::System.Type type = ((base.DragDrop.DataObjectNavigator.GetObject() is global::GrapeCity.ActiveReports.PageReportModel.EmbeddedImageCollection || global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDataSuitableForImage(base.DragDrop.DataObjectNavigator)) ? typeof(global::GrapeCity.ActiveReports.PageReportModel.Image) : typeof(global::GrapeCity.ActiveReports.PageReportModel.TextBox));
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner contentPlaceHolderDesigner2 = contentPlaceHolderDesigner;
					// The drop point is turned into grid coordinates by the placeholder's
					// conversion service, and the item is added with a default size.
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint designPoint = contentPlaceHolderDesigner2.ConversionService.ToGridPoint(base.DragDrop.PointInClient());
					reportItem = reportItemCompositeDesigner.Add(type, designPoint, default(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize));
					// The new item's designer is looked up through the designer host of the item's
					// site. If Add returned null or the item has no site, the target designer
					// stays null.
					if (reportItem != null && reportItem.Site != null)
					{
						global::System.ComponentModel.Design.IDesignerHost designerHost = reportItem.Site.GetService(typeof(global::System.ComponentModel.Design.IDesignerHost)) as global::System.ComponentModel.Design.IDesignerHost;
						if (designerHost != null)
						{
							reportItemDesigner = designerHost.GetDesigner(reportItem) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner;
						}
					}
				}
				bool flag = false;
				object @object = base.DragDrop.DataObjectNavigator.GetObject();
				// AdjustDataBinding is tried only for an image designer, or for a text item when
				// the dragged object is the Report or its parameter collection. Otherwise flag
				// stays false.
				if (reportItemDesigner != null && (reportItemDesigner is global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ImageDesigner || (reportItemDesigner is global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner && (@object is global::GrapeCity.ActiveReports.PageReportModel.Report || @object is global::GrapeCity.ActiveReports.PageReportModel.ReportParameterCollection))))
				{
					flag = global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.AdjustDataBinding(reportItemDesigner, base.DragDrop.DataObjectNavigator);
				}
				if (!flag)
				{
					// If no special binding was made, the field is bound through
					// AssignDataToTextbox, using the placeholder's item for the expression.
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderBehavior.AssignDataToTextbox(reportItemDesigner, contentPlaceHolderDesigner.ReportItem, base.DragDrop.DataObjectNavigator);
				}
				// Tracking and drag state are reset so the next mouse action starts clean.
				base.TrackingInfo = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior.MouseTrackingInfo();
				base.DragDrop = default(global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior.DragDropInfo);
			}

			private static void AssignDataToTextbox(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner a, global::GrapeCity.ActiveReports.PageReportModel.ReportItem b, global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator c)
			{
				// The navigator's object is read as an IDataSet here, but only its first child
				// node takes part in the binding below.
				global::GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet = c.GetObject() as global::GrapeCity.ActiveReports.PageReportModel.IDataSet;
				global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField schemaField = null;
				// The first child node, if any, is read as the field.
				if (c.Nodes.Count > 0)
				{
					schemaField = c.Nodes[0].GetObject() as global::GrapeCity.ActiveReports.Design.Win.Internal.SchemaField;
				}
				// Nothing is assigned when the first node is not a SchemaField or when there are
				// no nodes.
				if (schemaField != null)
				{
					string text;
					string text2;
					// The Value expression is built for the placeholder's item, and the field's
					// numeric-or-date status is passed along to shape the expression.
					global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expressionInfo = global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetFieldValueForCustomReportItem(b, c, true, global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsNumericOrDateField(schemaField), out text, out text2);
					a.SetShadowProperty("Value", expressionInfo);
					if (a is global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ImageDesigner)
					{
						// An array-typed field, such as a byte array column, makes the image
						// source Database; any other type makes it External. The MIME type is
						// fixed to image/bmp either way.
						global::GrapeCity.ActiveReports.PageReportModel.ImageSource imageSource = (schemaField.DataType.IsArray ? global::GrapeCity.ActiveReports.PageReportModel.ImageSource.Database : global::GrapeCity.ActiveReports.PageReportModel.ImageSource.External);
						a.SetShadowProperty("Source", imageSource);
						a.SetShadowProperty("MIMEType", global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("image/bmp"));
					}
				}
			}
		}

		private sealed class ContentPlaceHolderControlGlyph : global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph
		{
			/// <summary>
			/// The behaviour is chosen before the null check runs, and the conditional already
			/// handles a null designer before the ArgumentNullException below.
			/// </summary>
			public ContentPlaceHolderControlGlyph(global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService a, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner b)
				: base(a, b, (b == null || !b.SupportsComposition) ? new global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior() : new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner.ContentPlaceHolderBehavior())
			{
				if (b == null)
				{
					throw new global::System.ArgumentNullException("designer");
				}
				this.designer = b;
			}

			public override void Paint(global::System.Windows.Forms.PaintEventArgs a)
			{
				base.Paint(a);
				global::System.Drawing.Graphics graphics = a.Graphics;
				global::System.Drawing.Brush white = global::System.Drawing.Brushes.White;
				global::System.Drawing.Rectangle clipRectangle = a.ClipRectangle;
				// The clip area is cleared to white first, so the border, grid and caption are
				// drawn over a plain background.
				graphics.FillRectangle(white, clipRectangle);
				global::System.Drawing.Rectangle rectangle = this.designer.BehaviorService.ControlRectInAdornerWindow(this.designer);
				using (global::System.Drawing.Pen pen = new global::System.Drawing.Pen(global::System.Drawing.Brushes.Silver))
				{
					// Inset alignment keeps the silver border inside the control rectangle, which
					// is taken in adorner-window coordinates.
					pen.Alignment = global::System.Drawing.Drawing2D.PenAlignment.Inset;
					graphics = a.Graphics;
					clipRectangle = rectangle;
					graphics.DrawRectangle(pen, clipRectangle);
				}
				// The grid is drawn only in composition mode when the report designer's DrawGrid
				// setting is on.
				if (this.designer.SupportsComposition && this.designer.ReportDesigner.DrawGrid)
				{
					// The graphics state is saved so that the translation to the control's
					// top-left corner, which puts the grid origin on the item, does not carry over
					// to the caption drawing.
					global::System.Drawing.Drawing2D.GraphicsState graphicsState = a.Graphics.Save();
					try
					{
						a.Graphics.TranslateTransform((float)rectangle.Left, (float)rectangle.Top);
						global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.DrawGrid(a.Graphics, new global::System.Drawing.Rectangle(0, 0, a.ClipRectangle.Width, a.ClipRectangle.Height), this.designer.ReportDesigner, global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetBackgroundColor(this.designer), this.designer.ConversionService, false);
					}
					finally
					{
						a.Graphics.Restore(graphicsState);
					}
				}
				// The caption shows on every master placeholder, but on a content placeholder only
				// while it has no report items.
				if (this.designer.IsMasterReport() || this.designer.ReportItem.ReportItems.Count == 0)
				{
					using (global::System.Drawing.Font textFont = this.GetTextFont())
					{
						global::System.Drawing.Rectangle clipRectangle2 = a.ClipRectangle;
						// Shrinking the clip rectangle by 2 pixels on each side keeps the centered
						// caption off the border.
						clipRectangle2.Inflate(-2, -2);
						using (global::System.Drawing.StringFormat stringFormat = new global::System.Drawing.StringFormat(global::System.Drawing.StringFormat.GenericDefault)
						{
							LineAlignment = global::System.Drawing.StringAlignment.Center,
							Alignment = global::System.Drawing.StringAlignment.Center
						})
						{
							a.Graphics.DrawString(this.designer.ContentText, textFont, global::System.Drawing.Brushes.DimGray, clipRectangle2, stringFormat);
						}
					}
				}
			}

			private global::System.Drawing.Font GetTextFont()
			{
				// The base size of 8 is scaled by the conversion service, so the caption follows
				// the designer's zoom. The caller owns and disposes the font.
				return new global::System.Drawing.Font(global::System.Drawing.FontFamily.GenericSansSerif.Name, this.designer.ConversionService.ScaleFontSize(8f));
			}

			internal override global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph> GetAllSnapGlyphs()
			{
				global::System.IServiceProvider serviceProvider = ((base.Component != null) ? base.Component.Site : null);
				// Without a site or designer host there are no snap targets, so an empty sequence
				// is returned.
				if (serviceProvider == null)
				{
					return global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph>();
				}
				global::System.ComponentModel.Design.IDesignerHost designerHost = serviceProvider.GetService(typeof(global::System.ComponentModel.Design.IDesignerHost)) as global::System.ComponentModel.Design.IDesignerHost;
				if (designerHost == null)
				{
					return global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph>();
				}
				// Snap targets are the child items' glyphs, flattened through each one's own
				// GetAllSnapGlyphs, followed by the base glyph's snap targets.
				return global::System.Linq.Enumerable.Concat<global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph>(global::System.Linq.Enumerable.SelectMany<global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph, global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph>(global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetItemGlyphs(designerHost, this.designer.ReportItem.ReportItems), (global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph a) => a.GetAllSnapGlyphs()), base.GetAllSnapGlyphs());
			}

			private const float DefaultFontSize = 8f;

			private readonly global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner designer;
		}

		private sealed class PlaceHolderActionList : global::GrapeCity.ActiveReports.Design.Win.Internal.ReportItemCompositeCommands
		{
			public PlaceHolderActionList(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner a)
				: base(a)
			{
				this.designer = a;
			}

			public override global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection GetSortedActionItems()
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection designerActionItemCollection = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection();
				// Each shadow property that IsDesignerProperty accepts for CustomReportItem
				// becomes a property item in the action panel.
				foreach (global::System.ComponentModel.PropertyDescriptor propertyDescriptor in this.designer.ShadowProperties.PropertyDescriptors)
				{
					if (global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem)))
					{
						// Properties declared on this designer type are edited on the designer;
						// all others are edited directly on the report item.
						designerActionItemCollection.Add(new global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem(propertyDescriptor, (propertyDescriptor.ComponentType == typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner)) ? this.designer : (global::System.ComponentModel.IComponent)this.designer.ReportItem));
					}
				}
				// Composite commands are added only when the placeholder accepts child items.
				if (this.designer.SupportsComposition)
				{
					base.InferCommandItems(this, designerActionItemCollection);
				}
				return designerActionItemCollection;
			}

			private readonly global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner designer;
		}
	}
}
