/*
 * Smart-panel editor for rounding the corners of a rectangle-like report item. It owns a private
 * SmartPanelBehaviorService whose adorner window shows a preview with border glyphs and draggable
 * grab handles. Four corner check boxes turn rounding on or off for each corner. Two radio buttons
 * choose between one shared handle (All) and four per-corner handles. Check-box and radio changes,
 * and RoundingChanged events raised by RectangleRoundingsController while a handle is dragged, all
 * end in SetCornerValue, which writes the item's RoundingRadius through
 * RectangleRoundingsEditorUtils. The constructor must create the glyphs before InitializeComponent
 * and tag the check boxes before InitializeCornerBoxes, because GetCornerType reads the glyph from
 * each box's Tag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class RectangleRoundingsEditor : DesignerActionContainer
	{
		readonly SmartPanelBehaviorService _behaviorService;
		readonly ReportItemDesigner _rectangleDesigner;


		/// <summary>
		/// Five entries: the shared All handle plus one handle per corner; ManageGlyphs shows
		/// either the All handle or the four corner handles, never both.
		/// </summary>
		readonly Dictionary<CornerType, GrabHandleGlyph> _grabHandles = new Dictionary<CornerType, GrabHandleGlyph>(5);
		/// <summary>
		/// Filled by InitializeComponent with one box for each of the four corners; each box's Tag
		/// later holds the matching grab handle.
		/// </summary>
		readonly Dictionary<CornerType, CheckBoxEx> _cornerBoxes = new Dictionary<CornerType, CheckBoxEx>(4);
		RadioButtonEx _sameRadiusButton, _differentRadiusButton;
		Panel _roundingsEditorPanel, _rectanglePanel;
		const int DefaultCheckBoxSize = 15;
		const int RoundingsEditorIndent = 5;
		const int RoundingsEditorPanelHeight = 100;
		LengthExpressionInfoConverter _lengthExpressionInfoConverter;
		readonly RectangleRoundingsController _roundingsController;
		/// <summary>
		/// GetEqualCorners sorts this array in place, so its order can change after
		/// InitializeCornerBoxes; later code uses it only as a set of corners.
		/// </summary>
		readonly CornerType[] _corners = new[] { CornerType.TopLeft, CornerType.TopRight, CornerType.BottomLeft, CornerType.BottomRight };
		readonly IRoundingRadiusHolder _roundedShapeDesigner;

		public RectangleRoundingsEditor(IServiceProvider provider, ReportItemDesigner rectangleDesigner)
			: base(provider, false)
		{
			// With no designer, every field stays null and InitializeComponent is skipped, so the
			// editor has no child controls.
			if (rectangleDesigner == null)
				return;

			_rectangleDesigner = rectangleDesigner;
			// Throws InvalidCastException if the designer does not implement
			// IRoundingRadiusHolder.
			_roundedShapeDesigner = (IRoundingRadiusHolder)rectangleDesigner;
			_behaviorService = new SmartPanelBehaviorService();

			_roundingsController = new RectangleRoundingsController(_behaviorService, _rectangleDesigner);
			_roundingsController.RoundingChanged += RoundingChanged;

			_grabHandles.Add(CornerType.All, new AllCornersHandleGlyph(_behaviorService, _roundingsController));
			_grabHandles.Add(CornerType.TopLeft, new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.TopLeft));
			_grabHandles.Add(CornerType.TopRight, new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.TopRight));
			_grabHandles.Add(CornerType.BottomLeft, new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.BottomLeft));
			_grabHandles.Add(CornerType.BottomRight, new SingleCornerHandleGlyph(_behaviorService, _roundingsController, CornerType.BottomRight));

			// The border glyphs stay in the adorner for the editor's lifetime; only the grab
			// handles are swapped by ManageGlyphs.
			_behaviorService.AddToDefaultAdorner(new RectangleDashedBorderGlyph(_behaviorService, _roundingsController));
			_behaviorService.AddToDefaultAdorner(new RectangleSolidBorderGlyph(_behaviorService, _roundingsController));

			// Clamps stored radii before the check boxes read them, so the initial state never
			// starts from a radius larger than the shape allows.
			AdjustRoundings();

			InitializeComponent();

			// Must run before InitializeCornerBoxes, because GetCornerType casts each box's Tag to
			// the grab handle.
			foreach (var cb in _cornerBoxes)
			{
				cb.Value.Tag = _grabHandles[cb.Key];
			}

			InitializeCornerBoxes();

			// The check states were set before the handlers were attached, so startup checks do
			// not write radii; this loop copies those states into the controller.
			foreach (var cornerBox in _cornerBoxes.Values)
			{
				_roundingsController.SetRoundingEnabled(GetCornerType(cornerBox), cornerBox.Checked);
				cornerBox.CheckedChanged += CornerBoxChanged;
			}

			_sameRadiusButton.CheckedChanged += RadiusUsageChanged;
		}



		/// <summary>
		/// The largest radius allowed is half of the item's smaller side. For example, on a 2in by
		/// 1in item a corner whose radius evaluates to 0.8in is rewritten to 0.5in.
		/// </summary>
		void AdjustRoundings()
		{
			var maxRoundings = _rectangleDesigner.ComponentWidth;
			if (maxRoundings > _rectangleDesigner.ComponentHeight)
				maxRoundings = _rectangleDesigner.ComponentHeight;

			var maxRadius = Length.FromTwips(maxRoundings.ToTwips() / 2f, RectangleRoundingsEditorUtils.GetOriginalUnit());

			var radius = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All);
			if (_rectangleDesigner.Evaluator.EvaluateAsLength(radius) > maxRadius)
				SetCornerValue(maxRadius, CornerType.All);

			foreach (var corner in _corners)
			{
				radius = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, corner);
				if (_rectangleDesigner.Evaluator.EvaluateAsLength(radius) > maxRadius)
					SetCornerValue(maxRadius, corner);
			}
		}

		/// <summary>
		/// Swaps the visible handles. On a switch to a shared radius with two or more enabled
		/// corners, the radius of the first enabled corner (in top-left, top-right, bottom-left
		/// order) is copied to the enabled corners after it. For example, with top-right and
		/// bottom-right enabled, bottom-right takes top-right's radius.
		/// </summary>
		void RadiusUsageChanged(object sender, EventArgs e)
		{
			ManageGlyphs();
			if (_sameRadiusButton.Checked)
			{
				if (SelectedCornersCount >= 2)
				{
					if (_roundingsController.IsEnabledRounding(CornerType.TopLeft))
					{
						SetRoundings(GetRoundingRadius(CornerType.TopLeft), new[] { CornerType.TopRight, CornerType.BottomLeft, CornerType.BottomRight });
					}
					else if (_roundingsController.IsEnabledRounding(CornerType.TopRight))
					{
						SetRoundings(GetRoundingRadius(CornerType.TopRight), new[] { CornerType.BottomLeft, CornerType.BottomRight });
					}
					else if (_roundingsController.IsEnabledRounding(CornerType.BottomLeft))
					{
						SetRoundings(GetRoundingRadius(CornerType.BottomLeft), new[] { CornerType.BottomRight });
					}
					// SetRoundings has already refreshed the controller, so the update below is
					// needed only when no copy happened.
					return;
				}
			}
			_roundingsController.UpdateRoundings();
		}

		void SetRoundings(Length value, IEnumerable<CornerType> cornerTypes)
		{
			// Disabled corners keep their zero radius; only enabled corners receive the shared
			// value.
			foreach (var corner in cornerTypes.Where(cc => _roundingsController.IsEnabledRounding(cc)))
				SetCornerValue(value, corner);
			_roundingsController.UpdateRoundings();
			_behaviorService.Invalidate();
		}

		/// <summary>
		/// A corner with an empty expression falls back to the Default radius; when both are empty
		/// the result is zero in the designer's unit.
		/// </summary>
		Length GetRoundingRadius(CornerType cornerType)
		{
			var valueUnit = RectangleRoundingsEditorUtils.GetOriginalUnit();
			Length length = Length.FromTwips(0f, valueUnit);

			var radius = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, cornerType);
			if (cornerType == CornerType.All)
				return ReportDesignHelpers.IsEmptyExpression(radius) ? length : _rectangleDesigner.Evaluator.EvaluateAsLength(radius);

			if (ReportDesignHelpers.IsEmptyExpression(radius))
				radius = RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All);
			return ReportDesignHelpers.IsEmptyExpression(radius) ? length : _rectangleDesigner.Evaluator.EvaluateAsLength(radius);
		}

		/// <summary>
		/// Counts enabled corners (0 to 4) as the controller reports them, not from the check
		/// boxes.
		/// </summary>
		int SelectedCornersCount
		{
			get
			{
				var count = 0;
				foreach (var corner in _corners)
					if (_roundingsController.IsEnabledRounding(corner))
						count++;
				return count;
			}
		}

		/// <summary>
		/// The controller reports a radius in preview pixels, which ToDesignCornerRadius scales
		/// back to a length. For All, each checked corner is written with its own rounding.
		/// Unchecked corners are left untouched in both branches.
		/// </summary>
		void RoundingChanged(RoundingChangedEventArgs e)
		{
			if (e == null)
				return;

			if (e.CornerType == CornerType.All)
			{
				foreach (var cornerBox in _cornerBoxes.Values)
				{
					if (!cornerBox.Checked) continue;
					var radius = e.RectangleRoundings.GetRounding(GetCornerType(cornerBox));
					var length = RectangleRoundingsEditorUtils.ToDesignCornerRadius(_behaviorService, _rectangleDesigner, radius);
					SetCornerValue(length, GetCornerType(cornerBox));
				}
			}
			else
			{
				var cornerBox = _cornerBoxes[e.CornerType];
				if (cornerBox.Checked)
				{
					var radius = e.RectangleRoundings.GetRounding(GetCornerType(cornerBox));
					var length = RectangleRoundingsEditorUtils.ToDesignCornerRadius(_behaviorService, _rectangleDesigner, radius);
					SetCornerValue(length, GetCornerType(cornerBox));
				}
			}
		}


		/// <summary>
		/// Selects the shared-radius mode only when all four corners fall into one group of equal
		/// radii. A corner box is checked when its own radius is positive or when the Default
		/// radius is positive, so a positive Default checks all four boxes.
		/// </summary>
		void InitializeCornerBoxes()
		{
			var equalCorners = RectangleRoundingsEditorUtils.GetEqualCorners(_corners, _rectangleDesigner);

			_differentRadiusButton.Checked = true;
			if (equalCorners.Count == 1)
				_sameRadiusButton.Checked = true;


			var all = _rectangleDesigner.Evaluator.EvaluateAsLength(RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, CornerType.All));
			var length = Length.FromTwips(0f, RectangleRoundingsEditorUtils.GetOriginalUnit());
			foreach (CornerType corner in _corners)
			{
				var value = _rectangleDesigner.Evaluator.EvaluateAsLength(RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, corner));
				if (value > Length.FromTwips(0f, RectangleRoundingsEditorUtils.GetOriginalUnit()) || all > length)
					SetCornerCheckBox(corner, true);
			}

			ManageGlyphs();
		}

		/// <summary>
		/// Removes all five handles first, so that switching modes never leaves duplicate or stale
		/// handles in the adorner.
		/// </summary>
		void ManageGlyphs()
		{
			RemoveAdorners();

			if (_sameRadiusButton.Checked)
			{
				_behaviorService.AddToDefaultAdorner(_grabHandles[CornerType.All]);
			}
			else
			{
				foreach (CornerType cornerType in _cornerBoxes.Keys)
				{
					_behaviorService.AddToDefaultAdorner(_grabHandles[cornerType]);
				}
			}
			_behaviorService.Invalidate();
		}

		void SetCornerCheckBox(CornerType cornerType, bool value)
		{
			if (cornerType == CornerType.All)
			{
				foreach (var corner in _cornerBoxes.Values) 
					corner.Checked = value;
			}
			else 
				_cornerBoxes[cornerType].Checked = value;
		}

		/// <summary>
		/// Relies on the Tag assigned in the constructor; a box without a glyph Tag makes this
		/// throw.
		/// </summary>
		static CornerType GetCornerType(CheckBoxEx cb)
		{	
			var grabHandleGlyph = (GrabHandleGlyph)cb.Tag;
			return grabHandleGlyph.CornerType;
		}

		/// <summary>
		/// Converts the length to an expression by formatting it as text and parsing that text with
		/// the length converter.
		/// </summary>
		void SetCornerValue(Length value, CornerType cornerType)
		{
			ExpressionInfo expressionInfo = (ExpressionInfo)LengthConverter.ConvertFromString(value.ToString());
			SetCornerValue(expressionInfo, cornerType);
		}

		void SetCornerValue(ExpressionInfo expressionInfo, CornerType cornerType)
		{
			RectangleRoundingsEditorUtils.SetCornersRadius(ServiceProvider, _behaviorService, _rectangleDesigner, cornerType, expressionInfo);
		}

		LengthExpressionInfoConverter LengthConverter
		{
			get { return _lengthExpressionInfoConverter ?? (_lengthExpressionInfoConverter = new LengthExpressionInfoConverter()); }
		}

		/// <summary>
		/// Lays out a 3x3 table: the corner boxes sit in the four outer cells, and the preview
		/// panel spans all three rows of the middle column, which takes the remaining width. Sizes
		/// and margins are scaled to the current DPI, and the adorner window fills the preview
		/// panel.
		/// </summary>
		void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				AutoSize = true;
				Controls.Clear();

				_sameRadiusButton = new RadioButtonEx(ServiceProvider)
				{
					Text = CommonSmartPanel.UseSameRadius,
					Indentions = 1
				};
				_differentRadiusButton = new RadioButtonEx(ServiceProvider)
				{
					Text = CommonSmartPanel.UseDifferentRadius,
					Indentions = 1
				};
				_roundingsEditorPanel = new PanelEx
				{
					AutoSize = true,
					Padding = Padding.Empty,
					Margin = Padding.Empty,
					Dock = DockStyle.Top
				};
				_rectanglePanel = new PanelEx
				{
					Padding = Padding.Empty,
					Margin = Padding.Empty,
					Dock = DockStyle.Top,
					Height = DpiScaler.ScaleToCurrentDpiY(RoundingsEditorPanelHeight)
				};

				var tlp = new TableLayoutPanel
				{
					AutoSize = true,
					Padding = Padding.Empty,
					Margin = Padding.Empty,
					Dock = DockStyle.Top,
					ColumnCount = 3,
					RowCount = 3
				};
				tlp.RowStyles.Add(new RowStyle());
				tlp.RowStyles.Add(new RowStyle());
				tlp.RowStyles.Add(new RowStyle());
				tlp.ColumnStyles.Add(new ColumnStyle());
				tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1f));
				tlp.ColumnStyles.Add(new ColumnStyle());
				tlp.Controls.Add(_rectanglePanel, 1, 0);
				tlp.SetRowSpan(_rectanglePanel, 3);

				foreach (var corner in _corners)
				{
					var checkBox = new CheckBoxEx(ServiceProvider)
					{
						Size = DpiScaler.ScaleToCurrentDpi(new System.Drawing.Size(DefaultCheckBoxSize, DefaultCheckBoxSize)),
						Margin = new Padding(DpiScaler.ScaleToCurrentDpiX(RoundingsEditorIndent)),
						Padding = Padding.Empty
					};
					_cornerBoxes.Add(corner, checkBox);

					switch (corner)
					{
						case CornerType.TopLeft:
							tlp.Controls.Add(checkBox, 0, 0);
							break;
						case CornerType.TopRight:
							tlp.Controls.Add(checkBox, 2, 0);
							break;
						case CornerType.BottomLeft:
							tlp.Controls.Add(checkBox, 0, 2);
							break;
						case CornerType.BottomRight:
							tlp.Controls.Add(checkBox, 2, 2);
							break;
					}
				}

				_roundingsEditorPanel.Controls.Add(tlp);

				_rectanglePanel.Controls.Add(_behaviorService.AdornerWindowControl);
				_behaviorService.AdornerWindowControl.Dock = DockStyle.Fill;
				_behaviorService.AdornerWindowControl.BackColor = System.Drawing.Color.White;
				var category = Category(CommonSmartPanel.RoundedRectangle,
					_sameRadiusButton,
					_differentRadiusButton,
					_roundingsEditorPanel);
				Controls.Add(category);
			}
		}

		/// <summary>
		/// In shared mode, a newly checked corner takes the radius that GetDefaultRadius picks,
		/// unless it already has that expression. Unchecking writes zero. The controller is updated
		/// afterwards in both cases, and the preview is redrawn.
		/// </summary>
		void CornerBoxChanged(object sender, EventArgs e)
		{
			var cb = (CheckBoxEx)sender;
			if (cb.Checked)
			{
				if (_sameRadiusButton.Checked)
				{
					var defaultRadius = RectangleRoundingsEditorUtils.GetDefaultRadius(_rectangleDesigner);
					if (defaultRadius != RectangleRoundingsEditorUtils.GetRadiusExpression(_roundedShapeDesigner, GetCornerType(cb)))
					{
						SetCornerValue(defaultRadius, GetCornerType(cb));
					}
				}
			}
			else
			{
				var valueUnit = RectangleRoundingsEditorUtils.GetOriginalUnit();
				SetCornerValue(Length.FromTwips(0.0f, valueUnit), GetCornerType(cb));
			}

			_roundingsController.SetRoundingEnabled(GetCornerType(cb), cb.Checked);
			_roundingsController.UpdateRoundings();
			_behaviorService.Invalidate();
		}

		/// <summary>
		/// Removes all five handles, including any that are not currently shown.
		/// </summary>
		void RemoveAdorners()
		{
			foreach (CornerType cornerType in _corners)
			{
				_behaviorService.RemoveFromDefaultAdorner(_grabHandles[cornerType]);
			}
			_behaviorService.RemoveFromDefaultAdorner(_grabHandles[CornerType.All]);
		}

		/// <summary>
		/// The behavior service was created by this editor, so the editor disposes it; the service
		/// is null only when the constructor returned early. The base dispose runs even if this
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (_behaviorService != null)
					{
						_behaviorService.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
