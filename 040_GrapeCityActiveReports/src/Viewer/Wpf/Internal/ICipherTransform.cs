using System;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// Has the same members as the library's ICryptoTransform. Data goes through TransformBlock in
    /// whole blocks of InputBlockSize bytes, and TransformBlock returns the count written into
    /// outputBuffer. A single TransformFinalBlock call then takes the rest and returns a new array.
    /// When CanReuseTransform is false, the transform is not used after that final call.
    /// </summary>
    interface ICipherTransform : IDisposable
    {
        /// <summary>
        ///     Transforms the specified region of the input buffer into the output buffer.
        /// </summary>
        /// <param name="inputBuffer"> The input for which to compute the transformation. </param>
        /// <param name="inputOffset"> The offset in <paramref name="inputBuffer"/> at which to begin using data. </param>
        /// <param name="inputCount"> The number of bytes in the <paramref name="inputBuffer"/> to use as data. </param>
        /// <param name="outputBuffer"> The output to which to write the transform. </param>
        /// <param name="outputOffset"> The offset in <paramref name="outputBuffer"/> at which to begin writing data. </param>
        /// <returns> The number of bytes written. </returns>
        int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

        /// <summary>
        /// Transforms the specified region of the input buffer as the final block.
        /// </summary>
        /// <param name="inputBuffer">The input to for which to compute the transform.</param>
        /// <param name="inputOffset">The offset in <paramref name="inputBuffer"/> at which to begin using data.</param>
        /// <param name="inputCount">The number of bytes in the <paramref name="inputBuffer"/> to use as data.</param>
        /// <returns>The buffer that receives the computed transform.</returns>
        byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

        // Properties

        /// <summary> Gets the size, in bytes, of the input data blocks. </summary>
        int InputBlockSize { get; }

        /// <summary>
        /// Gets the size, in bytes, of the output data blocks.
        /// </summary>
        int OutputBlockSize { get; }

        /// <summary>
        /// Gets a value indicating whether the current transform can be reused.
        /// </summary>
        bool CanReuseTransform { get; }

        /// <summary>
        /// Gets a value indicating whether multiple blocks can be transformed.
        /// </summary>
        bool CanTransformMultipleBlocks { get; }
    }
}
