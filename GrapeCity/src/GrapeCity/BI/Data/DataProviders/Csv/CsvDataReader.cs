using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.DataProviders;
using GrapeCity.BI.Data.DataProviders.DataProviders;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;

namespace GrapeCity.BI.Data.DataProviders.Csv
{
	/// <summary>
	/// Класс чтения csv/txt файлов.
	/// </summary>
	public class CsvDataReader : TextDbDataReader
	{
		/// <summary>
		/// Maps each column name to its index; rebuilt on every CalcColumns, and Add throws if two
		/// resolved names are equal.
		/// </summary>
		private readonly Dictionary<string, int> namesByOrdinals = new Dictionary<string, int>();
		private NamedType[] structure;
		private object[] curValues;

		/// <summary>
		/// Set once the end was seen, so later reads return false without touching the parser
		/// again.
		/// </summary>
		private bool ready = false;
		private CsvParser csvReader;
		private readonly CsvConnectionString params_;
		private readonly System.Globalization.CultureInfo fmtProvider;
		private readonly Func<string, Stream> reader;
		private readonly bool hasRows;

		/// <summary>
		/// Конструктор объекта чтения файлов формата csv/txt.
		/// </summary>
		/// <param name="connectionString">Строка подключения.</param>
		/// <param name="getStream">Используется для получения содержимого текстового файла;
		/// если не задан, файл открывается напрямую.
		/// В качестве аргумента передается строка с путем к файлу. </param>
		public CsvDataReader(string connectionString, Func<string, Stream> getStream = null)
		{
			// FileShare.ReadWrite lets the file be read while another process still has it open
			// for writing.
			reader = getStream ?? (by => new FileInfo(by).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
			params_ = new CsvConnectionString(connectionString);
			// With no locale in the connection string, values convert with the invariant culture,
			// so "1.5" parses the same on every machine.
			fmtProvider = params_.Locale ?? System.Globalization.CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// Проверяет подключение к datasource, если подключения нет - создает его.
		/// </summary>
		private void EnsureSource()
		{
			// Lazy setup: the file is opened and columns are worked out on the first call that
			// needs them, and again after Dispose clears csvReader.
			if (csvReader == null)
			{
				ready = false;
				csvReader = CreateReader(params_);
				// Leading lines must be skipped before headers are read, or the header row would
				// come from the skipped block.
				csvReader.SkipConfiguredLines();
				CalcColumns(params_);
			}
		}

		/// <summary>
		/// Создает и настраивает объект чтения.
		/// </summary>
		/// <param name="args">Параметры строки подключения.</param>
		/// <returns>Чтец строк в datasource.</returns>
		private CsvParser CreateReader(CsvConnectionString args)
		{
			// UTF-8 is used when no encoding is given.
			var encoding = args.Encoding ?? Encoding.UTF8;
			Stream s = reader(args.Path);
			// A supplied stream factory may return null; that becomes a not-found error naming the
			// path.
			if (s == null)
			{
				throw DataErrors.CreateNotFoundException(args.Path);
			}

			var tr = new StreamReader(s, encoding);
			return new CsvParser(tr, new ParserOptions
			{
				ColumnSeparators = args.ColumnsSeparator != null ? new[] {args.ColumnsSeparator} : null,
				InitialEmptyRowsToSkip = args.DataStartLine,
				NonSeparableColumnWidthSpecifiers = args.Columns.Select(c => c.Width).Where(i => i != 0).ToArray(),
				RowSeparators = args.RowsSeparator != null ? new[] {args.RowsSeparator} : null,
				TextQualifier = args.TextQualifier,
				JoinColumnsSeparators = args.JoinColumnsSeparators,
				JoinRowsSeparators = args.JoinRowsSeparators,
			});
		}

		/// <summary>
		/// Получаем информацию о колонках из datasource.
		/// </summary>
		private void CalcColumns(CsvConnectionString args)
		{
			// Without headers the list is empty, so names come from the configured columns or are
			// generated.
			var cols = args.HasHeaders ? csvReader.ReadHeaders() : new string[] { };

			// Configured columns win over header text; headers then only help resolve names.
			if (args.Columns != null && args.Columns.Count > 0)
			{
				structure = CalcStructureFromArgs(args, cols);
			}
			else if (cols.Length > 0)
			{
				var names = ColumnNames.ResolveNames(cols, null);
				structure = names.Select(name =>
				{
					CsvConnectionString.Column col = CsvConnectionString.Column.FromString(name);
					if (string.IsNullOrEmpty(col.Name))
					{
						col.Name = name;
					}
					return new NamedType(col.Name, ColumnTypeExtensions.ToClrType(col.Type));
				}).ToArray();
			}
			else
			{
				// With neither headers nor configured columns, a second reader opens the file just
				// to count fields in the first data row; every column is then typed as string.
				var csvr = CreateReader(args);
				csvr.SkipConfiguredLines();
				var dbcols = csvr.ReadRecord();
				// Generated names get a 1-based suffix, so three fields give the prefix followed
				// by 1, 2 and 3.
				structure = dbcols.Select((it, i) => new NamedType(ResourceLookup.LookupString(17855) + (i + 1), typeof(string))).ToArray();
			}

			namesByOrdinals.Clear();
			for (int i = 0; i < structure.Length; ++i)
			{
				namesByOrdinals.Add(structure[i].Name, i);
			}
		}

		private NamedType[] CalcStructureFromArgs(CsvConnectionString args, string[] header)
		{
			// priority 1: args (from table creation interface
			var realcols = args.Columns.Select(it => it.Name).ToArray();
			var names = ColumnNames.ResolveNames(header, realcols);
			var result = new List<NamedType>();
			// The column count follows the configured columns, not the header length; names must
			// hold at least that many entries.
			for (var i = 0; i < args.Columns.Count; ++i)
			{
				var name = names[i];
				var type = ColumnTypeExtensions.ToClrType(args.Columns[i].Type);
				result.Add(new NamedType(name, type));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Прогружает строку из csv/txt.
		/// </summary>
		/// <returns>Валиден ли результат проггрузки.</returns>
		internal bool ReadNextRow()
		{
			EnsureSource();
			// Closing the source here means the next call only reports false; reading again needs
			// Dispose so EnsureSource reopens.
			if (ready || csvReader.IsEndOfStream)
			{
				ready = true;
				csvReader.CloseSource();
				return false;
			}
			var values = csvReader.ReadRecord();
			// An empty record ends reading without setting ready.
			if (values.Length == 0)
			{
				return false;
			}

			// Short rows leave the trailing values null; extra fields past the structure are
			// dropped.
			curValues = new object[structure.Length];
			for (var i = 0; i < Math.Min(structure.Length, values.Length); i++)
			{
				curValues[i] = FormatValue(GetFieldType(i), values[i]);
			}
			return true;
		}

		/// <summary>
		/// Форматируем значение каждой колонки в соответствии с типом (переданным из csv)
		/// </summary>
		/// <param name="type">Тип значения</param>
		/// <param name="txt">Значение в csv файле (upd: или в expected type)</param>
		private object FormatValue(Type type, string txt)
		{
			// Any conversion failure turns into DBNull instead of an exception, so one bad cell
			// does not stop the report.
			try
			{
				if (txt == ResourceLookup.LookupString(17880) || txt == ResourceLookup.LookupString(17871))
				{
					return string.Empty;
				}
				// An empty field is DBNull for every type, including string columns.
				if (txt == "" || txt == ResourceLookup.LookupString(17915))
				{
					return DBNull.Value;
				}

				if (type == typeof (string))
				{
					return txt;
				}

				// Null, boolean, byte, char, DateTime, decimal, double, Int16, Int32, Int64, SByte, Single, String, UInt16, UInt32, UInt64.
				return Convert.ChangeType(txt, type, fmtProvider);
			}
			catch(Exception)
			{
				return DBNull.Value;
			}
		}

		#region GdDataReader
		public string FilePath  => (params_ as CsvConnectionString)?.Path ?? string.Empty;

		/// <summary>
		/// Поиск индекса колонки по имени.
		/// </summary>
		/// <param name="name">Имя колонки.</param>
		/// <returns>Значение -1 в случае отсутсвия, либо актуальный индекс.</returns>
		public int FindIndexColumn(string name)
		{
			EnsureSource();
			for (int i = 0; i < FieldCount; i++)
			{
				if (structure[i].Name == name)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Копирует значения из текущей строки.
		/// </summary>
		/// <param name="values">Массив объектов в количестве, равном количеству колонок в текущей строке.</param>
		/// <returns>Длина переданного массива.</returns>
		public override int GetValues(object[] values)
		{
			// A null buffer copies nothing and returns 0.
			if(values == null)
				return 0;

			for (int i = 0; i < values.Length; i++)
			{
				if (i >= structure.Count())
				{
					break;
				}

				values[i] = GetValue(i);
			}
			// Returns the buffer length even when fewer columns were copied.
			return values.Length;
		}

		/// <summary>
		/// Сдвигает текущее положение.
		/// </summary>
		/// <returns>Признак того, что следующий сегмент данных доступен.</returns>
		public override bool Read()
		{
			return ReadNextRow();
		}

		/// <summary>
		/// Закрывает чтец, разрывает коммуникацию с datasource.
		/// </summary>
		public override void Close()
		{
			csvReader?.CloseSource();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				csvReader?.Dispose();
			}
			csvReader = null;
		}

		#endregion

		#region IDataReader
		/// <summary>
		/// Возвращает количество колонок.
		/// </summary>
		public override int FieldCount  
		{
			get
			{
				EnsureSource();
				if (structure == null)
				{
					// FieldCount falls back to an empty structure so callers get 0 rather than a
					// null reference.
					structure = new NamedType[0];
				}
				return structure.Length; 
			}
		}

		public override bool HasRows
		{ 
			// True once a row was read, or while the source still has data left to read.
			get
			{
				EnsureSource();
				return hasRows || curValues != null || !csvReader.IsEndOfStream;
			}
		}

		/// <summary>
		/// Возвращает тип данных для данного столбца.
		/// </summary>
		/// <param name="i">Индекс столбца.</param>
		/// <returns>Тип данных для указанного объекта.</returns>
		public override Type GetFieldType(int i) 
		{
			EnsureSource();
			// Out-of-range indexes give null instead of throwing; negative indexes still throw
			// from the array.
			if (i > structure.Length - 1)
			{
				return null;
			}
			return structure[i].Type;
		}

		/// <summary>
		/// Получить имя указанного столбца.
		/// </summary>
		/// <param name="i">Ноль на основе номер столбца.</param>
		/// <returns>Имя структуры колонки.</returns>
		public override string GetName(int i) 
		{
			EnsureSource();
			if (i > structure.Length - 1)
			{
				return string.Empty;
			}

			return structure[i].Name;
		}

		/// <summary>
		/// Возвращает индекс колонки по ее имени.
		/// </summary>
		/// <param name="name">Имя колонки.</param>
		/// <returns>Индекс колонки.</returns>
		public override int GetOrdinal(string name) 
		{
			EnsureSource();
			int ind;
			if (namesByOrdinals.TryGetValue(name, out ind)) 
			{
				return ind;
			}
			// Name lookup is exact and case-sensitive, unlike FindIndexColumn's linear scan it
			// fails loudly.
			throw new IndexOutOfRangeException(ResourceLookup.LookupString(17840));
		}

		/// <summary>
		/// Возвращает значение поля указанного по его индексу.
		/// </summary>
		/// <param name="i">Ноль на основе номер столбца.</param>
		/// <returns>Значение колонки.</returns>
		public override object GetValue(int i) 
		{
			EnsureSource();
			// Before the first Read there is no row, so null is returned.
			if (i > structure.Length - 1 || curValues == null)
			{
				return null;
			}
			return curValues[i];
		}

		/// <summary>
		/// True once Read hit the end, or when the stream has nothing left to read.
		/// </summary>
		internal bool HasReachedEnd { get { return ready || (csvReader != null && csvReader.IsEndOfStream); } }
		#endregion
	}
}
