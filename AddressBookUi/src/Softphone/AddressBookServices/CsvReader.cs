using System;
using System.Collections;
using Microsoft.VisualBasic.FileIO;

namespace Softphone.AddressBookServices
{
	/// <summary>
	/// Reads the header line of a CSV contact export and maps the contact fields of
	/// CsvImportSettings to its columns.
	/// </summary>
	public class CsvReader
	{
		private string[] csvFields;
		private object[,] mapArray;
		private string[][] csvRows;

		/// <summary>
		/// The column headers of the file read, in file order.
		/// </summary>
		public string[] CSVFields
		{
			get { return csvFields; }
		}

		/// <summary>
		/// The records under the header line of the file read, each with its fields in file
		/// order.
		/// </summary>
		public string[][] CSVRows
		{
			get { return csvRows; }
		}

		/// <summary>
		/// One row per contact field, four columns: 0 the field's name, 1 the export header
		/// for it (null if none), 2 the position of that header in CSVFields (null if the file
		/// has no such column), 3 the field's name again when the field is mapped by hand,
		/// otherwise null.
		/// </summary>
		public object[,] MapArray
		{
			get { return mapArray; }
		}

		/// <summary>
		/// Reads the headers and the records of the CSV file at path (quoted fields allowed).
		/// Returns true when the file has no header line, so there is nothing to map; false when
		/// CSVFields holds the headers. A missing file throws.
		/// </summary>
		public bool Read(string path)
		{
			ArrayList rows = new ArrayList();
			using (TextFieldParser parser = new TextFieldParser(path))
			{
				parser.SetDelimiters(",");
				parser.HasFieldsEnclosedInQuotes = true;
				csvFields = parser.ReadFields();
				while (!parser.EndOfData)
					rows.Add(parser.ReadFields());
			}
			csvRows = (string[][])rows.ToArray(typeof(string[]));
			return csvFields == null;
		}

		/// <summary>
		/// Builds MapArray from the fields of the last CsvImportSettings created and the headers
		/// read.
		/// </summary>
		public void BuildMap()
		{
			string[,] fields = CsvImportSettings.Fields;
			int count = fields.GetLength(0);
			mapArray = new object[count, 4];
			for (int nX = 0; nX < count; nX++)
			{
				mapArray[nX, 0] = fields[nX, 0];
				mapArray[nX, 1] = fields[nX, 1];
				if (fields[nX, 1] == null)
				{
					mapArray[nX, 3] = fields[nX, 0];
				}
				else
				{
					int column = Array.IndexOf(csvFields, fields[nX, 1]);
					if (column >= 0)
						mapArray[nX, 2] = column;
				}
			}
		}
	}
}
