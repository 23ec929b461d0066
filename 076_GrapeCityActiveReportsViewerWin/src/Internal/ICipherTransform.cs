/*
 * Block transform with the same members as .NET's ICryptoTransform. Whole blocks go through
 * TransformBlock into an output buffer, and the remainder through TransformFinalBlock; the
 * transform is disposable.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal interface ICipherTransform : IDisposable
	{
		int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		int InputBlockSize
		{
			get;
		}

		int OutputBlockSize
		{
			get;
		}

		bool CanReuseTransform
		{
			get;
		}

		bool CanTransformMultipleBlocks
		{
			get;
		}
	}
}
