namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// IBoxBounded implemention class.
    /// For chart element, all position should be scale free, for example, the
    /// position size is specified in inch instead of point.
    /// </summary>
    public class BoxBounded : IBoxBounded
    {
        /// <summary>
        /// Package the box to the IBoxBounded interface.
        /// </summary>
        /// <param name="box">The wrapped box, could be undefined.</param>
        /// <returns>The wrapped box object which implement IBoxBounded interface.</returns>
        public static IBoxBounded _pack(IBoxBounded box)
        {
            // Runs at most once: every path either returns or breaks, so this loop acts as an
            // early-exit block.
            while (true)
            {
                if (box == null)
                    break;

                // Gives null when the box is null or its rectangle is null, and callers have to
                // handle that.
                var box1 = box.box();
                if (box1 != null)
                    return new BoxBounded(box1);
                break;
            }

            return null;
        }

        private readonly IRectangle _box;

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="rect">The box's rectangle.</param>
        protected BoxBounded(IRectangle rect)
        {
            // The rectangle is cloned on the way in, so later changes to the caller's rectangle do
            // not move this box.
            this._box = rect.clone();
        }

        /// <summary>
        /// Returns a copy of the box's rectangle.
        /// </summary>
        public IRectangle box()
        {
            // A clone is returned on the way out as well, so callers cannot change the stored
            // rectangle.
            return this._box.clone();
        }

        /// <summary>
        /// Query the specific interface.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IBoxBounded":
                    return this;
            }
            return null;
        }
    }
}
