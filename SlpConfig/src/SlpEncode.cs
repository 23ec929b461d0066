/*
 * Encrypts and decrypts strings with DES under a fixed key and IV, carrying ciphertext as Base64,
 * and reads a processor ID through WMI. Encode and Decode mirror each other: UTF-8 bytes go
 * through a CryptoStream into a MemoryStream, then to Base64, and back the same way. Any exception
 * gives null instead of a throw.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Management;


namespace SlpConfig
{
	public class SlpEncode
	{
		/// <summary>
		/// Encode and Decode must share this eight-byte IV, or decryption garbles the first block.
		/// </summary>
		private static byte[] IV = {
								 0x12, 0x34, 0x56, 0x78, (byte)0x90, (byte)0xAB, (byte)0xCD, 0xEF
								 };


		private const string KEY = "CHANGEME" ;//enc key

		public static string Encode ( string encode_source  )
		{
			DESCryptoServiceProvider Des = null ;
			try 
			{
				Des = new DESCryptoServiceProvider() ;
				MemoryStream memStream = new MemoryStream();

				byte[] C = System.Text.Encoding.UTF8.GetBytes( KEY );

				CryptoStream encStream = new CryptoStream(memStream, Des.CreateEncryptor(C, IV), 
					CryptoStreamMode.Write);

				byte[] data = Encoding.UTF8.GetBytes(encode_source);
				encStream.Write(data, 0, data.Length);
				// Writes the padded final block, so five input bytes become one eight-byte block;
				// without it that block stays out of memStream.
				encStream.FlushFinalBlock() ;
				return Convert.ToBase64String( memStream.ToArray() );
			}
			catch 	
			{
				return null ;
			}
			finally
			{
				Des.Clear() ;
			}
		}

		public static string Decode ( string decode_source )
		{
			DESCryptoServiceProvider Des=null;
			try
			{
				Des=new DESCryptoServiceProvider();
				MemoryStream memStream=new MemoryStream();
				byte[] C = System.Text.Encoding.UTF8.GetBytes( KEY );
				CryptoStream encStream=new CryptoStream(memStream,Des.CreateDecryptor(C,IV),
					CryptoStreamMode.Write);

				byte[] data = Convert.FromBase64String( decode_source );
				encStream.Write(data, 0, data.Length);
				// A wrong key or corrupted input fails the padding check here, and the catch then
				// returns null.
				encStream.FlushFinalBlock();
				byte[] byRead=memStream.ToArray();
				UTF8Encoding utf8=new UTF8Encoding();
				return utf8.GetString( byRead );
			}
			catch
			{
				return null;
			}
			finally
			{
				Des.Clear();
			}		
		}

		public static string GetCpuId ()
		{
			string s = "" ;
			ManagementClass mc = null ;
			ManagementObjectCollection moc = null ;
			try 
			{
				mc = new ManagementClass( "Win32_Processor" ) ;
				moc = mc.GetInstances() ;
				foreach ( ManagementObject mo in moc )
				{
					// Each pass overwrites s, so with several processors the last one's ID wins; a
					// null value throws and the catch clears s.
					s = mo.Properties["ProcessorId"].Value.ToString();
				}
			} 
			catch
			{
				s = "" ;
			}
			finally
			{
				if ( mc != null )
					mc.Dispose() ;
				if ( moc != null )
					moc.Dispose() ;
			}
			return s ;
		}
	}
}
