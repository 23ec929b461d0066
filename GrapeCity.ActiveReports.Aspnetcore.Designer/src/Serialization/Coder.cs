/*
 * Pairs an encoder that turns a T into JSON with a decoder that reads a T back.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class Coder<T>
    {
        public readonly Encoder<T> Encode;
        public readonly Projection2<T> Decode;
      	public Coder(Encoder<T> encode, Projection2<T> decode)
        {
            this.Encode = encode;
            this.Decode = decode;
        }
    }
}
