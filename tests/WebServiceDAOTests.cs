/*
 * Runs WebServiceDAO against a live database, reading results back to check them; the tests that
 * write drop and recreate their own tables first. Queries return DataTables and statements return
 * integers, and most failures come back as result values instead of exceptions.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using WSWebDAO;
using Xunit;

public class WebServiceDAOTests
{
    readonly WebServiceDAO dao = new WebServiceDAO();

    [Fact]
    public void StatementAndQuery()
    {
        dao.ExecuteNonQuery("DROP TABLE IF EXISTS T_ROWS");
        Assert.Equal(0, dao.ExecuteNonQuery("CREATE TABLE T_ROWS (ID NUMBER, NAME VARCHAR2(10))"));
        // The read below expects "ab", so || must join strings.
        Assert.Equal(0, dao.ExecuteNonQuery("INSERT INTO T_ROWS VALUES (1, 'a' || 'b')"));
        DataTable rows = dao.GetRecodeSet("SELECT ID, NAME FROM T_ROWS");
        Assert.Equal(1, rows.Rows.Count);
        Assert.Equal("ab", rows.Rows[0]["NAME"]);

        // Four separate instances each run a 0.2-second sleep at once and must all return 0.
        Task<int>[] requests = Enumerable.Range(0, 4).Select(i => Task.Run(() => new WebServiceDAO().ExecuteNonQuery("SELECT SLEEP(0.2) FROM DUAL"))).ToArray();
        Assert.All(requests, request => Assert.Equal(0, request.Result));
    }

    [Fact]
    public void Blob()
    {
        byte[] blob = { 0, 1, 39, 255 };
        dao.ExecuteNonQuery("DROP TABLE IF EXISTS T_BLOB");
        dao.ExecuteNonQuery("CREATE TABLE T_BLOB (B BLOB)");
        Assert.Equal(0, dao.ExecuteNonQueryBlob("INSERT INTO T_BLOB VALUES (:B)", "B", blob));
        Assert.Equal(blob, dao.GetRecodeSet("SELECT B FROM T_BLOB").Rows[0]["B"]);
    }

    [Fact]
    public void StoredProcedure()
    {
        dao.ExecuteNonQuery("DROP TABLE IF EXISTS T_PROC");
        dao.ExecuteNonQuery("CREATE TABLE T_PROC (A VARCHAR2(10), B VARCHAR2(10))");
        dao.ExecuteNonQuery("CREATE OR REPLACE PROCEDURE P_PROC (A VARCHAR2, B VARCHAR2) AS BEGIN INSERT INTO T_PROC VALUES (A, B); END;");
        // Names pair with values by index and bind by name regardless of case, so "b" gets "2" and
        // "A" gets "1".
        Assert.Equal(-1, dao.ExecuteStoredProcedure("P_PROC", new[] { "b", "A" }, new[] { "2", "1" }));
        DataRow row = dao.GetRecodeSet("SELECT A, B FROM T_PROC").Rows[0];
        Assert.Equal("1", row["A"]);
        Assert.Equal("2", row["B"]);
    }

    [Fact]
    public void ErrorsGiveTheirCode()
    {
        // More names than values throws instead of returning an error code, unlike the failures
        // below.
        Assert.Throws<IndexOutOfRangeException>(() => dao.ExecuteStoredProcedure("P_MISSING", new[] { "A" }, new string[0]));
        // A failing query returns a table whose first row holds the error's CODE and MESSAGE.
        DataTable error = dao.GetRecodeSet("SELECT * FROM T_MISSING");
        Assert.Equal(1146, error.Rows[0]["CODE"]);
        Assert.Contains("T_MISSING", (string)error.Rows[0]["MESSAGE"]);
        Assert.Equal(1146, dao.ExecuteNonQuery("DELETE FROM T_MISSING"));
        Assert.Equal(1146, dao.ExecuteNonQueryBlob("INSERT INTO T_MISSING VALUES (:B)", "B", new byte[1]));
        Assert.Equal(1305, dao.ExecuteStoredProcedure("P_MISSING", new string[0], new string[0]));
    }
}
