/*
 * Shaped like ICryptoTransform: it reports block sizes and reuse flags. TransformBlock writes
 * whole blocks into a caller buffer, and TransformFinalBlock returns the last output as a new
 * array.
 */
using System;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal interface IBlockTransform : IDisposable
	{
		int InputBlockSize { get; }
		int OutputBlockSize { get; }
		bool CanReuseTransform { get; }
		bool CanTransformMultipleBlocks { get; }
		int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
	}
}
