using System;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Represents generic action event arguments.
	/// </summary>
	public sealed class GenericActionEventArgs
	{
		/// <summary>
		/// Creates a new instance of <see cref="GenericActionEventArgs"/>.
		/// </summary>
		public GenericActionEventArgs(MouseButtons button, IAction action)
		{
			// Handled keeps its default of false. Only the button and the action are fixed at
			// construction.
			Button = button;
			Action = action;
		}

		/// <summary>
		/// Mouse button.
		/// </summary>
		public MouseButtons Button { get; private set; }

		/// <summary>
		/// Action data.
		/// </summary>
		public IAction Action { get; private set; }

		/// <summary>
		/// When <c>true</c> no default action will be applied to notify client about
		/// report item clicking.
		/// </summary>
		public bool Handled { get; set; }
	}
}
