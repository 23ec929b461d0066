using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// The collection of styles for a workbook
    /// </summary>
    internal sealed class CellStyleCollection
    {
        /// <summary>
        /// Every lookup, creation and count goes to this workbook's SharedStrings store.
        /// </summary>
        private Workbook3 workbook;
        private Workbook2 parent;

        internal CellStyleCollection(Workbook3 workbook, Workbook2 parent)
        {
            this.workbook = workbook;
            this.parent = parent;
        }

        /// <summary>
        /// Gets the style at the specified position within the workbook.
        /// </summary>
        /// <param name="index">The index number of the style to be returned.</param>
        public CellStyle this[int index]
        {
            get
            {
                // The index is one-based: index 1 reads the first entry of the store.
                return new CellStyle(workbook.SharedStrings[index - 1]);
            }
        }

        /// <summary>
        /// Gets the style with the specified name within the workbook.
        /// </summary>
        /// <param name="name">The name of the style to be returned.</param>
        public CellStyle this[string name]
        {
            get 
            {
				var style = this.workbook.SharedStrings[name];
				// A missing name throws here rather than returning a wrapper around null.
				if (style == null)
					throw new ArgumentOutOfRangeException("name");
				return new CellStyle(style);
            }
        }

        /// <summary>
        /// Add a new style to the workbook
        /// </summary>
        /// <param name="name">Name of the new style</param>
        /// <returns>The newly created Style</returns>
        public CellStyle Add(string name)
        {
			// The style is created, then read back by the same name, so the result depends on the
			// store finding that name.
			this.workbook.SharedStrings.Create(name);
            return new CellStyle(workbook.SharedStrings[name]);
        }

        /// <summary>
        /// Add a new named style to the workbook, basing its style on the specified style
        /// </summary>
        /// <param name="name">Name of the new style</param>
        /// <param name="basedOn">Style to base this style on</param>
        /// <returns>The newly created Style</returns>
        public CellStyle Add(string name, CellRange3 basedOn)
        {
            // The range's Style is cast to CellStyle; any other style object throws
            // InvalidCastException.
            workbook.SharedStrings.Create(name, ((CellStyle)basedOn.Style).innerStyle);
            return new CellStyle(workbook.SharedStrings[name]);
        }

        /// <summary>
        /// Add a new named style to the workbook, basing its style on the specified style
        /// </summary>
        /// <param name="name">Name of the new style</param>
        /// <param name="basedOn">Style to base this style on</param>
        /// <returns>The newly created Style</returns>
        public CellStyle Add(string name, CellStyle basedOn)
        {
			// The new style is based on the given style's inner style; a null basedOn throws
			// before anything is created.
			this.workbook.SharedStrings.Create(name, basedOn.innerStyle);
            return new CellStyle(this.workbook.SharedStrings[name]);
        }

        /// <summary>
        /// Gets the total number of Style objects present
        /// in the parent WorkBook
        /// </summary>
        public long Count
        {
            get
            {
                // The store count is widened to long.
                return workbook.SharedStrings.Count;
            }
        }

        /// <summary>
        /// Returns the parent Workbook object
        /// </summary>
        public Workbook2 Parent
        {
            get
            {
                return this.parent;
            }
        }
    }
}
