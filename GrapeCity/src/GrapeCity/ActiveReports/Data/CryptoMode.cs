/*
 * Names the two cipher choices, Rijndael and TripleDES.
 */
namespace GrapeCity.ActiveReports.Data
{
	internal enum CryptoMode { Rijndael, TripleDes }
}
