using System;
using System.Collections.Generic;

/// <summary>
/// Representation of a CSV table with rows and columns
///
/// Splitting of csv files is very basic and will break if there are embedded commas
/// even if surrounded by quotation marks
/// </summary>
public class CSVTable
{
	/// <summary>
	/// With row headers, cols lacks the top-left cell, so a cols index matches a row's value index
	/// in rows but is one lower than in indexedRows.
	/// </summary>
	public List<string> cols = new List<string>();

	public Dictionary<string, string[]> rows = new Dictionary<string, string[]>();

	public List<string[]> indexedRows = new List<string[]>();

	bool hasRowHeaders;

	protected CSVTable() {}

	/// <summary>
	/// Parse the specified csv, hasHeader and hasRowHeaders.
	/// </summary>
	/// <returns>The parse.</returns>
	/// <param name="csv">Csv.</param>
	/// <param name="hasHeader">If set to <c>true</c> has header.</param>
	/// <param name="hasRowHeaders">If set to <c>true</c> has row headers.</param>
	public static CSVTable Parse(string csv, bool hasHeader = false, bool hasRowHeaders = false)
	{
		// Only '\n' is split on, so a file with "\r\n" endings keeps '\r' at the end of each last
		// cell.
		var lines = csv.Split('\n');
		var table = new CSVTable();
		var i = 0;

		// parse the first line as the top column header row
		table.cols.AddRange(ParseLine(lines[0]));

		if(hasHeader)
		{
			i = 1;
		}

		if(hasRowHeaders)
		{
			// remove empty column header from top left corner
			table.cols.RemoveAt(0);
			table.hasRowHeaders = true;
		}

		// Counting starts at 1 and is raised before each row is stored, so the first data row gets
		// the key "2".
		var rowCounter = 1;

		// parse actual rows
		for(; i < lines.Length; i++)
		{
			// Blank lines are skipped and do not raise rowCounter.
			if(string.IsNullOrEmpty(lines[i]))
			{
				continue;
			}

			rowCounter++;

			var parsedLine = ParseLine(lines[i]);

			if(hasRowHeaders)
			{
				// add row
				var rowValues = new string[parsedLine.Length - 1];

				// Drops the first cell, which becomes the row key; a repeated key overwrites the
				// earlier row in rows.
				Array.Copy(parsedLine, 1, rowValues, 0, rowValues.Length);

				table.rows[parsedLine[0]] = rowValues;
			}
			else
			{
				// add row
				table.rows[rowCounter.ToString()] = parsedLine;
			}

			// indexedRows keeps the full line, including the row header cell, in file order.
			table.indexedRows.Add(parsedLine);
		}

		return table;
	}

	private static string[] ParseLine(string line)
	{
		return line.Split(',');
	}

	/// <summary>
	/// Get a parsed value
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="colIndex">Column index.</param>
	/// <param name="rowIndex">Row index.</param>
	public T GetValue<T>(int colIndex, int rowIndex) where T : IConvertible
	{
		var row = indexedRows[rowIndex];
		var strValue = row[colIndex];

		if(string.IsNullOrEmpty(strValue))
		{
			return default(T);
		}

		return (T)Convert.ChangeType(strValue, typeof(T));
	}

	/// <summary>
	/// Get a parsed value
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="colKey">Col key.</param>
	/// <param name="rowKey">Row key.</param>
	public T GetValue<T>(string colKey, string rowKey) where T : IConvertible
	{
		// An unknown colKey gives an index of -1, and reading the array at -1 throws.
		var colIndex = cols.IndexOf(colKey);
		var row = rows[rowKey];
		var strValue = row[colIndex];

		if(string.IsNullOrEmpty(strValue))
		{
			return default(T);
		}

		// Conversion uses the current culture, so a value like "1.5" may not parse where a comma
		// is the decimal separator.
		return (T)Convert.ChangeType(strValue, typeof(T));
	}

	/// <summary>
	/// If there are no row headers, then the row index is the value (converted to string) of number line of the csv from the first to the last line.
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="colKey">Col key.</param>
	/// <param name="rowIndex">Row index.</param>
	public T GetValue<T>(string colKey, int rowIndex) where T : IConvertible
	{
		// indexedRows keeps the row header cell that cols lacks.
		var colIndex = cols.IndexOf(colKey) + (hasRowHeaders ? 1 : 0);
		var row = indexedRows[rowIndex];
		var strValue = row[colIndex];

		if(string.IsNullOrEmpty(strValue))
		{
			return default(T);
		}

		return (T)Convert.ChangeType(strValue, typeof(T));
	}
}
