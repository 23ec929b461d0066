using System;
using System.IO;
using System.ComponentModel;
using GrapeCity.ActiveReports.SpreadBuilder.Internal;

namespace GrapeCity.SpreadBuilder
{
	/// <summary>
	/// This property is for internal use only. Do not use it in your code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Biff8RC4Encryption
	{
		private Rc4Cipher _rc4;
		private BinaryWriter _bw;
		private BinaryReader _br;
		/// <summary>
		/// _streamPos counts every byte read, header bytes included, and drives the rekey every
		/// 1024 bytes.
		/// </summary>
		private int _streamPos = 0;
		/// <summary>
		/// Byte offset where block 0 ends; GetRC4Byte moves it forward by 1024 after each rekey.
		/// </summary>
		private int _nextBlockNum = 1024;
		private ushort _block = 0;
		private string _password;
		private byte[] _salt;

		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public Biff8RC4Encryption(BinaryWriter bw, string password, byte[] salt)
		{
			this._salt = salt;
			this._password = password;
			_bw = bw;
			// The writer and the reader share one base stream, so moving either one moves both.
			_bw.Seek(0, SeekOrigin.Begin);
			_br = new BinaryReader(bw.BaseStream);
			_rc4 = new Rc4Cipher();
			//get rc4 key
			byte[] rc4Key = EncryptionTools.GetRC4Key(_salt, _password, _block);
			_rc4.InitializeKey(rc4Key);
		}

		/// <summary>
		/// Encryption data record
		/// </summary>
		private void EncryptionRecord()
		{
			// The 4 header bytes go through GetRC4Byte too, so the keystream keeps advancing over
			// them even though they are not written back.
			ushort recordID, recordLen;
			SkipRecordHeader(out recordID, out recordLen);
			long tmpSavePos = _bw.BaseStream.Position;
			// This check only matters for records that are not BoundSheet; BoundSheet is handled
			// in its own branch.
			bool lastResult = EncryptionTools.IsRecordNeedEncrypt((BiffRecordID)recordID);
			byte tempOrigin, tempEncrypted;
			byte[] encryptedData = new byte[recordLen];

			//encrypt record one byte once time
			for (ushort i = 0; i < recordLen; i++)
			{
				GetRC4Byte(out tempOrigin, out tempEncrypted);
				encryptedData[i] = tempEncrypted;
			}
			//The first four bytes of a BoundSheet record (the sheet stream position) must stay unencrypted
			if (recordID == (ushort)BiffRecordID.BoundSheet)
			{
				//recover file position
				_bw.Seek((int)tmpSavePos + 4, SeekOrigin.Begin);
				// If recordLen is below 4, this size is negative and the array allocation throws.
				int sizeForWrite = encryptedData.Length - 4;
				byte[] dataNeedWrite = new byte[sizeForWrite];
				Array.Copy(encryptedData, 4, dataNeedWrite, 0, sizeForWrite);
				_bw.Write(dataNeedWrite);
			}
			else if (lastResult)
			{
				//recover file position
				_bw.Seek((int)tmpSavePos, SeekOrigin.Begin);
				_bw.Write(encryptedData);
			}
		}

		/// <summary>
		/// Skip Record Header
		/// </summary>
		private void SkipRecordHeader(out ushort recID, out ushort recLen)
		{
			byte hByte1, hByte2, hByte3, hByte4, notUse;
			GetRC4Byte(out hByte1, out notUse);
			GetRC4Byte(out hByte2, out notUse);
			GetRC4Byte(out hByte3, out notUse);
			GetRC4Byte(out hByte4, out notUse);
			//get record id
			recID = (ushort)(hByte2 << 8);
			recID = (ushort)(recID + hByte1);
			//get record length
			recLen = (ushort)(hByte4 << 8);
			recLen = (ushort)(recLen + hByte3);
		}

		/// <summary>
		/// Getting Endrypted and orge data
		/// </summary>
		private void GetRC4Byte(out byte origin, out byte rc4Byte)
		{
			// After every 1024 stream bytes the key is rebuilt from the next block number, and the
			// RC4 state restarts; for example, byte 1024 is the first byte of block 1.
			if (_streamPos >= _nextBlockNum)
			{
				_block++;
				// With _block 1, the next rekey happens at offset 2048.
				_nextBlockNum = (_block + 1) * 1024;
				byte[] rc4Key = EncryptionTools.GetRC4Key(_salt, _password, _block);
				_rc4.InitializeKey(rc4Key);
			}
			origin = _br.ReadByte();
			rc4Byte = _rc4.ProcessByte(origin);
			_streamPos++;
		}

		/// <summary>
		/// Encrypting Biff8Stream
		/// </summary>
		public void EncryptionBiff8Stream()
		{
			// Without a 16-byte salt and a non-empty password, the stream is left untouched.
			if (null == _salt || _salt.Length != 16 || string.IsNullOrEmpty(_password))
				return;
			_br.BaseStream.Seek(0, SeekOrigin.Begin);
			// Each pass reads one whole record, header plus body, so the stream must consist only
			// of complete records.
			while (_br.BaseStream.Position < _br.BaseStream.Length)
			{
				EncryptionRecord();
			}
		}
	}
}
