namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal partial class GroupHeaderPanel {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
