/*
 * A section-report control that embeds a child SectionReport and stores grow/shrink flags, a
 * report name and the child report itself. Assigning Report applies a pending binding: an
 * XmlNodeList held in DelayedBindingObject becomes the NodeList of the child's XMLDataSource.
 * WriteXml and ReadXml persist the flags and the name, writing only non-default values and
 * restoring defaults for absent attributes. GetOrigHeight returns the height captured by the last
 * CacheBounds call. Dispose disposes the owned child report once.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.SubReportDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[Controls.Design.DefaultSize(3f, 1f)]
	[DefaultProperty("ReportName")]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(GrapeCity.ActiveReports.SectionReportModel.SubReport), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_SubReport.bmp")]
	[DescriptionKey("Desc_SubReport")]
	[DisplayNameKey("SubReportDisplayName")]
	public sealed class SubReport : ARControl, IRenderableControl
	{
		public SubReport()
			: base()
		{
			// Starts at 3 by 1, the same size as the DefaultSize attribute on the class.
			m_size = SizeF.Empty;
			m_size.Width = 3;
			m_size.Height = 1;
		}

		private RectangleF _cachedBounds;
		private bool _closeBorder;

		[DefaultValue(true)]
		[DescriptionKey("Desc_SubReport_CanGrow")]
		[Category("Behavior")]
		public bool CanGrow
		{
			get
			{
				return _canGrow;
			}
			set
			{
				_canGrow = value;
			}
		}
		private bool _canGrow = true;

		[DefaultValue(true)]
		[DescriptionKey("Desc_SubReport_CanShrink")]
		[Category("Behavior")]
		public bool CanShrink
		{
			get
			{
				return _canShrink;
			}
			set
			{
				_canShrink = value;
			}
		}
		private bool _canShrink = true;

		[DefaultValue(null)]
		[DescriptionKey("Desc_SubReport_ReportName")]
		[Category("Data")]
		[Localizable(true)]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.SectionSubreportReportNameTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string ReportName
		{
			get
			{
				return _reportName;
			}
			set
			{
				_reportName = value;
			}
		}
		private string _reportName;

		[Browsable(false)]
		[DescriptionKey("Desc_SubReport_Report")]
		[Category("Data")]
		public new SectionReport Report
		{
			get
			{
				return _report;
			}
			set
			{
				_report = value;
				// The pending object is used only once a non-null report arrives; assigning null
				// leaves it stored for a later assignment.
				if (_delayedBindingObject != null)
				{
					if (_report != null)
					{
						// for serialization
						if (_delayedBindingObject is XmlNodeList)
						{
							// An existing DataSource is cast to XMLDataSource, so a data source of
							// another type makes this cast throw InvalidCastException.
							if (_report.DataSource == null)
								_report.DataSource = new XMLDataSource();
							((XMLDataSource)_report.DataSource).NodeList = (XmlNodeList)_delayedBindingObject;
						}
						// Cleared even when the object was not an XmlNodeList, so such objects are
						// dropped without being bound.
						_delayedBindingObject = null;
					}
				}

			}
		}

		private SectionReport _report;

		[Browsable(false)]
		public bool CloseBorder
		{
			get
			{
				return _closeBorder;
			}
			set
			{
				_closeBorder = value;
			}
		}

		[DefaultValue(null)]
		public override string DataField
		{
			get
			{
				return base.DataField;
			}
			set
			{
				base.DataField = value;
			}
		}

		internal object DelayedBindingObject
		{
			get
			{
				return _delayedBindingObject;
			}
			set
			{
				_delayedBindingObject = value;
			}
		}
		private object _delayedBindingObject;

		#region Implementation

		protected override GrapeCity.ActiveReports.Document.Section.ControlType ControlType
		{
			get { return GrapeCity.ActiveReports.Document.Section.ControlType.Subreport; }
		}

		private bool _disposed;

		/// <summary>
		/// The _disposed flag makes repeat calls do nothing; the child report is disposed only on
		/// the disposing path, while the base class is called on both paths.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (_report != null)
					{
						_report.Dispose();
						_report = null;
					}
				}
				base.Dispose(disposing);
				_disposed = true;
			}
		}

		#endregion

		#region Serialization methods
		protected override bool WriteXml(XmlElement controlNode)
		{
			// Written before the base call, so it stays on the node even when the base write fails
			// and false is returned.
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.Subreport");
			if (!base.WriteXml(controlNode))
				return false;
			// Only false is written because true is the default that ReadXml restores when the
			// attribute is absent.
			if (!_canGrow)
				PlatformInfo.WriteBoolAttr(controlNode, "CanGrow", CanGrow);
			if (!_canShrink)
				PlatformInfo.WriteBoolAttr(controlNode, "CanShrink", CanShrink);
			if (_reportName != null)
				PlatformInfo.WriteStringAttr(controlNode, "ReportName", _reportName);
			return true;
		}

		protected override bool ReadXml(XmlNode controlNode)
		{
			// Change notification is raised on failure as well as on success.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}
			// can grow by default
			_canGrow = true;
			XmlAttributeReader.ReadBool(controlNode, "CanGrow", ref _canGrow);
			// can shrink by default
			_canShrink = true;
			XmlAttributeReader.ReadBool(controlNode, "CanShrink", ref _canShrink);
			// none by default
			_reportName = null;
			XmlAttributeReader.ReadString(controlNode, "ReportName", ref _reportName);
			RaiseOnComponentChanged();
			return true;
		}

		internal void CacheBounds()
		{
			// Snapshot taken so a later GetOrigHeight reports this height even after the bounds
			// change; before any call, the cached rectangle is empty and its height is 0.
			_cachedBounds = GetBounds();
		}

		internal float GetOrigHeight()
		{
			return _cachedBounds.Height;
		}
		#endregion
	}
}
