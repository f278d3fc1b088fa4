/*
 * Runs the SQLite provider against a fresh database file for each test, since xUnit builds a new
 * instance per test. The constructor creates a uniquely named temp file with a People table
 * holding rows 1 Ali and 2 Sara, and Dispose deletes it. The tests cover connection checks, plain
 * commands and queries, queries with no rows, and saving edits through a loaded ITable. They also
 * cover refreshing with and without local edits, save conflicts with changes made through another
 * provider, and the overloads that take a parameter dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Library.DAL;
using Xunit;

namespace Library.Tests
{
    /// <summary>
    /// The SQLite provider's jobs on a database file each test makes in the temp folder.
    /// </summary>
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// Target type for the generic queries; its properties share the names of the selected
        /// columns ID and Name.
        /// </summary>
        public class Person
        {
            public int ID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// The Guid keeps each test's file apart, so no test sees rows another test left behind.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "dal-" + Guid.NewGuid() + ".db");
        private readonly DatabaseSQLite _db;

        public DataLayerTests()
        {
            _db = new DatabaseSQLite(_file, 3);
            // One call runs all three statements; every test relies on starting from exactly these
            // two rows.
            _db.ExecuteNonQuery("CREATE TABLE People (ID INT PRIMARY KEY, Name TEXT); INSERT INTO People VALUES (1, 'Ali'); INSERT INTO People VALUES (2, 'Sara');");
        }

        public void Dispose()
        {
            // Runs after each test, so the next instance starts again from the two seeded rows.
            File.Delete(_file);
        }

        [Fact]
        public void ConnectionTestOpensTheFileAndGivesTheReasonWhenItCannot()
        {
            string error;
            Assert.True(_db.ConnectionTest());
            Assert.True(_db.ConnectionTest(out error));
            Assert.Equal("", error);

            // The folder named by the file path plus ".missing" never exists, so opening fails;
            // the out overload then gives a non-empty reason, while a success gives an empty
            // string.
            var bad = new DatabaseSQLite(Path.Combine(_file + ".missing", "x.db"), 3);
            Assert.False(bad.ConnectionTest());
            Assert.False(bad.ConnectionTest(out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void CommandsAndQueriesReturnTheirData()
        {
            Assert.Equal(1, _db.ExecuteNonQuery("UPDATE People SET Name = 'Omar' WHERE ID = 1"));
            Assert.Equal("Omar", _db.ExecuteScalar("SELECT Name FROM People WHERE ID = 1"));
            Assert.True(_db.IsDataFound("SELECT ID FROM People WHERE ID = 2"));
            Assert.False(_db.IsDataFound("SELECT ID FROM People WHERE ID = 3"));

            // Untyped rows come back as object arrays in column order, with ID as an int.
            Assert.Equal(new object[] { 2, "Sara" }, _db.GetFirstRecordData("SELECT ID, Name FROM People WHERE ID = 2"));
            Assert.Equal("Sara", _db.GetFirstRecordData<Person>("SELECT ID, Name FROM People ORDER BY ID DESC").Name);
            Assert.Equal(new[] { "Omar", "Sara" }, _db.GetRecordsData("SELECT Name FROM People ORDER BY ID").Select(r => (string)r[0]));
            Assert.Equal(new[] { 1, 2 }, _db.GetRecordsData<Person>("SELECT ID, Name FROM People ORDER BY ID").Select(p => p.ID));
        }

        [Fact]
        public void QueriesWithNoRowsGiveNullOrEmpty()
        {
            const string none = "SELECT ID, Name FROM People WHERE ID = 3";
            Assert.Null(_db.GetFirstRecordData(none));
            Assert.Null(_db.GetFirstRecordData<Person>(none));
            Assert.Empty(_db.GetRecordsData(none));
            // With no rows the two list overloads differ: the untyped one gives an empty list, the
            // typed one gives null.
            Assert.Null(_db.GetRecordsData<Person>(none));
            Assert.Null(_db.ExecuteScalar(none));
        }

        [Fact]
        public void SaveInsertsUpdatesAndDeletesRows()
        {
            // Passing true loads the table as updatable, with ID as its key, so Rows.Find and Save
            // work on it.
            ITable table = _db.LoadTable("SELECT ID, Name FROM People", true);
            Assert.Equal(2, table.DefaultDataTable.Rows.Count);

            table.DefaultDataTable.Rows.Add(3, "Huda");
            table.DefaultDataTable.Rows.Find(1)["Name"] = "Omar";
            table.DefaultDataTable.Rows.Find(2).Delete();
            // One insert, one update and one delete make 3.
            Assert.Equal(3, table.Save());

            var names = _db.GetRecordsData("SELECT Name FROM People ORDER BY ID").Select(r => (string)r[0]);
            Assert.Equal(new[] { "Omar", "Huda" }, names);

            table.Clear();
            Assert.Equal(0, table.DefaultDataTable.Rows.Count);
        }

        [Fact]
        public void RefreshKeepsOrDropsLocalEdits()
        {
            ITable table = _db.LoadTable("SELECT ID, Name FROM People", true);
            _db.ExecuteNonQuery("INSERT INTO People VALUES (3, 'Huda')");
            table.DefaultDataTable.Rows.Find(1)["Name"] = "Local";

            // Keeping local edits merges the new row 3 in and leaves "Local" on row 1; the result
            // is the row count.
            Assert.Equal(3, table.Refresh(true));
            Assert.Equal("Local", table.DefaultDataTable.Rows.Find(1)["Name"]);

            // Passing false drops local edits, so row 1 reads the stored "Ali" again.
            table.Refresh(false);
            Assert.Equal("Ali", table.DefaultDataTable.Rows.Find(1)["Name"]);

            // A table loaded as not updatable has no key to match rows on: a refresh replaces them.
            ITable readOnly = _db.LoadTable("SELECT ID, Name FROM People", false);
            _db.ExecuteNonQuery("INSERT INTO People VALUES (4, 'Zaid')");
            // Rows 1 and 2, row 3 added earlier in this test, and row 4 make 4.
            Assert.Equal(4, readOnly.Refresh(true));
        }

        [Fact]
        public void SaveOfARowChangedElsewhereReloadsItAndThrows()
        {
            ITable table = _db.LoadTable("SELECT ID, Name FROM People", true);
            // A separate provider on the same file changes row 1 after the table was loaded.
            new DatabaseSQLite(_file, 3).ExecuteNonQuery("UPDATE People SET Name = 'Remote' WHERE ID = 1");
            table.DefaultDataTable.Rows.Find(1)["Name"] = "Local";

            // Save throws a plain Exception, and the clashing row is reloaded with the stored
            // values and marked Unchanged.
            var ex = Assert.Throws<Exception>(() => table.Save());
            Assert.Contains("has been updated from another one", ex.Message);
            Assert.Equal("Remote", table.DefaultDataTable.Rows.Find(1)["Name"]);
            Assert.Equal(DataRowState.Unchanged, table.DefaultDataTable.Rows.Find(1).RowState);

            // A row deleted here that was changed elsewhere comes back with the other values.
            new DatabaseSQLite(_file, 3).ExecuteNonQuery("UPDATE People SET Name = 'Remote2' WHERE ID = 2");
            table.DefaultDataTable.Rows.Find(2).Delete();
            ex = Assert.Throws<Exception>(() => table.Save());
            Assert.Contains("has been updated from another one", ex.Message);
            Assert.Equal("Remote2", table.DefaultDataTable.Rows.Find(2)["Name"]);
            Assert.Equal(DataRowState.Unchanged, table.DefaultDataTable.Rows.Find(2).RowState);
        }

        [Fact]
        public void StoredProcedureOverloadsAreNotImplemented()
        {
            var parameters = new Dictionary<string, object>();
            // An empty dictionary is enough; each overload that takes parameters throws before
            // using them.
            Assert.Throws<NotImplementedException>(() => _db.ExecuteNonQuery("proc", parameters));
            Assert.Throws<NotImplementedException>(() => _db.GetRecordsData<Person>("proc", parameters));
            Assert.Throws<NotImplementedException>(() => _db.LoadTable("proc", parameters, false));
            Assert.Throws<NotImplementedException>(() => _db.CreateTable().Load("proc", parameters, false));
        }
    }
}
