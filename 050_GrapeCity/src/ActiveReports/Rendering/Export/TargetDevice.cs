/*
 * Describes which features a rendering target supports, using a capability array indexed by the
 * numeric Features value. The last constructor fills the entries from the device kind,
 * interactivity level, pagination and pro flags. The other two forward to it: one with snapshot
 * false, and one that builds its page info from a margins flag. Entries never set return the array
 * default through the ITargetDevice indexer, and AddFeature can overwrite any entry later.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Export
{
	public sealed class TargetDevice : ITargetDevice
	{
		/// <summary>
		/// There are twenty slots, so any Features value used as an index must be below 20, or the
		/// indexer and AddFeature throw IndexOutOfRangeException.
		/// </summary>
		private readonly DeviceCapabilities[] _supportedFeatures = new DeviceCapabilities[20];

		public TargetDevice(TargetDeviceKind target, InteractivityType interactivity,
							SupportedPageInfo pageInfo, bool paginated, bool pro)
		: this (target, interactivity, pageInfo, paginated, pro, false)
		{}

		public TargetDevice(IReport report, TargetDeviceKind target, InteractivityType interactivity,
							bool includePageMargins, bool paginated, bool pro)
		: this (target, interactivity, GetPageInfoFromReport(includePageMargins), paginated, pro)
		{}

		public TargetDevice(TargetDeviceKind target, InteractivityType interactivity, SupportedPageInfo pageInfo,
							bool paginated, bool pro, bool snapshot)
		{
			_supportedFeatures[(int) Features.TargetDevice] = new DeviceCapabilities(true, target);

			_supportedFeatures[(int) Features.DataTime] = new DeviceCapabilities(true, null);
			_supportedFeatures[(int) Features.Sorting] = new DeviceCapabilities(true, null);
			// Conditional visibility is reported as supported only when the pro flag is set.
			_supportedFeatures[(int)Features.ConditionalVisibility] = new DeviceCapabilities(pro, null);

			if (interactivity != InteractivityType.None)
			{
				_supportedFeatures[(int)Features.FeatureInteractivity] = new DeviceCapabilities(true, null);
				// Filtering and grouping require InteractivityAreas on a target that is not a
				// snapshot; a snapshot with InteractivityAreas gets only FeatureInteractivity.
				if (interactivity == InteractivityType.InteractivityAreas && !snapshot)
				{
					_supportedFeatures[(int) Features.Filtering] = new DeviceCapabilities(true, null);
					_supportedFeatures[(int) Features.Grouping] = new DeviceCapabilities(true, null);
				}
			}

			PageInfo = pageInfo;
			// PageInfo is set in every case, but the pagination slot is filled only for paginated
			// targets.
			if (!paginated)
				return;
			_supportedFeatures[(int) Features.FeaturePagination] = new DeviceCapabilities(true, PageInfo);
		}

		public SupportedPageInfo PageInfo { get; private set; }

		public void AddFeature(Features feature, DeviceCapabilities device)
		{
			_supportedFeatures[(int) feature] = device;
		}

		#region ITargetDevice Implementation
		DeviceCapabilities ITargetDevice.this[Features feature] => _supportedFeatures[(int) feature];
		#endregion ITargetDevice Implementation

		/// <summary>
		/// With margins included, the size is zero and all four margins are UndefinedMargin.
		/// Without margins, every value is zero and the margins are applied to the body.
		/// </summary>
		private static SupportedPageInfo GetPageInfoFromReport(bool includePageMargins)
		{
			return includePageMargins
					? new SupportedPageInfo(0, 0,
											SupportedPageInfo.UndefinedMargin, SupportedPageInfo.UndefinedMargin,
											SupportedPageInfo.UndefinedMargin, SupportedPageInfo.UndefinedMargin)
					: new SupportedPageInfo(0, 0, 0, 0, 0, 0)
					{
						MarginsApplyMode = MarginsApplyMode.Body
					};
		}
	}
}
