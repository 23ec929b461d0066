/*
 * Provides a value-type identifier that compares and hashes by its integer id, and a context
 * object that hands a bookmark service to patching code.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{    
    public readonly struct PatchTargetId
    {
        private readonly int _id;

        public PatchTargetId(int id)
        {
            _id = id;
        }

        public override string ToString()
        {
            return _id.ToString();
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public override bool Equals(object obj)
        {
            // Only another PatchTargetId with the same id is equal; a boxed int of that value is
            // not.
            if (obj is PatchTargetId)
                return ((PatchTargetId)obj)._id == _id;

            return false;
        }
    }

    public sealed class PatchContext
    {
        internal PatchContext(IBookmarkService service)
        {
            BookmarkService = service;
        }

        internal IBookmarkService BookmarkService { get; }
    }
}
