/*
 * Exception for layout failures, tagged with an ErrorCodes value. Internal factory methods build
 * it with a localized message and put details in Data, such as subreport and report names or a
 * column width.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.Rendering.Layout
{
	using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
	[Serializable]
	public class LayoutException : Exception
	{
		public enum ErrorCodes
		{
			SubreportTooSmall,
			InfinitePages,
			InvalidColumnSpacing
		}

		/// <summary>
		/// The code is kept in Data as the enum member's name and parsed back by name, so the
		/// stored string has to match a member of ErrorCodes.
		/// </summary>
		public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), base.Data["ErrorCode"].ToString());

		internal static LayoutException SubreportTooSmall(string subreportName, string reportName)
		{
			return new LayoutException(ErrorCodes.SubreportTooSmall, string.Format(Resources.SubreportTooSmall, subreportName, reportName))
			{
				Data = 
				{
					["Subreport"] = subreportName,
					["Report"] = reportName
				}
			};
		}

		internal static LayoutException InfinitePages()
		{
			return new LayoutException(ErrorCodes.InfinitePages, Resources.InfinitePages);
		}

		internal static LayoutException InvalidColumnSpacing(int columnWidth)
		{
			return new LayoutException(ErrorCodes.InvalidColumnSpacing, Resources.InvalidColumnSpacing)
			{
				Data = 
				{
					["ColumnWidth"] = columnWidth
				}
			};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public LayoutException()
		{
		}

		private LayoutException(ErrorCodes errorCode, string message)
			: base(message)
		{
			base.Data["ErrorCode"] = errorCode.ToString();
		}

		protected LayoutException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
