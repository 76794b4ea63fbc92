/*
 * Checks CSVTable.Parse with and without a header row and row headers, reading cells by column and
 * row name, by index, and through the rows dictionary, including how rows are keyed when there are
 * no headers.
 */
using Xunit;

public class CSVTableTests : GameTest
{
    [Fact]
    public void ParsesWithHeaderRowAndRowHeaders()
    {
        CSVTable table = CSVTable.Parse(",2,3\n9,H,Dh\n10,Dh,Dh\n", true, true);
        Assert.Equal(new[] { "2", "3" }, table.cols.ToArray());
        Assert.Equal("Dh", table.GetValue<string>("3", "9"));
        Assert.Equal("H", table.rows["9"][0]);
        Assert.Equal("Dh", table.GetValue<string>("3", 0));
        // The trailing newline adds no third row.
        Assert.Equal(2, table.indexedRows.Count);
    }

    [Fact]
    public void ParsesWithoutHeadersKeyingRowsFromTwo()
    {
        CSVTable table = CSVTable.Parse("1,2\n\n3,4");
        Assert.Equal(new[] { "1", "2" }, table.rows["2"]);
        Assert.Equal(new[] { "3", "4" }, table.rows["3"]);
        Assert.Equal(4, table.GetValue<int>(1, 1));
    }
}
