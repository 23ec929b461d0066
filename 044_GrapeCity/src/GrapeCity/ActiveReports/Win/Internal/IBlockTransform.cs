/*
 * Defines a byte transform shaped like ICryptoTransform: TransformBlock handles whole blocks, then
 * TransformFinalBlock handles the remainder.
 */
using System;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal interface IBlockTransform : IDisposable
    {
        int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
        int InputBlockSize { get; }
        int OutputBlockSize { get; }
        bool CanReuseTransform { get; }
        bool CanTransformMultipleBlocks { get; }
    }
}
