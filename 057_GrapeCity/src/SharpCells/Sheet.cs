/*
 * Wraps a SheetData and forwards its name, code name and type. Windows builds a new window
 * collection over the sheet on each read.
 */
using System;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.I;
using GrapeCity.SharpCells.MSApi;
using System.ComponentModel;

namespace GrapeCity.SharpCells
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Sheet
	{
		internal SheetData impl;

		internal Sheet(SheetData impl)
		{
			this.impl = impl;
		}

		public string Name {
			get {
				return impl.Name;
			}
			set {
				impl.Name = value;
			}
		}

		public string CodeName {
			get {
				return impl.CodeName;
			}
		}

		internal SheetType Type
		{
			get {
				return impl.Type;
			}
		}

		internal Windows Windows
		{
			get {
				return new Windows(new WindowsProvider(impl));
			}
		}
	}
}
