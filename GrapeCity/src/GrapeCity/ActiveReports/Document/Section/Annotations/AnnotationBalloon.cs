using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Provides functionality that draws a balloon on the report.
	/// </summary>
	[ToolboxItem(false), ResourceDescription("Desc_AnnotationBalloon")]
	public sealed class AnnotationBalloon : AnnotationText
	{
		#region Variables
		/// <summary>
		/// Defaults to TopLeft, the zero member, until it is set or loaded.
		/// </summary>
		private BallonQuadrant _ballonQuadrant;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a AnnotationBalloon with a default border size of 1 inch.
		/// </summary>
		public AnnotationBalloon()
			: base()
		{ }
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the quadrant that the balloon is drawn in.
		/// </summary>
		[Category("Appearance")]
		public BallonQuadrant Quadrant
		{
			get { return _ballonQuadrant; }
			set
			{
				if (_ballonQuadrant != value)
				{
					_ballonQuadrant = value;
					OnPropertyChanged("Quadrant");
				}
			}
		}
		#endregion

		#region Save and Load
		/// <summary>
		/// Field order must match Save: base annotation data, then the quadrant as an Int32.
		/// </summary>
		internal override void Load(BinaryReader reader, short version)
		{
			base.Load(reader, version);
			_ballonQuadrant = (BallonQuadrant)reader.ReadInt32();
		}

		internal override void Save(BinaryWriter writer, short version)
		{
			base.Save(writer, version);
			writer.Write((int)_ballonQuadrant);
		}
		#endregion

		/// <summary>
		/// Specifies where to draw the Balloon
		/// </summary>
		public enum BallonQuadrant
		{
			/// <summary>
			/// Ballon's tail will be placed on the right side, in bottom corner
			/// </summary>
			TopLeft,
			/// <summary>
			/// Ballon's tail will be placed on the left side, in bottom corner
			/// </summary>
			TopRight,
			/// <summary>
			/// Ballon's tail will be placed on the right side, in top corner
			/// </summary>
			BottomLeft,
			/// <summary>
			/// Ballon's tail will be placed on the left side, in top corner
			/// </summary>
			BottomRight,

			/// <summary>
			/// Ballon's tail will be placed on the top side near left corner
			/// </summary>
			LeftTop,
			/// <summary>
			/// Ballon's tail will be placed on the bottom side near left corner
			/// </summary>
			LeftBottom,
			/// <summary>
			/// Ballon's tail will be placed on the top side near right corner
			/// </summary>
			RightTop,
			/// <summary>
			/// Ballon's tail will be placed on the bottom side near right corner
			/// </summary>
			RightBottom,
			/// <summary>
			/// No tail
			/// </summary>
			None
		};
	}
}
