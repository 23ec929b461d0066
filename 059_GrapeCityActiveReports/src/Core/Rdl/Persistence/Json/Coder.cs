/*
 * Pairs an encode function with a matching decode function; JsonCoder fixes the encoded side to
 * IJsonVariant.
 */
using GrapeCity.ActiveReports.Rdl.Json.Common;
using System;

namespace GrapeCity.ActiveReports.Core.Rdl.Persistence.Json
{
	public record Coder<T1, T2>( Func<T1, T2> Encode, Func<T2, T1> Decode );

	public sealed record JsonCoder<T> : Coder<T, IJsonVariant>
	{
		public JsonCoder( Func<T, IJsonVariant> Encode, Func<IJsonVariant, T> Decode ) : base( Encode, Decode )
		{
		}
	}
}
