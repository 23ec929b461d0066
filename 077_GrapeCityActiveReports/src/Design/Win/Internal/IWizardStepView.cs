using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// It adds Setup with a T instance to the plain Render, which takes only a StyleTree.
    /// </summary>
    internal interface IConfigurableRenderer<T> : IImageRenderer
    {
        void Setup(T instance);
    }

    internal interface IImageRenderer
    {
        Bitmap Render(StyleTree context);
    }
}
