/*
 * Exposes a matrix Subtotal to the designer's property grid. Position, DataElementName and
 * DataElementOutput read and write the model subtotal directly, and no notification is raised by
 * this class. Initialize must be called before any property is used, because _subtotal, _matrix
 * and the style designer are null until then. The style designer edits the subtotal's Style on
 * behalf of the matrix and is limited to the style list below.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
    internal sealed class MatrixSubtotal : ReportItemCustomTypeDescriptor, IReportItemChild, IComponent
	{
		#region Fields

		private StyleDesigner _styleDesigner;

		private GrapeCity.ActiveReports.PageReportModel.Matrix _matrix;

		private Subtotal _subtotal;

		#endregion

		#region Construction

		public MatrixSubtotal()
		{
		}

		#endregion

		#region Public members

		protected override Styles[] StyleProperties
		{
			get
			{
				return StylesArray;
			}
		}

		/// <summary>
		/// These are the style properties the subtotal offers. The array is passed to the
		/// StyleDesigner in Initialize.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[19]
		{
			Styles.BackgroundColor,
			Styles.BackgroundImage,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth,
			Styles.Font,
			Styles.Padding,
			Styles.Format,
			Styles.TextDecoration,
			Styles.TextAlign,
			Styles.VerticalAlign,
			Styles.Color,
			Styles.Direction,
			Styles.WritingMode,
			Styles.Language,
			Styles.UnicodeBiDi,
			Styles.Calendar,
			Styles.NumeralLanguage,
			Styles.NumeralVariant
		};

		public override StyleDesigner StyleDesigner
		{
			get
			{
				return _styleDesigner;
			}
		}

        [DefaultValue(SubtotalPosition.After)]
		[ShadowProperty("PropertyPosition", "PropertyPositionDescription")]
		[Category("Appearance")]
		public SubtotalPosition Position
		{
			get
			{
				return _subtotal.Position;
			}
			set
			{
				_subtotal.Position = value;
			}
		}

        [ShadowProperty("PropertyDataElementName", "PropertyDataElementNameDescription")]
		[Category("Data")]
		public string DataElementName
		{
			get
			{
				return _subtotal.DataElementName;
			}
			set
			{
				_subtotal.DataElementName = value;
			}
		}

        [DefaultValue(DataElementOutput.NoOutput)]
		[ShadowProperty("PropertyDataElementOutput", "PropertyDataElementOutputDescription")]
		[Category("Data")]
		public DataElementOutput DataElementOutput
		{
			get
			{
				return _subtotal.DataElementOutput;
			}
			set
			{
				_subtotal.DataElementOutput = value;
			}
		}

        /// <summary>
        /// The parent is the matrix given to Initialize, not the subtotal.
        /// </summary>
        public ReportItem Parent
		{
			get
			{
				return _matrix;
			}
		}

		public override string GetComponentName()
		{
			return "MatrixSubtotal";
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

        #endregion

		#region Internal members

		/// <summary>
		/// The StyleDesigner is built before RegisterStyles runs. Both take the matrix as the
		/// owning report item.
		/// </summary>
		public void Initialize(GrapeCity.ActiveReports.PageReportModel.Matrix m, Subtotal subtotal)
		{
			_matrix = m;
			_subtotal = subtotal;
			_styleDesigner = new StyleDesigner(subtotal.Style, m, StyleProperties);
			RegisterStyles(m);
			ActionLists.Add(new ReportItemActionList(this));
		}

		#endregion
	}
}
