using Newtonsoft.Json;

/// <summary>
/// Table of AIs names to be used by AI ExternalProfile
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public struct AIPlayerNameTable
{
	[JsonProperty]
	public string[][] rows;

	public int rowCount { get { return rows.Length; } }

	/// <summary>
	/// Indexed as column then row, while the storage is row then column.
	/// </summary>
	public string this[int col, int row]
	{
		get
		{
			return rows[row][col];
		}
	}
}
