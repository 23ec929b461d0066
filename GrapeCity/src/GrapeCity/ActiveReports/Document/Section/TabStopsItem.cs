/*
 * Carries an array of tab stops, each a position, a leading string and an alignment byte. Tab
 * stops are read and written only for file version 12 and later; older versions hold no tab-stop
 * data.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
	public sealed class TabStopsItem : CanvasItem
	{
		#region Constructor

		public TabStopsItem( TabStop[] tabStops )
			: base( CanvasType.TabStops )
		{
			this.TabStops = tabStops;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Describes a single tab stop: its position, leading text and alignment.
		/// </summary>
		public struct TabStop
		{
			public float Position;
			public string Leading;
			public TabStopTypes Type;

			public static TabStop Create( float position, string leading, TabStopTypes type )
			{
				var tabStop = new TabStop();
				tabStop.Position = position;
				tabStop.Leading = leading;
				tabStop.Type = type;
				return tabStop;
			}
		}

		public enum TabStopTypes : byte
		{
			Left = 0,
			Center = 1,
			Right = 2,
		}

		public TabStop[] TabStops { get; private set; }
		#endregion

		#region Public methods
		public override CanvasItem Clone()
		{
			// The clone gets the same array reference, so changing an element of one changes the
			// other.
			return new TabStopsItem( this.TabStops );
		}
		#endregion

		#region Serialization

		internal override void Read( System.IO.BinaryReader reader, short fileVersion )
		{
			// Older files carry nothing here, so the array stays as constructed, which CreateRead
			// makes empty.
			if ( fileVersion < 12 ) return;

			var count = reader.ReadInt32();
			if ( count < 0 )
				throw new System.IO.InvalidDataException( "Invalid tab stop count." );

			var tabStops = new List<TabStop>();

			for ( var i = 0; i < count; i++ )
			{
				// Field order per stop is leading, position, type, and it must match Write; type
				// bytes outside 0 to 2 are cast without a check.
				var leading = reader.ReadString();
				var position = reader.ReadSingle();
				var type = (TabStopTypes)reader.ReadByte();
				tabStops.Add( TabStop.Create( position, leading, type ) );
			}

			this.TabStops = tabStops.ToArray();
		}

		internal override void Write( System.IO.BinaryWriter writer, short fileVersion )
		{
			base.Write( writer, fileVersion );

			if ( fileVersion < 12 ) return;

			writer.Write( this.TabStops.Length );

			foreach ( var ts in this.TabStops )
			{
				writer.Write( ts.Leading );
				writer.Write( ts.Position );
				writer.Write( (byte)ts.Type );
			}
		}

		public static CanvasItem CreateRead( System.IO.BinaryReader reader, short fileVersion )
		{
			var item = new TabStopsItem( new TabStop[0] );
			item.Read( reader, fileVersion );

			return item;
		}
		#endregion
	}
}
