using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// Represents a user control that contains a <see cref="LabelEx"/> caption, a <see cref="TrackBarEx"/> control and a label to display
	/// the current value of the <see cref="TrackBarEx"/>.
	/// </summary>
	internal class TrackBarEditor : DesignerActionContainer
	{
		private LabelEx _controlLabel;
		protected readonly ComponentProperty _componentProperty;
		protected TrackBarEx _trackBar;
		private LabelEx _valueLabel;

		protected readonly TrackBarInfo _trackBarInfo;
		private Size _cachedSize = Size.Empty;

		private bool _isInitialized;
		private readonly IComponent _owner;
		/// <summary>
		/// Optional mapping from the property value to the slider position; _convertFrom maps back.
		/// Null means the value is used as is.
		/// </summary>
		private Func<int, int> _convertTo;
		private Func<int, int> _convertFrom;
		/// <summary>
		/// Creates an instance of the class <see cref="TrackBarEditor"/>.
		/// </summary>
		/// <param name="serviceProvider"><see cref="IServiceProvider"/>.</param>
		/// <param name="owner">Object and/or component for which the editor is created.</param>
		/// <param name="controlLabelText">Label text for <see cref="TrackBarEx"/> control.</param>
		/// <param name="componentProperty">Property of <paramref name="owner"/> that is managed by the current custom control.</param>
		/// <param name="trackBarInfo">Initialization settings for a <see cref="TrackBarEx"/> control.</param>
		public TrackBarEditor(IServiceProvider serviceProvider, IComponent owner, string controlLabelText,
			ComponentProperty componentProperty, TrackBarInfo trackBarInfo) : base(serviceProvider, false)
		{
			_owner = owner;
			_componentProperty = componentProperty;
			_trackBarInfo = trackBarInfo;
			// UpdateUI runs after InitializeComponent so the slider exists.
			InitializeComponent(controlLabelText);
			UpdateUI();
		}

		public TrackBarEditor(IServiceProvider serviceProvider, IComponent owner, string controlLabelText,
			ComponentProperty componentProperty, TrackBarInfo trackBarInfo,
			Func<int, int> convertTo, Func<int, int> convertFrom) : base(serviceProvider, false)
		{
			_owner = owner;
			_componentProperty = componentProperty;
			_trackBarInfo = trackBarInfo;
			_convertTo = convertTo;
			_convertFrom = convertFrom;
			InitializeComponent(controlLabelText);
			UpdateUI();
		}

		private void InitializeComponent(string controlLabelText)
		{
			_isInitialized = false;
			_controlLabel = new LabelEx(ServiceProvider, null);
			_trackBar = new TrackBarEx(ServiceProvider);
			_valueLabel = new LabelEx(ServiceProvider, null);


			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_controlLabel.Text = controlLabelText;
				_controlLabel.TabStop = false;

				_trackBar.Minimum = _trackBarInfo.Min;
				_trackBar.Maximum = _trackBarInfo.Max;
				_trackBar.Value = _trackBarInfo.DefaultValue;
				_trackBar.SmallChange = _trackBarInfo.smallChange;
				_trackBar.TabIndex = 0;
				_trackBar.TickFrequency = 10;
				_trackBar.ValueChanged += OnTrackBarValueChanged;

				_valueLabel.Text = string.Format(CultureInfo.InvariantCulture, _trackBarInfo.Format, _trackBarInfo.DefaultValue);
				_valueLabel.Width = 50;

				Controls.Add(_controlLabel);
				Controls.Add(_trackBar);
				Controls.Add(_valueLabel);
			}
			_isInitialized = true;
		}

		private void OnTrackBarValueChanged(object sender, EventArgs e)
		{
			// Ignores changes made while the controls are being set up, such as assigning the
			// default value.
			if (!_isInitialized)
			{
				return;
			}
			// The property is written before the change notification so listeners see the new
			// value.
			SetValue();
			_valueLabel.Text = string.Format(CultureInfo.InvariantCulture, _trackBarInfo.Format, _trackBar.Value);
			RaiseComponentChanged();
		}

		protected virtual void SetValue()
		{
			if (_convertFrom != null)
				_componentProperty.SetValue(_convertFrom(_trackBar.Value));
			else
				_componentProperty.SetValue(_trackBar.Value);
		}

		private void RaiseComponentChanged()
		{
			// Without a site there is no change service, so changes are applied silently.
			if (_owner == null) return;
			if (_owner.Site == null)
				return;

			if (!(_owner.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService changeService))
			{
				return;
			}
			// Null member and values announce a change of the whole component rather than of one
			// property.
			changeService.OnComponentChanged(_owner, null, null, null);
		}

		protected virtual int? GetValue()
		{
			return _componentProperty.GetValue() as int?;
		}

		/// <summary>
		/// Updates the current state of the user control.
		/// </summary>
		protected void UpdateUI()
		{
			// A null or non-int value leaves the slider where it is. Loading the stored value
			// writes nothing back to the property.
			_isInitialized = false;
			if (GetValue() is int value)
			{
				if (_convertTo != null)
					_trackBar.Value = _convertTo(value);
				else
					_trackBar.Value = value;
			}
			_isInitialized = true;
			_valueLabel.Text = string.Format(CultureInfo.InvariantCulture, _trackBarInfo.Format, _trackBar.Value);
		}

		/// <summary>
		/// The method resets the value of the <see cref="TrackBarEx.Value"/> property of tracker control to the default value.
		/// </summary>
		public void SetToDefaultValue()
		{
			// Raises ValueChanged, so the default is also written to the property and announced.
			_trackBar.Value = _trackBarInfo.DefaultValue;
		}

		/// <summary>
		/// Launches the control layout
		/// </summary>
		/// <param name="levent">Parameters of the arrange event.</param>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// The cache is cleared so layout always recomputes at the current client width.
			_cachedSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_isInitialized)
			{
				if (_cachedSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						var controlLeft = 0;
						var controlTop = 0;
						var controlWidth = ClientSize.Width;
						var controlSpacing = (TrackBarControlSpacingInfo)_trackBar.ControlInfo.ControlSpacingInfo;

						_controlLabel.SetBounds(controlLeft, controlTop, controlWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

						// The slider sits below the caption separated by the spacing the slider's
						// rendering info defines.
						controlTop = _controlLabel.Bottom + controlSpacing.BetweenCaption;

						var valueLabelWidth = _valueLabel.Width;
						var trackBarWidth = controlWidth - valueLabelWidth;
						_trackBar.SetBounds(controlLeft, controlTop, trackBarWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

						// The value label sits to the right of the slider, with the gutter added
						// after the slider's right edge.
						controlLeft = _trackBar.Right + controlSpacing.ValueLabelGutter;
						_valueLabel.SetBounds(controlLeft, controlTop, valueLabelWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

						controlTop = _trackBar.Bottom;
						_cachedSize = new Size(controlWidth, controlTop);
					}
					Height = _cachedSize.Height;
				}
			}
			return _cachedSize;
		}

		/// <summary>
		/// Calculates the size the control must have to correctly display all controls in the container.
		/// </summary>
		/// <param name="proposedSize">The width the control is offered.</param>
		/// <returns>The desired size. </returns>
		public override Size GetDesiredSize(Size proposedSize)
		{
			using (new SuspendLayoutTransaction(this))
			{
				// Width is set first because DoLayout measures from ClientSize.Width.
				Width = proposedSize.Width - LayoutUtils.GetIndention(ControlRendering, this);
			}

			return DoLayout();
		}

		public override Control TopControl => _controlLabel;

		public override Control BottomControl => _trackBar;
	}
}
