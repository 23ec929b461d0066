using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Delegate representing the SizeEnd event of the ActiveReports Toolbox control.
	/// </summary>
	///
	/// <param name="sender">
	/// Represents the object this event is being called from.
	/// </param>
	/// <param name="e">
	/// A BandSizeEndEventArgs object.
	/// </param>
	///
	/// <remarks>
	/// The SizeEnd event fires when the sizing of an object within the ActiveReport is finished.
	/// </remarks>
	internal delegate void BandSizeEndEventHandler(object sender, BandSizeEndEventArgs e);

	/// <summary>
	/// Delegate representing the DoubleClick event of the ActiveReports Toolbox control.
	/// </summary>
	///
	/// <param name="sender">
	/// Represents the object this event is being called from.
	/// </param>
	/// <param name="e">
	/// An empty event args.
	/// </param>
	///
	/// <remarks>
	/// The DoubleClick event fires when the lower right corner of an Active Report is double clicked.
	/// </remarks>
	internal delegate void CornerHitEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Delegate representing the MarginChanged event of the ActiveReports Toolbox control.
	/// </summary>
	///
	/// <param name="sender">
	/// Represents the object this event is being called from.
	/// </param>
	/// <param name="e">
	/// A MarginChangedEventArgs object.
	/// </param>
	///
	/// <remarks>
	/// The MarginChanged event fires when a margin is moved under the ActiveReport class.
	/// </remarks>
	internal delegate void MarginChangedEventHandler(object sender, MarginChangedEventArgs e);

	/// <summary>
	/// Delegate representing the SizeBegin event of the ActiveReports Toolbox control.
	/// </summary>
	///
	/// <param name="sender">
	/// Represents the object this event is being called from.
	/// </param>
	/// <param name="e">
	/// A SizeBandEventArgs object.
	/// </param>
	internal delegate void SizeBandEventHandler(object sender, SizeBandEventArgs e);

	/// <summary>
	/// Enumeration describing the area of the designer that is hit by a point.
	/// </summary>
	internal enum HitArea
	{
		/// <summary>
		/// Neither corner nor margin hit.
		/// </summary>
		Nothing = 0,

		/// <summary>
		/// Point inside.
		/// </summary>
		Inside,

		/// <summary>
		/// Point over resize border.
		/// </summary>
		Size,

		/// <summary>
		/// Point inside the button (i.e. hyperlink).
		/// </summary>
		Button,

		/// <summary>
		/// Corner hit.
		/// </summary>
		Corner,

		/// <summary>
		/// Point over some margin indicator.
		/// </summary>
		MarginIndicator
	}

	/// <summary>
	/// Design measurement units.
	/// </summary>
	internal enum Units
	{
		/// <summary>
		/// Use centimeters during draw time.
		/// </summary>
		Centimeters = 0,

		/// <summary>
		/// Use inches during draw time.
		/// </summary>
		Inches,

		/// <summary>
		/// Use document measurement values.
		/// </summary>
		Document,

		/// <summary>
		/// Use pixels during draw time.
		/// </summary>
		Pixels
	}

	/*
	 * Margin - Specifies the type of margin
	 */

	/// <summary>
	/// Specifies the type of margin.
	/// </summary>
	internal enum MarginType
	{
		/// <summary>
		/// Do not show the margin indicator.
		/// </summary>
		None = 0,
		/// <summary>
		/// First margin.
		/// </summary>
		First,
		/// <summary>
		/// Second margin.
		/// </summary>
		Second
	}

	/// <summary>
	/// This interface is marked as GUID-based to expose its remote delegate in a remote process.
	/// </summary>
	/// <seealso cref="T:Microsoft.ServiceHub.Framework.IRemoteEventManager" />
	[Guid("A162DCDF-1AF2-4DDE-94E1-CEFA22B95A7C")]
	public interface INugetInstallerService
	{
		/// <summary>
		/// Takes the project as object so the contract stays free of project-system types across
		/// the remote boundary; packages map package id to version.
		/// </summary>
		System.Threading.Tasks.Task UpdatePackagesAsync(
			object project,
			System.Collections.Generic.IDictionary<string, string> packages);

		/// <summary>
		/// Returns ValueTask, so a result that is already known can come back without allocating a
		/// Task.
		/// </summary>
		System.Threading.Tasks.ValueTask<bool> IsNewSdk(object project);
	}

	/// <summary>
	/// This interface is marked as GUID-based to expose its remote delegate in a remote process.
	/// </summary>
	/// <see cref="T:Microsoft.ServiceHub.Framework.IRemoteEventManager" />
	[Guid("6870AF24-47DB-4A4C-B36F-B886A3FD3430")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IRegisterDataProviderService
    {
		/// <summary>
		/// Registers a data provider extension in the given project by name, display name and type.
		/// </summary>
		System.Threading.Tasks.Task AddExtensionAsync(
			System.Object project,
			string name,
			string displayName,
			string type);
    }
}
