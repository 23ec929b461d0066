/*
 * Edits a data source's shared reference through one TypedValueEditor bound to its
 * DataSourceReference property, with change notifications going through the report's DataSources
 * property descriptor. When the editor's value changes, the current property value is written back
 * into the editor as a string. Layout places the editor at the top, indented, across the remaining
 * client width, and caches the resulting size. OnLayout clears that cache, and SetBoundsCore takes
 * its height from the layout whenever the width changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using AR=GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// This class is used by the ReportDataSource smart panel. 
	/// This class controls reference editing for the data set
	/// </summary>
	internal sealed class DataSourceSharedReferenceEditor : DesignerActionContainer
	{
		private AR.PageReportModel.DataSource _dataSource;
		private TypedValueEditor _typedValueSharedReference;
		/// <summary>
		/// Empty means not yet measured; DoLayout fills it and OnLayout resets it.
		/// </summary>
		private Size _cachedLayoutSize = Size.Empty;
		/// <summary>
		/// False while child controls are built, so layout triggered during construction returns
		/// the cached empty size instead of placing an editor that does not exist yet.
		/// </summary>
		private bool _isInitialized;
		private PropertyDescriptor _propertyDescriptor;

		#region ctor/dtor
		/// <summary>
		/// Initializes a new instance of the DataSourceSharedReferenceEditor class.
		/// </summary>
		public DataSourceSharedReferenceEditor(IServiceProvider serviceProvider, AR.PageReportModel.DataSource dataSource)
			: base(serviceProvider, false)
		{
			this._dataSource = dataSource;
			this.InitializeComponent();
		}
		#endregion

		#region methods
		/// <summary>
		/// Initializes child controls/properties.
		/// </summary>
		private void InitializeComponent()
		{
			this._isInitialized = false;
			this.SuspendLayout();

			var valueCP = ComponentProperty.Create(_dataSource, "DataSourceReference", typeof(DataSourceReferenceType));

			// setup change notification
			valueCP.AddComponentUpdateNotification(GetReport(), this.DataSourcesDescriptor);
			this._typedValueSharedReference = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				AR.Design.Resources.SmartPanels.DataSource.Reference,
				valueCP);
			this._typedValueSharedReference.ValueChanged += OnSharedReferenceValueChanged;

			this.Controls.Add(this._typedValueSharedReference);

			this.Height = this._typedValueSharedReference.Bottom;
			this.ResumeLayout(false);
			this._isInitialized = true;
		}

		protected override void Dispose(bool isDisposing)
		{
			// Runs whatever the value of isDisposing, so the handler is always removed before the
			// base disposal.
			if (this._typedValueSharedReference != null)
			{
				this._typedValueSharedReference.ValueChanged -= this.OnSharedReferenceValueChanged;
			}

			base.Dispose(isDisposing);
		}

		void OnSharedReferenceValueChanged(object sender, EventArgs e)
		{
			// Reads the bound property value rather than using the sender; a null value leaves the
			// editor untouched.
			object witness = this._typedValueSharedReference.ComponentProperty.GetValue();
			if (witness != null)
			{
				var fileName = (string)witness;
				this.SetDataSourceName(fileName);
			}
		}

		public string GetSharedRefrenceValue()
		{
			// Turns the editor's current value into its string form with
			// StringExpressionInfoConverter.
			var converter = new StringExpressionInfoConverter();
			return converter.ConvertToString(this._typedValueSharedReference.Value);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Only a width change triggers layout; with the same width the caller's height is
			// kept. For example, a width change from 200 to 300 with a requested height of 40,
			// where layout yields 56, makes the height 56 and adds Height to specified.
			if (width != Width)
			{
				Size size = this.DoLayout();

				if (height != size.Height)
				{
					height = size.Height;
					specified |= BoundsSpecified.Height;
				}
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		private void SetDataSourceName(string fileName)
		{
			this._typedValueSharedReference.Value = fileName;
		}
		#endregion

		#region properties
		private PropertyDescriptor DataSourcesDescriptor
		{
			get
			{
				if (_propertyDescriptor == null)
				{
					_propertyDescriptor = TypeDescriptor.GetProperties(typeof(AR.PageReportModel.Report))["DataSources"];
					Debug.Assert(_propertyDescriptor != null, "Reports Data Sources descriptor is null");
				}
				return _propertyDescriptor;
			}
		}
		#endregion

		#region algorithm
		private AR.PageReportModel.Report GetReport()
		{
			// Returns null only when the root component is not a PageReport; the host itself is
			// used without a null check.
			var report = ServiceProvider.GetService<IDesignerHost>().RootComponent as PageReport;
			if (report == null)
				return null;

			return report.Report;
		}
		#endregion

		#region Layout
		/// <summary>
		/// Overriden OnLayout method.
		/// </summary>
		/// <param name="levent"></param>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// invalidate cache if any
			this._cachedLayoutSize = Size.Empty;

			// The cache is cleared first, so this pass measures again from the editor's current
			// bottom.
			this.DoLayout();
		}

		/// <summary>
		/// True layout do it's job here.
		/// </summary>
		private Size DoLayout()
		{
			// Before initialization finishes, this returns the cache, which is still empty.
			if (!this._isInitialized)
				return _cachedLayoutSize;

			if (this._cachedLayoutSize.IsEmpty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					const BoundsSpecified specified = BoundsSpecified.X | BoundsSpecified.Width | BoundsSpecified.Height;

					// Start on the left and on top
					int top = 0;
					// The editor gets the client width minus this indentation, and top is then
					// read back from its Bottom after SetBounds.
					int left = LayoutUtils.GetIndention(ControlRendering, this._typedValueSharedReference);

					// Put first control on any place
					_typedValueSharedReference.SetBounds(left, top, ClientSize.Width - left, 0, specified);
					top = this._typedValueSharedReference.Bottom;

					// Width is the container's current width; height is the editor's bottom edge.
					this._cachedLayoutSize = new Size(Width, top);
				}
			}
			return this._cachedLayoutSize;
		}

		/// <summary>
		/// Overriden GetDesiredSize method.
		/// </summary>
		/// <param name="availableSize"></param>
		/// <returns></returns>
		public override Size GetDesiredSize(Size availableSize)
		{
			// Ignores availableSize and reports the cached layout size.
			return this.DoLayout();
		}
		#endregion
	}
}
