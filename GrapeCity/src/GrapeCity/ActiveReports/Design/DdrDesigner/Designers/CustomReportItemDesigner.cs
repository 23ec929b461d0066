using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.CustomReportItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DataObjectNavigator =
	GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// The base report item designer.
	/// </summary>
	[ToolboxItem(false)]
	public class CustomReportItemDesigner : ReportItemContainerDesigner
	{
		private CustomReportItemBodyGlyph _controlGlyph;

		/// <summary>
		/// The custom properties.
		/// </summary>
		private CustomPropertyCollectionWrapper _customProperties;

		/// <summary>
		/// The supports composition.
		/// </summary>
		private bool _supportsComposition;

		/// <summary>
		/// The is allowed inside report part.
		/// </summary>
		protected internal override bool IsAllowedInsideReportPart { get; } = false;

		/// <summary>
		/// Gets ControlGlyph.
		/// </summary>
		public override Glyph ControlGlyph =>
			_controlGlyph ?? (_controlGlyph = new CustomReportItemBodyGlyph(BehaviorService, this));

		/// <summary>
		/// Gets the report item.
		/// </summary>
		protected CustomReportItem ReportItem => (CustomReportItem)base.ReportItem;

		/// <summary>
		/// The initialize.
		/// </summary>
		/// <param name="component">
		/// The component.
		/// </param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Custom items start without composition, which also installs the action list and a
			// glyph with DefaultControlBehavior.
			SupportsComposition = false;
		}

		/// <summary>
		/// The can accept.
		/// </summary>
		/// <param name="data">
		/// The data.
		/// </param>
		/// <returns>
		/// The <see cref="CompositionCapabilities"/>.
		/// </returns>
		public override CompositionCapabilities CanAccept(object data)
		{
			// Report data is rejected before the composition check, so a data drop is refused even
			// when composition is on.
			if (data is DataObjectNavigator navigator &&
				navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
				return new CompositionCapabilities(false);

			if (!SupportsComposition)
				return new CompositionCapabilities(false, false);

			return base.CanAccept(data);
		}

		/// <summary>
		/// The add.
		/// </summary>
		/// <param name="designerType">
		/// The designer type.
		/// </param>
		/// <param name="location">
		/// The location.
		/// </param>
		/// <param name="size">
		/// The size.
		/// </param>
		/// <returns>
		/// The <see cref="ReportItem"/>.
		/// </returns>
		public override ReportItem Add(Type designerType, DesignPoint location, DesignSize size)
		{
			// When composition is off, nothing is added and callers receive null.
			if (!SupportsComposition)
				return null;

			return base.Add(designerType, location, size);
		}

		/// <summary>
		/// Gets the Custom properties.
		/// </summary>
		[Category("Data")]
		[ShadowProperty("CustomReportItemPropertyCustomProperties", "CustomReportItemPropertyCustomPropertiesDescription")]
		[Browsable(false)]
		public CustomPropertyCollectionWrapper CustomProperties
		{
			get
			{
				if (_customProperties == null)
				{
					// The wrapper is created on first use over the item's current collection and
					// is then reused.
					_customProperties = new CustomPropertyCollectionWrapper(ReportItem.CustomProperties);
				}

				return _customProperties;
			}
		}

		/// <summary>
		/// Gets or sets the accessible description of the report item.
		/// </summary>
		[ShadowProperty("PropertyAccessibleDescriptionName", "PropertyAccessibleDescriptionDescription")]
		[Category("Misc")]
		internal ExpressionInfo AccessibleInfo
		{
			get => ReportItem.AccessibleDescription;
			set => ReportItem.AccessibleDescription = value;
		}

		/// <summary>
		/// The copy report item properties.
		/// </summary>
		/// <param name="fromItem">
		/// The from item.
		/// </param>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			var cri = fromItem as CustomReportItem;
			if (ReportItem == null || cri == null)
				return;

			ReportItem.Type = cri.Type;
			ReportItem.AltReportItem = cri.AltReportItem;
			ReportItem.Custom = cri.Custom;
			ReportItem.CustomData = cri.CustomData;
			// AddRange appends to the existing properties rather than replacing them.
			ReportItem.CustomProperties.AddRange(cri.CustomProperties);
			ReportItem.InnerXml = cri.InnerXml;
		}

		/// <summary>
		/// The on item paint.
		/// </summary>
		/// <param name="pe">
		/// The pe.
		/// </param>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		protected virtual bool OnItemPaint(PaintEventArgs pe)
		{
			// Subclasses return true to draw the item themselves, which skips the default
			// captioned box.
			return false;
		}

		/// <summary>
		/// The supports composition.
		/// </summary>
		public override bool SupportsComposition
		{
			get => _supportsComposition;

			set
			{
				_supportsComposition = value;

				// Earlier DefaultCustomActionList entries are removed so that each set leaves a
				// single list. The i-- compensates for the shift after a removal.
				for (var i = 0; i < ActionLists.Count; i++)
				{
					if (ActionLists[i] is DefaultCustomActionList)
						ActionLists.RemoveAt(i--);
				}

				ActionLists.Add(new DefaultCustomActionList(this));
				// The glyph is rebuilt because its behavior depends on SupportsComposition.
				_controlGlyph = new CustomReportItemBodyGlyph(BehaviorService, this);
			}
		}

		/// <summary>
		/// The can be report part.
		/// </summary>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		protected internal override bool CanBeReportPart()
		{
			return false;
		}

		/// <summary>
		/// The custom report item body glyph.
		/// </summary>
		private sealed class CustomReportItemBodyGlyph : ControlBodyGlyph
		{
			/// <summary>
			/// The _designer.
			/// </summary>
			private readonly CustomReportItemDesigner _designer;

			/// <summary>
			/// Initializes a new instance of the <see cref="CustomReportItemBodyGlyph"/> class.
			/// </summary>
			/// <param name="a">
			/// The a.
			/// </param>
			/// <param name="b">
			/// The b.
			/// </param>
			public CustomReportItemBodyGlyph(BehaviorService a, CustomReportItemDesigner b) : base(a, b,
				b != null && b.SupportsComposition
					? new SnapDragControlBehavior()
					: new DefaultControlBehavior())
			{
				if (b == null)
				{
					throw new ArgumentNullException("designer");
				}

				_designer = b;
			}

			/// <summary>
			/// Gets the designer.
			/// </summary>
			private CustomReportItemDesigner Designer
			{
				get { return _designer; }
			}

			/// <summary>
			/// The paint.
			/// </summary>
			/// <param name="a">
			/// The a.
			/// </param>
			public override void Paint(PaintEventArgs a)
			{
				base.Paint(a);
				if (_designer.OnItemPaint(a))
				{
					return;
				}

				// The caption is the short type name plus a custom marker.
				var caption = GetReportItemTypeCaption(Designer.ReportItem.Type) + " (" +
							  CommonResources.CustomTitle + ")";
				using (var bb = GetBackgroundBrush())
				using (var fb = GetForegroundBrush())
				using (var font = GetCaptionFont())
				{
					// The box is filled with the system control colour and given a raised 3D
					// border. The text is inset 2 pixels from each edge.
					a.Graphics.FillRectangle(bb, a.ClipRectangle);
					ControlPaint.DrawBorder3D(a.Graphics, a.ClipRectangle, Border3DStyle.RaisedOuter);

					var r = a.ClipRectangle;
					r.Inflate(-2, -2);
					a.Graphics.DrawString(caption, font, fb, r);
				}
			}

			/// <summary>
			/// The get background brush.
			/// </summary>
			/// <returns>
			/// The <see cref="Brush"/>.
			/// </returns>
			private static Brush GetBackgroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.Control));
			}

			/// <summary>
			/// The get foreground brush.
			/// </summary>
			/// <returns>
			/// The <see cref="Brush"/>.
			/// </returns>
			private static Brush GetForegroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.ControlText));
			}

			/// <summary>
			/// The get caption font.
			/// </summary>
			/// <returns>
			/// The <see cref="Font"/>.
			/// </returns>
			private static Font GetCaptionFont()
			{
				return new Font(FontFamily.GenericSansSerif.Name, 8f);
			}

			/// <summary>
			/// The get report item type caption.
			/// </summary>
			/// <param name="a">
			/// The a.
			/// </param>
			/// <returns>
			/// The <see cref="string"/>.
			/// </returns>
			[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
			private static string GetReportItemTypeCaption(string a)
			{
				if (string.IsNullOrEmpty(a))
					return a;

				try
				{
					// The short name is the part before the first comma, taken after its last dot.
					// For example, "A.B.Chart, Lib" gives "Chart". A name with no comma is
					// returned unchanged.
					var i = a.IndexOf(',');
					if (i >= 0 && i < a.Length)
					{
						var s = a.Substring(0, i);
						var j = s.LastIndexOf('.') + 1;
						// When the part before the comma ends with a dot, j equals its length, and
						// the whole part is returned.
						return (j >= 0 && j < s.Length) ? s.Substring(j) : s;
					}
				}
				catch (ArgumentException)
				{
				}

				return a;
			}
		}

		/// <summary>
		/// The default custom action list.
		/// </summary>
		private sealed class DefaultCustomActionList : ReportItemCompositeCommands
		{
			/// <summary>
			/// The _designer.
			/// </summary>
			private readonly CustomReportItemDesigner _designer;

			/// <summary>
			/// Initializes a new instance of the <see cref="DefaultCustomActionList"/> class.
			/// </summary>
			/// <param name="a">
			/// The a.
			/// </param>
			public DefaultCustomActionList(CustomReportItemDesigner a)
				: base(a)
			{
				_designer = a;
			}

			/// <summary>
			/// The get sorted action items.
			/// </summary>
			/// <returns>
			/// The <see cref="Actions.DesignerActionItemCollection"/>.
			/// </returns>
			public override Actions.DesignerActionItemCollection GetSortedActionItems()
			{
				var collection = new Actions.DesignerActionItemCollection();
				foreach (PropertyDescriptor a in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (IsDesignerProperty(a, typeof(CustomReportItem)))
					{
						collection.Add(new Actions.DesignerActionPropertyItem(a,
							a.ComponentType == typeof(CustomReportItemDesigner) ? _designer : (IComponent)_designer.ReportItem));
					}
				}

				if (_designer.SupportsComposition)
				{
					InferCommandItems(this, collection);
				}

				return collection;
			}

			/// <summary>
			/// The on report properties.
			/// </summary>
			/// <param name="a">
			/// The a.
			/// </param>
			/// <param name="b">
			/// The b.
			/// </param>
			/// <returns>
			/// The <see cref="CommandStatus"/>.
			/// </returns>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection a, out ICollection b)
			{
				b = null;
				var peekExecutionContext = (CommandID)PeekExecutionContext();

				if (peekExecutionContext == null)
				{
					return CommandStatus.UnsupportedCommand;
				}

				// Command IDs 397 and 28 both open the smart-tag UI for the component. Every other
				// ID still reports NoError.
				if (peekExecutionContext.ID == 397 || peekExecutionContext.ID == 28)
				{
					if (Component != null && Component.Site != null)
					{
						((Services.UI.DesignerActionUIService)Component.Site.GetService(
							 typeof(Services.UI.DesignerActionUIService)))
						 .ShowUI(Component);
					}
				}

				return CommandStatus.NoError;
			}
		}
	}
}
