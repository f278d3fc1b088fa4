using System;
using System.IO;
using Library.DAL;
using Xunit;

namespace Library.Tests
{
    public class DataLayerTests
    {
        [Fact]
        public void Probe()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            var db = new DatabaseSQLite(file, 3);
            db.ExecuteNonQuery("CREATE TABLE T (ID INT PRIMARY KEY, Name TEXT); INSERT INTO T VALUES (1, 'a'); INSERT INTO T VALUES (2, 'b');");
            Assert.Equal(2L, Convert.ToInt64(db.ExecuteScalar("SELECT COUNT(*) FROM T")));
            Assert.IsType<int>(db.GetFirstRecordData("SELECT ID FROM T")[0]);
        }
    }
}
