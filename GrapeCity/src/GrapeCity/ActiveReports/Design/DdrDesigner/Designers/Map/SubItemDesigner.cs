/*
 * Base designer for map sub-items that groups size, margin and z-index under Layout and registers
 * a fixed set of border, background and shadow styles. Its nested size designer models automatic
 * sizing as a null MapSize on the item and makes width, height and unit read-only while sizing is
 * automatic.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal abstract class SubItemDesigner : ItemDesignerBase
	{
		protected SubItemDesigner(MapSubItem item)
			:
				this(item, null)
		{
		}

		protected SubItemDesigner(MapSubItem item, SizeDesigner sizeDesigner)
		{
			RomObject = item;

			// A subclass may pass its own size designer, for example one built without the Auto
			// switch.
			Size = sizeDesigner ?? new SizeDesigner(item, true);
			Margin = new MarginDesigner(item);

			AddProperty(this, x => x.Size, Categories.Layout);
			AddProperty(this, x => x.Margin, Categories.Layout);
			AddProperty(item, x => x.ZIndex, Categories.Layout);

			// Creates and assigns a Style when the item has none, so the style designer always
			// edits the item's own instance.
			Style = new StyleDesigner(item.Style ?? (item.Style = new Style()));
			Style.SetTextAlignTypeConverter<TextAlignEnumExpressionInfoConverter>();
			Style.SetBordersNotExpandableTypeConverters();
			Style.SetRdl2008();
			RegisterStyles(this, Style, Styles.BorderStyle, Styles.BorderWidth, Styles.BorderColor, Styles.BackgroundColor, Styles.BackgroundGradientType, Styles.BackgroundGradientEndColor, Styles.ShadowOffset);
		}

		internal MapSubItem RomObject { get; private set; }

		public SizeDesigner Size { get; protected set; }

		public ItemDesignerBase Margin { get; private set; }

		public StyleDesigner Style { get; private set; }

		internal sealed class SizeDesigner : ItemDesignerBase
		{
			private readonly MapSubItem _item;
			private readonly MapSize _size;

			private readonly ShadowProperty[] _switchProperties;

			public SizeDesigner(MapSubItem item, bool enableAuto)
			{
				_item = item;
				// When the item has no size, a detached MapSize is kept, so switching Auto off
				// attaches it and earlier edits are not lost.
				_size = item.MapSize ?? new MapSize();
				if (enableAuto)
				{
					AddProperty(this, x => x.Auto);
				}
				_switchProperties = new[]
				{
					AddProperty(_size, s => s.Width),
					AddProperty(_size, s => s.Height),
					AddProperty(_size, s => s.Unit)
				};
				UpdateReadonly(item.MapSize == null);
			}

			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue(true)]
			public bool Auto
			{
				get { return _item.MapSize == null; }
				set
				{
					// Setting Auto to true detaches the size from the item; setting it to false
					// attaches the retained instance.
					_item.MapSize = value ? null : _size;
					UpdateReadonly(value);
				}
			}

			internal void SetAutoSize(ExpressionInfo width, ExpressionInfo height)
			{
				SetAutoSize(width, height, null);
			}

			/// <summary>
			/// Writes only while Auto is on, keeping computed values in the detached size; a null
			/// unit leaves the current unit unchanged.
			/// </summary>
			internal void SetAutoSize(ExpressionInfo width, ExpressionInfo height, ExpressionInfo unit)
			{
				if (Auto)
				{
					_size.Width = width;
					_size.Height = height;
					if (null != unit)
					{
						_size.Unit = unit;
					}
				}
			}

			/// <summary>
			/// Re-applies the read-only state from the item, for example after MapSize was changed
			/// outside this designer.
			/// </summary>
			internal void UpdateReadonly()
			{
				UpdateReadonly(_item.MapSize == null);
			}

			private void UpdateReadonly(bool value)
			{
				foreach (var sp in _switchProperties)
				{
					sp.SetReadonly(value);
				}
			}
		}

		private sealed class MarginDesigner : ItemDesignerBase
		{
			public MarginDesigner(MapSubItem item)
			{
				AddProperties(item,
					x => x.LeftMargin,
					x => x.RightMargin,
					x => x.BottomMargin,
					x => x.TopMargin);
			}
		}
	}
}
