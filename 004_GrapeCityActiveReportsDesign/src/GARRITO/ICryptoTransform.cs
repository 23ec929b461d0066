/*
 * Block transform with the same members as .NET's ICryptoTransform. TransformBlock writes into the
 * caller's output buffer at an offset and returns an int. TransformFinalBlock returns a new array.
 */
namespace GARRITO
{
    internal interface ICryptoTransform : System.IDisposable
    {
        int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
        
        int InputBlockSize { get; }
        int OutputBlockSize { get; }
        bool CanReuseTransform { get; }
        bool CanTransformMultipleBlocks { get; }
    }
}
