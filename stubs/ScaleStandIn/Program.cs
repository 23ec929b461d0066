// Stand-in for a scale (a device, not rebuilt): it listens on 127.0.0.1 and speaks the framed TCP
// protocol of the scales that Slp4000Scale drives (non-Astra models: AC4000, IP-EMZ, SR2000, WPL5000,
// UNI-7), as that class writes and reads it. It keeps what it is sent and answers what it is asked:
//
//   header     8 bytes: message number (4 BCD digits), device type, result, total length (4 bytes
//              big-endian, header included)
//   block      sub-header (8 bytes; 10 on UNI-7): message number, request mode, flag, 2 spare
//              bytes, block length (2 bytes big-endian; 4 on UNI-7); then one record of
//              comma-ended text fields, the first of which is the record's key
//   message    1-999 deletes records of table N (key 0: all), 1000-1999 stores records of table
//              N-1000, 2000-2999 asks for table N-2000 from a key (mode 1: after it, 0 the start), 3000
//              and up are commands whose data is kept as table N (the clock set by 3012)
//
// A record sent replaces the one of the same key; records of key 0 are kept side by side (not all
// tables put their record number first). Each table is a file <data folder>/<table>.txt, one
// record a line, read at the start and written after each change, so a test can give the scale
// its totals and read what it was sent; messages.log there lists each message number and data
// length received.
//
// With "ftp" the port serves the scale's files over FTP instead (FtpScale.cs).
//
//   mono ScaleStandIn.exe <port> <data folder> [uni7|ftp]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ScaleStandIn
{
	public static class Program
	{
		private const int nSizeHeader = 8;
		private const int nSizeResponse = 12;
		// records sent back in one answer; the program asks again from the last key
		private const int nRecordsPerAnswer = 20;

		private static string s_sDataDir;
		private static int s_nSizeSubHeader = 8;
		private static readonly object s_lock = new object();

		public static void Main(string[] args)
		{
			int nPort = int.Parse(args[0]);
			s_sDataDir = Path.GetFullPath(args[1]);
			if (args.Length > 2 && args[2] == "uni7")
				s_nSizeSubHeader = 10;
			Directory.CreateDirectory(s_sDataDir);

			TcpListener listener = new TcpListener(IPAddress.Loopback, nPort);
			listener.Start();
			Console.WriteLine("Scale stand-in listening on 127.0.0.1:{0}, data in {1}", nPort, s_sDataDir);
			if (args.Length > 2 && args[2] == "ftp")
				FtpScale.Run(listener, s_sDataDir);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				Thread thread = new Thread(() => Serve(client));
				thread.IsBackground = true;
				thread.Start();
			}
		}

		/// <summary>One connection: messages until the program closes it.</summary>
		private static void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					byte[] header = new byte[nSizeHeader];
					while (ReadAll(stream, header, nSizeHeader))
					{
						int nMsgNo = Bcd(header[0]) * 100 + Bcd(header[1]);
						int nTotal = (header[4] << 24) | (header[5] << 16) | (header[6] << 8) | header[7];
						byte[] payload = new byte[Math.Max(0, nTotal - nSizeHeader)];
						if (!ReadAll(stream, payload, payload.Length))
							return;
						lock (s_lock)
						{
							File.AppendAllText(Path.Combine(s_sDataDir, "messages.log"), nMsgNo + " " + payload.Length + Environment.NewLine);
							byte[] answer = Answer(nMsgNo, payload);
							stream.Write(answer, 0, answer.Length);
						}
					}
				}
				catch (IOException)
				{
					// the program closed the link
				}
			}
		}

		private static byte[] Answer(int nMsgNo, byte[] payload)
		{
			List<byte[]> blocks = new List<byte[]>();
			int nMode = 0;
			for (int nPos = 0; nPos + s_nSizeSubHeader <= payload.Length;)
			{
				nMode = payload[nPos + 2];
				int nLen = s_nSizeSubHeader == 10
					? (payload[nPos + 6] << 24) | (payload[nPos + 7] << 16) | (payload[nPos + 8] << 8) | payload[nPos + 9]
					: (payload[nPos + 6] << 8) | payload[nPos + 7];
				nPos += s_nSizeSubHeader;
				nLen = Math.Min(nLen, payload.Length - nPos);
				byte[] block = new byte[nLen];
				Array.Copy(payload, nPos, block, 0, nLen);
				blocks.Add(block);
				nPos += nLen;
			}

			if (nMsgNo >= 2000 && nMsgNo < 3000)
				return Records(nMsgNo, blocks.Count > 0 ? Key(Text(blocks[0])) : 0, nMode != 0);

			if (blocks.Count > 0)
			{
				int nTable = nMsgNo < 1000 ? nMsgNo : nMsgNo < 2000 ? nMsgNo - 1000 : nMsgNo;
				List<KeyValuePair<int, string>> table = Load(nTable);
				foreach (byte[] block in blocks)
				{
					string sRecord = Text(block);
					if (nMsgNo >= 3000 || nMsgNo < 1000 && Key(sRecord) == 0)
						table.Clear();
					if (nMsgNo < 1000)
						table.RemoveAll(r => r.Key == Key(sRecord));
					else
						Store(table, sRecord);
				}
				Save(nTable, table);
			}
			return Response(nMsgNo, blocks.Count);
		}

		/// <summary>
		/// The records of the table asked for, from the key on; in mode 1 (the next request) after
		/// it, key 0 being the start.
		/// </summary>
		private static byte[] Records(int nMsgNo, int nKey, bool bAfter)
		{
			List<byte[]> records = Load(nMsgNo - 2000)
				.Where(r => bAfter && nKey > 0 ? r.Key > nKey : r.Key >= nKey)
				.Take(nRecordsPerAnswer)
				.Select(r => Encoding.UTF8.GetBytes(r.Value)).ToList();
			MemoryStream answer = new MemoryStream();
			int nTotal = nSizeHeader + records.Sum(r => s_nSizeSubHeader + r.Length);
			answer.Write(Header(nMsgNo, nTotal), 0, nSizeHeader);
			foreach (byte[] record in records)
			{
				byte[] sub = new byte[s_nSizeSubHeader];
				sub[0] = ToBcd(nMsgNo / 100);
				sub[1] = ToBcd(nMsgNo % 100);
				for (int i = s_nSizeSubHeader - 1, n = record.Length; i >= 6; i--, n >>= 8)
					sub[i] = (byte)n;
				answer.Write(sub, 0, sub.Length);
				answer.Write(record, 0, record.Length);
			}
			return answer.ToArray();
		}

		/// <summary>The result of a send, delete or command: all records taken, no error.</summary>
		private static byte[] Response(int nMsgNo, int nRecords)
		{
			byte[] answer = new byte[nSizeHeader + nSizeResponse];
			Array.Copy(Header(nMsgNo, answer.Length), answer, nSizeHeader);
			answer[nSizeHeader + 4] = ToBcd(nRecords / 100 % 100);
			answer[nSizeHeader + 5] = ToBcd(nRecords % 100);
			answer[nSizeHeader + 6] = answer[nSizeHeader + 4];
			answer[nSizeHeader + 7] = answer[nSizeHeader + 5];
			return answer;
		}

		private static byte[] Header(int nMsgNo, int nTotal)
		{
			return new byte[] { ToBcd(nMsgNo / 100), ToBcd(nMsgNo % 100), 0, 0,
				(byte)(nTotal >> 24), (byte)(nTotal >> 16), (byte)(nTotal >> 8), (byte)nTotal };
		}

		private static string Text(byte[] block)
		{
			return Encoding.UTF8.GetString(block);
		}

		/// <summary>The first field of a record; 0 when it is not a number.</summary>
		private static int Key(string sRecord)
		{
			int nKey;
			int nComma = sRecord.IndexOf(',');
			return int.TryParse(nComma < 0 ? sRecord : sRecord.Substring(0, nComma), out nKey) ? nKey : 0;
		}

		/// <summary>A table's records in key order; records of one key other than 0 are one record.</summary>
		private static List<KeyValuePair<int, string>> Load(int nTable)
		{
			List<KeyValuePair<int, string>> table = new List<KeyValuePair<int, string>>();
			string sFile = Path.Combine(s_sDataDir, nTable + ".txt");
			if (File.Exists(sFile))
				foreach (string sLine in File.ReadAllLines(sFile, Encoding.UTF8))
					Store(table, sLine);
			return table;
		}

		private static void Store(List<KeyValuePair<int, string>> table, string sRecord)
		{
			int nKey = Key(sRecord);
			if (nKey != 0)
				table.RemoveAll(r => r.Key == nKey);
			int nAt = table.FindIndex(r => r.Key > nKey);
			table.Insert(nAt < 0 ? table.Count : nAt, new KeyValuePair<int, string>(nKey, sRecord));
		}

		private static void Save(int nTable, List<KeyValuePair<int, string>> table)
		{
			File.WriteAllLines(Path.Combine(s_sDataDir, nTable + ".txt"), table.Select(r => r.Value), new UTF8Encoding(false));
		}

		private static bool ReadAll(Stream stream, byte[] buffer, int nLen)
		{
			for (int nRead = 0; nRead < nLen;)
			{
				int n = stream.Read(buffer, nRead, nLen - nRead);
				if (n <= 0)
					return false;
				nRead += n;
			}
			return true;
		}

		private static int Bcd(byte b)
		{
			return (b >> 4) * 10 + (b & 0x0F);
		}

		private static byte ToBcd(int n)
		{
			return (byte)((n / 10 % 10) << 4 | n % 10);
		}
	}
}
