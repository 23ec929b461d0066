namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// A named preset outline of a path annotation: its path expression and the join point where
    /// the annotation meets its anchor.
    /// </summary>
    public class PathPreset
    {
        public PathPreset(string name, string path, IPoint join)
        {
            this.Name = name;
            this.Path = path;
            this.Join = join;
        }

        public string Name { get; private set; }

        public string Path { get; private set; }

        public IPoint Join { get; private set; }
    }
}
