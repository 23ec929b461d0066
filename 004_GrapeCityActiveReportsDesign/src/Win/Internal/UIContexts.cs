namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;

    /// <summary>
    /// Defines relevant UI Context identifiers.
    /// </summary>
    internal static partial class UIContexts
    {
        /// <summary>
        /// Gets GUID of designer view container context.
        /// </summary>
        /// <value>Matching GUID.</value>
        public static Guid DesignerUIContext
        {
            get
            {
                // These getters build a new Guid on each call; compare with == rather than by
                // reference.
                return new Guid("fd4e3323-97eb-4110-b0d5-967e76a4ccf0");
            }
        }

        /// <summary>
        /// Gets GUID of Data view context.
        /// </summary>
        /// <value>Matching GUID.</value>
        public static Guid DataUIContext
        {
            get
            {
                return new Guid("95323EC1-4921-4696-80A4-F38E26C7F9D7");
            }
        }

        /// <summary>
        /// Gets GUID of Code view context.
        /// </summary>
        /// <value>Matching GUID.</value>
        public static Guid CodeUIContext
        {
            get
            {
                return new Guid("3074D6AC-FFA3-47de-8EBF-65C5C85706BD");
            }
        }

        /// <summary>
        /// Gets GUID of Preview view context.
        /// </summary>
        /// <value>Matching GUID.</value>
        public static Guid PreviewUIContext
        {
            get
            {
                return new Guid("A0F5C384-2AFB-4669-8633-FD8F97F1B0D2");
            }
        }

        /// <summary>
        /// Gets GUID of "Data Explorer" view context.
        /// </summary>
        /// <value>Matching GUID.</value>
        public static Guid DataExplorerUIContext
        {
            get
            {
                return new Guid("1BD9A2DC-7FD6-4b1a-90F7-5E311CB2E944");
            }
        }
    }
}
