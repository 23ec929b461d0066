/*
 * A panel that edits a data source's DataSourceReference through a single TypedValueEditor, linked
 * to the report's DataSources property so the value list is refreshed when that collection
 * changes. Layout is worked out in DoLayout and kept in _cachedLayoutSize. OnLayout clears the
 * cache, and SetBoundsCore lays out again on a width change and makes the panel's height match its
 * content. _isInitialized keeps DoLayout from placing the child before it exists.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.Shared;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class DataSourceSharedReferenceEditor : DesignerActionContainer
	{
		public DataSourceSharedReferenceEditor(IServiceProvider provider, PageReportModel.DataSource dataSource)
			: base(provider, false)
		{
			_cachedLayoutSize = Size.Empty;
			_dataSource = dataSource;
			InitializeComponent();
		}

		private void InitializeComponent()
		{		
			_isInitialized = false;
			SuspendLayout();

			var cp = ComponentProperty.Create(_dataSource, nameof(_dataSource.DataSourceReference), typeof(FileDropDownTypeEditor));
			// Tie the combobox to the datasources collection on the report (so it updates events)
			 cp.AddComponentUpdateNotification(GetReport(), DataSourcesDescriptor);

			_typedValueSharedReference = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DataSourceSmartPanel.Reference, cp);
			_typedValueSharedReference.ValueChanged += OnSharedReferenceValueChanged;
			Controls.Add(_typedValueSharedReference);
			Height = _typedValueSharedReference.Bottom;
			ResumeLayout(false);
			_isInitialized = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (_typedValueSharedReference != null)
			{
				_typedValueSharedReference.ValueChanged -= OnSharedReferenceValueChanged;
			}
			base.Dispose(disposing);
		}

		private void OnSharedReferenceValueChanged(object sender, EventArgs e)
		{
			// The value read from the property is written back into the editor. A null reference
			// is ignored and leaves the editor unchanged.
			var dataSourceReference = _typedValueSharedReference.ComponentProperty.GetValue();
			if (dataSourceReference !=null)
			{
				var selectedDataSourceName = (string)dataSourceReference;
			    SetDataSourceName(selectedDataSourceName);
			}
		}

		public string GetSharedRefrenceValue()
		{
			// StringExpressionInfoConverter turns the editor's value into its string form for
			// callers.
			var stringConverter = new Tools.StringExpressionInfoConverter();
			return stringConverter.ConvertToString(_typedValueSharedReference.Value);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Height follows from the content, so only a width change needs a new layout. For
			// example, a request for height 40 with content 24 high becomes 24, and the Height
			// flag is added.
			if (width != Width)
			{
				Size size = DoLayout();
				if (height != size.Height)
				{
					height = size.Height;
					specified |= BoundsSpecified.Height;
				}
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		private void SetDataSourceName(string dataSourceName)
		{
			_typedValueSharedReference.Value = dataSourceName;
		}

		private PropertyDescriptor DataSourcesDescriptor
		{
			get
			{
				// The descriptor is looked up once on first use, then reused.
				if (_propertyDescriptor == null)
				{
					// Brack into datasources and make a property descriptor for the list of datasources.
					PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(PageReportModel.Report));
					_propertyDescriptor = pdc["DataSources"];
				}
				return _propertyDescriptor;
			}
		}

		private PageReportModel.Report GetReport()
		{
			IDesignerHost designerHost = ServiceProvider.GetService<IDesignerHost>();
			var pageReport = designerHost.RootComponent as PageReport;
			// Returns null when the designer's root component is not a PageReport.
			return pageReport?.Report;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// Clearing the cache makes DoLayout measure again instead of returning the old size.
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_isInitialized)
			{
				if (_cachedLayoutSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						// Height is left out, so the editor keeps its own height. With a client
						// width of 200 and an indent of 10, it is placed at x 10 with width 190.
						const BoundsSpecified bounds = BoundsSpecified.X |
				BoundsSpecified.Y |
				BoundsSpecified.Width;
						int y = 0;
						int indention = LayoutUtils.GetIndention(ControlRendering, _typedValueSharedReference);
						_typedValueSharedReference.SetBounds(indention, y, ClientSize.Width - indention, 0, bounds);
						y = _typedValueSharedReference.Bottom;
						_cachedLayoutSize = new Size(Width, y);
					}
				}
			}
			return _cachedLayoutSize;
		}

		public override Size GetDesiredSize(Size proposedSize)
		{
			// proposedSize is ignored; the desired size is the cached layout size.
			return DoLayout();
		}
	}
}
