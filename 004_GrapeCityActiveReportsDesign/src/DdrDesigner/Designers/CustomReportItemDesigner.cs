using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.CustomReportItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using CommandID = System.ComponentModel.Design.CommandID;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using ComponentActionList = GrapeCity.ActiveReports.Design.Win.Internal.ReportItemCompositeCommands;
	/// <summary>
	/// The designer class assigned to the reportItem component.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never),
	ToolboxItem(false)]
	public class CustomReportItemDesigner : ReportItemContainerDesigner
	{
		#region Fields

		private CustomPropertyCollectionWrapper _customProperties;
		private bool _supportsComposition;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new designer instance.
		/// </summary>
		public CustomReportItemDesigner()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// ControlGlyph is our body glyph created with body
		/// selection behavior that will handle direct mouse gestures
		/// as well as keyboard gestures.
		/// </summary>
		public override Behavior.Glyph ControlGlyph
		{
			get => _controlGlyph ??= new CustomReportItemBodyGlyph(BehaviorService, this);
		}

		/// <summary>
		/// This implementation calls the base class and disables composition.
		/// </summary>
		/// <param name="component"></param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Runs after base.Initialize so ActionLists and BehaviorService are ready when the
			// setter rebuilds the action list and glyph.
			SupportsComposition = false;
		}

		/// <summary>
		/// Returns an indication whether this component can accept inserting of the object with the specified type.
		/// </summary>
		/// <param name="data">An object for which the container should check its ability to accept</param>
		/// <returns>An object containing compositional capabilities of the container in relation to the object passed in the <paramref name="data"/> param</returns>
		public override CompositionCapabilities CanAccept(object data)
		{
			// Dragged report data is refused before the composition check, so it is rejected even
			// when composition is on.
			if (data is DataObjectNavigator navigator && navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
			{
				return new CompositionCapabilities(false);
			}

			if (!this.SupportsComposition)
			{
				// The two-argument form is used here, separate from the data case above.
				return new CompositionCapabilities(false, false);
			}

			return base.CanAccept(data);
		}

		/// <summary>
		/// Add a reportItem to the reportItem container
		/// </summary>
		public override PageReportModel.ReportItem Add(Type designerType, DesignPoint location, DesignSize size)
		{
			// Returns null instead of adding, so callers must handle a null item when composition
			// is off.
			if (!this.SupportsComposition)
			{
				return null;
			}

			return base.Add(designerType, location, size);
		}

		#endregion Public Methods

		#region Protected Properties

		/// <summary>
		/// This returns the component that this designer object is managing.
		/// </summary>
		protected new CustomReportItem ReportItem
		{
			get => (CustomReportItem)base.ReportItem;
		}

		#endregion Protected Properties

		#region Shadow Properties

		/// <summary>
		/// Gets the collection that contains custom property definitions
		/// </summary>
		[Category("Data")]
		[ShadowPropertyAttribute("CustomReportItemPropertyCustomProperties", "CustomReportItemPropertyCustomPropertiesDescription")]
		[Browsable(false)]
		public CustomPropertyCollectionWrapper CustomProperties
		{
			get
			{
				// Created once over the item's CustomProperties collection. If the item is later
				// replaced, this wrapper still points at the old collection.
				_customProperties ??= new CustomPropertyCollectionWrapper(this.ReportItem.CustomProperties);
				return _customProperties;
			}
		}
		#endregion // Shadow Properties

		#region Hidden properties from reportItem designer

		[ShadowProperty("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo AccessibleInfo
		{
			get => ReportItem.AccessibleDescription;
			set => ReportItem.AccessibleDescription = value;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Copies the custom report item settings from the specified report item.
		/// </summary>
		public override void CopyReportItemProperties(PageReportModel.ReportItem fromItem)
		{
			CustomReportItem source = fromItem as CustomReportItem;
			if (ReportItem == null || source == null)
				return;

			// Nothing is copied unless both this item and the source are CustomReportItems.
			ReportItem.Type = source.Type;
			ReportItem.AltReportItem = source.AltReportItem;
			ReportItem.Custom = source.Custom;
			ReportItem.CustomData = source.CustomData;
			// AddRange appends, so properties already on this item are kept and duplicates are
			// possible. Copying twice adds the source entries twice.
			ReportItem.CustomProperties.AddRange(source.CustomProperties);
			ReportItem.InnerXml = source.InnerXml;
		}

		/// <summary>
		/// Allows derived designers to paint the item themselves.
		/// </summary>
		/// <returns>true if the item was painted and the default painting should be skipped</returns>
		protected virtual bool OnItemPaint(PaintEventArgs pe)
		{
			return false;
		}

		/// <summary>
		/// Gets or sets whether the report item can contain other report items.
		/// </summary>
		public override bool SupportsComposition
		{
			get => _supportsComposition;
			set
			{
				_supportsComposition = value;
				// Every set drops any existing DefaultCustomActionList before adding a new one, so
				// setting this again never leaves duplicate quick-edit lists. The i-- keeps the
				// index on the element that shifted into the removed slot.
				for (int i = 0; i < ActionLists.Count; i++)
				{
					if (ActionLists[i] is DefaultCustomActionList)
						ActionLists.RemoveAt(i--);
				}
				ActionLists.Add(new DefaultCustomActionList(this));
				// The glyph picks its behavior from SupportsComposition in its constructor, so it
				// must be rebuilt after the field changes. ControlGlyph's lazy getter would
				// otherwise keep returning the glyph built for the old value.
				_controlGlyph = new CustomReportItemBodyGlyph(BehaviorService, this);
			}
		}

		protected internal override bool CanBeReportPart()
		{
			return false;
		}

		#endregion

		#region Private classes

		/// <summary>
		/// The glyph used to draw the reportItem selection
		/// </summary>
		private sealed class CustomReportItemBodyGlyph : ControlBodyGlyph
		{
			private readonly CustomReportItemDesigner _designer;

			public CustomReportItemBodyGlyph(BehaviorService behaviorService, CustomReportItemDesigner designer)
				: base(behaviorService, designer, designer != null && designer.SupportsComposition ? new CompositionControlBehavior() : new DefaultControlBehavior())
			{
				if (designer == null)
					throw new ArgumentNullException("designer");
				_designer = designer;
			}

			private CustomReportItemDesigner Designer
			{
                get => _designer;
            }

			public override void Paint(PaintEventArgs pe)
			{
				base.Paint(pe);

				// The base glyph paints first. A derived designer that returns true from
				// OnItemPaint replaces only the caption box.
				if (_designer.OnItemPaint(pe))
					return;

				// The caption is the short type name followed by the localized custom title in
				// parentheses.
				string captionText = GetReportItemTypeCaption(this.Designer.ReportItem.Type) + " (" + CommonResources.CustomTitle + ")";
				using (Brush backgroundBrush = GetBackgroundBrush())
				using (Brush textBrush = GetForegroundBrush())
				using (Font textFont = GetCaptionFont())
				{
					pe.Graphics.FillRectangle(backgroundBrush, pe.ClipRectangle);
					ControlPaint.DrawBorder3D(pe.Graphics, pe.ClipRectangle, Border3DStyle.RaisedOuter);
					Rectangle baseLabelRectangle = pe.ClipRectangle;
					// Shrinks the text area by 2 pixels per side so the caption does not overlap
					// the 3D border.
					baseLabelRectangle.Inflate(-2, -2);
					pe.Graphics.DrawString(captionText, textFont, textBrush, baseLabelRectangle);
				}
			}

			private static Brush GetBackgroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.Control));
			}

			private static Brush GetForegroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.ControlText));
			}

			private static Font GetCaptionFont()
			{
				return new Font(FontFamily.GenericSansSerif.Name, 8F);
			}

			private static string GetReportItemTypeCaption(string reportItemType)
			{
				// A null or empty type is returned unchanged, so the caption still gets the title
				// suffix.
				if (string.IsNullOrEmpty(reportItemType))
					return reportItemType;
				try
				{
					// Only the part before the first comma is used, dropping any assembly
					// qualifier after it. For "Ns.Sub.Gauge, Lib" this gives "Gauge". Without a
					// comma the whole string is returned as is.
					int pos = reportItemType.IndexOf(',');
					if (pos >= 0 && pos < reportItemType.Length)
					{
						string assemblyType = reportItemType.Substring(0, pos);
						// LastIndexOf gives -1 when there is no dot, so lastPart becomes 0 and the
						// whole name is kept. A trailing dot makes lastPart equal the length, and
						// the full name is returned.
						int lastPart = assemblyType.LastIndexOf('.') + 1;
						return lastPart >= 0 && lastPart < assemblyType.Length ? assemblyType.Substring(lastPart) : assemblyType;
					}
				}
				catch (ArgumentException)
				{
				}
				return reportItemType;
			}
		}

		/// <summary>
		/// Custom reportItem designer ActionList.
		/// </summary>
		private sealed class DefaultCustomActionList : ComponentActionList
		{
			private readonly CustomReportItemDesigner _designer;

			public DefaultCustomActionList(CustomReportItemDesigner designer)
				: base(designer)
			{
				_designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

				foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(pd, typeof(CustomReportItem)))
					{
						// Properties declared on the designer itself are edited through the
						// designer, and all others through the report item.
						if (pd.ComponentType == typeof(CustomReportItemDesigner))
							actionItems.Add(new PropertyActionItem(pd, _designer));
						else
							actionItems.Add(new PropertyActionItem(pd, _designer.ReportItem));

					}
				}

				// Command items are offered only when the item can hold other items.
				if (_designer.SupportsComposition)
					InferCommandItems(this, actionItems);

				return actionItems;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection param, out ICollection result)
			{
				result = null;
				CommandID cmdID = (CommandID)PeekExecutionContext();
				if (cmdID == null)
					return CommandStatus.UnsupportedCommand;

				// Both command IDs 397 and 28 open the action UI for this component. Any other ID
				// reports NoError without doing anything.
				if ((cmdID.ID == 397 || cmdID.ID == 28) && Component != null && Component.Site != null)
				{
					((DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService))).ShowUI(Component);
				}
				return CommandStatus.NoError;
			}
		}

		#endregion
	}
}
