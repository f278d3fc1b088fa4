/*
 * Runs the data and options layers against real files. Each test makes its own GUID-named temp
 * folder, then builds a SQLite database from a script it writes or an options XML file. It drives
 * a typed list, a tree or the options service and checks the result, either in memory or through a
 * fresh service opened on the same path. Preset keeps every options field fixed except name,
 * color, bracket and line, so any field read back after a reload can be compared with a known
 * value.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Library.DAL;
using Library.LibraryBLL;
using Library.LibraryBLL.Base.ResultSet;
using Library.LibraryBLL.Services.Options;
using Xunit;

namespace Library.Tests
{
    /// <summary>
    /// Row shape for the Items table. Order is an enum while its column stores an integer, and
    /// NotInTable has no matching column.
    /// </summary>
    public class ItemDTO
    {
        public int ID { get; internal set; }
        public string Name { get; set; }
        public double Price { get; set; }
        public bool IsActive { get; set; }
        public SortTypes Order { get; set; }
        public string Note { get; set; }
        public int NotInTable { get; set; }
    }

    /// <summary>
    /// Matches the four columns the tree selects. The Hidden column is left out of the select list.
    /// </summary>
    public class NodeDTO
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public int ParentID { get; set; }
        public bool IsLeaf { get; set; }
    }

    public class BusinessLayerTests
    {
        /// <summary>
        /// The GUID gives each call a distinct empty folder, so no two tests write to the same
        /// database or XML file.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bll-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a three-row script: apple 2.5 active with note, grape 7.25 inactive, and banana
        /// 1.0 active, the last two with NULL notes. It then opens Items.db beside it.
        /// </summary>
        private static IDatabase MakeDatabase(string folder)
        {
            string script = Path.Combine(folder, "Items.sql");
            File.WriteAllText(script,
                "CREATE TABLE Items (ID INTEGER PRIMARY KEY, Name TEXT, Price REAL, IsActive BOOLEAN, [Order] INTEGER, Note TEXT);\n" +
                "INSERT INTO Items VALUES (1, 'apple', 2.5, 1, 1, 'red');\n" +
                "INSERT INTO Items VALUES (2, 'grape', 7.25, 0, 0, NULL);\n" +
                "INSERT INTO Items VALUES (3, 'banana', 1.0, 1, 1, NULL);\n");
            return Singleton.OpenDatabase(Path.Combine(folder, "Items.db"), script);
        }

        private static OptionsDTO Preset(string name, Color color, Prackets pracket, TakhreejLine line)
        {
            return new OptionsDTO
            {
                Name = name, QuranFont = QuranFont.Unicode, IsQuranBold = true, QuranFontSize = 18, QuranSpace = 2,
                QuranColor = color, QuranWaqfColor = Color.Red, QuranHezbSagdaColor = Color.FromArgb(0, 128, 64),
                QuranPracket = pracket, IsBeforeTakhreejBasmala = true, TakhreejFontSize = 12,
                TakhreejFontName = "Naskh", TakhreejColor = Color.Empty, TakhreejLine = line,
            };
        }

        [Fact]
        public void OpenDatabase_MakesTheFileFromItsScriptOnlyWhenMissing()
        {
            string folder = NewFolder();
            MakeDatabase(folder);
            // A second run of the script would fail on CREATE TABLE, so this opens the file as is.
            IDatabase db = MakeDatabase(folder);
            // A count of 3 rather than 6 shows the script ran once. The scalar is converted
            // because its CLR type comes from the provider.
            Assert.Equal(3L, Convert.ToInt64(db.ExecuteScalar("SELECT COUNT(*) FROM Items")));
        }

        [Fact]
        public void ResultSetList_ReadsTypedRowsAndFiltersSortsFindsAndSets()
        {
            // ORDER BY ID makes view positions 0, 1 and 2 hold IDs 1, 2 and 3 before any sort.
            var list = new ResultSetList<ItemDTO>(MakeDatabase(NewFolder()).LoadTable("SELECT * FROM Items ORDER BY ID", false));

            // Typed rows: SQLite's Int64, Double and Boolean go into int, double, bool and the enum,
            // the internal setter is set, and NULL leaves the default.
            ItemDTO apple = list[0];
            Assert.Equal(1, apple.ID);
            Assert.Equal("apple", apple.Name);
            Assert.Equal(2.5, apple.Price);
            Assert.True(apple.IsActive);
            Assert.Equal(SortTypes.DESC, apple.Order);
            Assert.Equal("red", apple.Note);
            Assert.Null(list[1].Note);
            // Position 3 is one past the last row and reads as null rather than throwing.
            Assert.Null(list[3]);

            // A filter narrows the view, not the table.
            list.FilterByText("an", true, "Name");
            // Of apple, grape and banana, only banana contains "an". The view shrinks to 1 while
            // the table keeps 3.
            Assert.Equal(1, list.FilterRowsCount);
            Assert.Equal(3, list.RowsCount);
            Assert.Equal("banana", list[0].Name);
            // The result is apple even though apple has no "an", so each FilterByText call
            // replaces the previous filter instead of narrowing it further.
            list.FilterByText("apple", false, "Name", "Note");
            Assert.Equal(new[] { "apple" }, list.ToList().Select(i => i.Name));

            // The text is taken as it is typed: a quote, a wildcard or a bracket matches only itself.
            list.FilterByText("o'clock", true, "Name");
            Assert.Equal(0, list.FilterRowsCount);
            // With nothing in the view there is no current row to return.
            Assert.Null(list.GetCurrentRow());
            list.FilterByText("[a]pple", false, "Name", "Note");
            Assert.Equal(0, list.FilterRowsCount);
            list.FilterByText("a*e", true, "Name", "Note");
            Assert.Equal(0, list.FilterRowsCount);
            // Clearing restores all three rows so the sort below sees the whole table.
            list.FilterClear();

            list.Sort("Price", SortTypes.DESC);
            // Descending by price gives 7.25, 2.5, 1.0, which is grape, apple, banana.
            Assert.Equal(new[] { "grape", "apple", "banana" }, list.ToList().Select(i => i.Name));
            // The two-argument indexer reads a field by view position and column name. An unknown
            // column yields null.
            Assert.Equal(7.25, list[0, "Price"]);
            Assert.Null(list[0, "Missing"]);

            // After the sort, view position 1 is apple. Its change shows up in DataTable row 0
            // because the table itself stays in ID order.
            Assert.True(list.SetField(1, "Name", "pear"));
            Assert.Equal("pear", list[1].Name);
            Assert.Equal("pear", list.DataTable.Rows[0]["Name"]);
            // An out-of-range position and an unknown column both return false instead of
            // throwing.
            Assert.False(list.SetField(3, "Name", "none"));
            Assert.False(list.SetField(0, "Missing", "none"));

            // FindByColumn returns a view position: banana is last in price order. "apple" is now
            // -1 because that row was renamed to pear.
            Assert.Equal(2, list.FindByColumn("Name", "banana"));
            Assert.Equal(-1, list.FindByColumn("Name", "apple"));
        }

        [Fact]
        public void ResultSetTree_LoadsChildrenAnItemAndWholeOrPartWordMatches()
        {
            string folder = NewFolder();
            string script = Path.Combine(folder, "Nodes.sql");
            File.WriteAllText(script,
                "CREATE TABLE Nodes (ID INTEGER PRIMARY KEY, Title TEXT, ParentID INTEGER, IsLeaf BOOLEAN, Hidden INTEGER);\n" +
                "INSERT INTO Nodes VALUES (1, 'Fruits', 0, 0, 0);\n" +
                "INSERT INTO Nodes VALUES (2, 'red apple', 1, 1, 0);\n" +
                "INSERT INTO Nodes VALUES (3, 'green apples', 1, 1, 0);\n" +
                "INSERT INTO Nodes VALUES (4, 'apple pie', 1, 1, 0);\n" +
                "INSERT INTO Nodes VALUES (5, 'Sweets', 0, 0, 0);\n" +
                "INSERT INTO Nodes VALUES (6, 'apple tart', 5, 1, 1);\n");
            IDatabase db = Singleton.OpenDatabase(Path.Combine(folder, "Nodes.db"), script);
            // The arguments name the id, text, parent and leaf columns, the table, the selected
            // columns, a fixed condition and ID as the sort column.
            var tree = new ResultSetTree<NodeDTO>(db.CreateTable(), "ID", "Title", "ParentID", "IsLeaf", "Nodes",
                "ID, Title, ParentID, IsLeaf", "(Hidden = 0)", "ID", 0, true);

            // The children of 1 are IDs 2, 3 and 4 in ID order, so position 1 is ID 3, "green
            // apples".
            tree.LoadByParentID(1);
            Assert.Equal(3, tree.RowsCount);
            // GetID and GetParentID give raw column values, hence the Int64 conversion. GetIsLeaf
            // is compared as a boxed bool.
            Assert.Equal(3L, Convert.ToInt64(tree.GetID(1)));
            Assert.Equal("green apples", tree.GetText(1));
            Assert.Equal(1L, Convert.ToInt64(tree.GetParentID(1)));
            Assert.Equal(true, tree.GetIsLeaf(1));
            NodeDTO pie = tree[2];
            Assert.Equal(4, pie.ID);
            Assert.Equal("apple pie", pie.Title);
            // Past the three loaded rows the typed indexer yields null.
            Assert.Null(tree[3]);

            // Loading by ID replaces the children with the single row 5.
            tree.LoadByID(5);
            Assert.Equal("Sweets", tree.GetText(0));
            Assert.Equal(false, tree.GetIsLeaf(0));

            // A whole word skips "apples", the start id skips "red apple", and the fixed condition
            // keeps the hidden "apple tart" out.
            tree.LoadByText("apple", false, false, 2);
            Assert.Equal(new[] { "apple pie" }, Enumerable.Range(0, tree.RowsCount).Select(tree.GetText));
            // Part-word matching keeps "apples", and a null start keeps ID 2, which leaves three
            // visible rows.
            tree.LoadByText("apple", true, false, null);
            Assert.Equal(new[] { "red apple", "green apples", "apple pie" }, Enumerable.Range(0, tree.RowsCount).Select(tree.GetText));

            // No match leaves no current row.
            tree.LoadByText("pear", true, false, null);
            Assert.Null(tree.GetCurrentRow());
        }

        [Fact]
        public void OptionsService_AddsOverwritesByNameAndReadsPresetsBack()
        {
            string folder = NewFolder();
            string path = Path.Combine(folder, "Options_param1.xml");
            // The file name comes from the language: the path names Options_param1.xml, yet the
            // file created in that folder is Options_ar.xml.
            var options = new OptionsService(path, "ar");
            Assert.True(File.Exists(Path.Combine(folder, "Options_ar.xml")));
            Assert.Empty(options.DataView);

            Assert.True(options.Add(Preset("A", Color.FromArgb(10, 20, 30), Prackets.Pracket3, TakhreejLine.Same)));
            Assert.True(options.Add(Preset("B", Color.Blue, Prackets.None, TakhreejLine.None)));
            // A second "A" replaces the first instead of adding a row, which is why the reload
            // holds 2 presets. A null name is refused.
            Assert.True(options.Add(Preset("A", Color.FromArgb(40, 50, 60), Prackets.Pracket16, TakhreejLine.New)));
            Assert.False(options.Add(Preset(null, Color.Black, Prackets.None, TakhreejLine.None)));

            var reloaded = new OptionsService(path, "ar");
            Assert.Equal(2, reloaded.DataView.Count);
            // The overwritten A keeps position 0 but carries the later values 40,50,60 and
            // Pracket16.
            OptionsDTO a = reloaded[0];
            Assert.Equal("A", a.Name);
            Assert.Equal(QuranFont.Unicode, a.QuranFont);
            Assert.True(a.IsQuranBold);
            Assert.Equal(18, a.QuranFontSize);
            Assert.Equal(Color.FromArgb(40, 50, 60), a.QuranColor);
            Assert.Equal(Color.Red, a.QuranWaqfColor);
            Assert.Equal(Color.FromArgb(0, 128, 64), a.QuranHezbSagdaColor);
            Assert.Equal(Color.Empty, a.TakhreejColor);
            Assert.Equal(Prackets.Pracket16, a.QuranPracket);
            Assert.Equal(TakhreejLine.New, a.TakhreejLine);
            Assert.Equal("Naskh", a.TakhreejFontName);
            Assert.Equal(Color.Blue, reloaded[1].QuranColor);
            // Position 2 is past the two presets and yields null.
            Assert.Null(reloaded[2]);
        }

        [Fact]
        public void OptionsService_UpdatesAndDeletesByPosition()
        {
            string path = Path.Combine(NewFolder(), "Options_param1.xml");
            var options = new OptionsService(path, "ar");
            options.Add(Preset("A", Color.White, Prackets.Pracket1, TakhreejLine.Same));
            options.Add(Preset("B", Color.White, Prackets.Pracket2, TakhreejLine.Same));

            // Position 1 (B) becomes C, then A at position 0 is removed, so C moves to position 0.
            options.Update(1, Preset("C", Color.FromArgb(1, 2, 3), Prackets.Pracket4, TakhreejLine.None));
            options.Delete(0);
            // Deleting by record returns false here because A was already removed by position.
            Assert.False(options.Delete(Preset("A", Color.White, Prackets.None, TakhreejLine.None)));

            var reloaded = new OptionsService(path, "ar");
            Assert.Single(reloaded.DataView);
            Assert.Equal("C", reloaded[0].Name);
            Assert.Equal(Color.FromArgb(1, 2, 3), reloaded[0].QuranColor);
            Assert.Equal(Prackets.Pracket4, reloaded[0].QuranPracket);
            // Deleting by record is saved to the file, as a new service then reads no presets.
            Assert.True(reloaded.Delete(reloaded[0]));
            Assert.Empty(new OptionsService(path, "ar").DataView);
        }

        [Fact]
        public void OptionsService_SwitchesLanguageFilesAndRestoresFromAnotherFile()
        {
            string folder = NewFolder();
            string path = Path.Combine(folder, "Options_param1.xml");
            var options = new OptionsService(path, "ar");
            options.Add(Preset("A", Color.Green, Prackets.Pracket1, TakhreejLine.Same));

            // A language without a file gets an empty one, and coming back reads the first file.
            options.ChangeLanguage("en");
            Assert.True(File.Exists(Path.Combine(folder, "Options_en.xml")));
            Assert.Empty(options.DataView);
            // E goes into Options_en.xml, so switching back to ar shows only A.
            options.Add(Preset("E", Color.Yellow, Prackets.Pracket2, TakhreejLine.New));
            options.ChangeLanguage("ar");
            Assert.Equal(new[] { "A" }, Enumerable.Range(0, options.DataView.Count).Select(i => options[i].Name));

            // Restoring merges by name: A is overwritten, E is added.
            string backup = Path.Combine(folder, "backup.xml");
            // This service reads E from the en file and adds a purple A. The backup then holds E
            // and A.
            var en = new OptionsService(path, "en");
            en.Add(Preset("A", Color.Purple, Prackets.Pracket5, TakhreejLine.None));
            en.SaveToFile(backup);
            // Restoring into the ar file overwrites A in place and appends E, giving the order A,
            // E.
            options.RestoreFromFile(backup);

            // A fresh service confirms that the restore was written to Options_ar.xml.
            var reloaded = new OptionsService(path, "ar");
            Assert.Equal(new[] { "A", "E" }, Enumerable.Range(0, reloaded.DataView.Count).Select(i => reloaded[i].Name));
            Assert.Equal(Color.Purple, reloaded[0].QuranColor);
            Assert.Equal(Prackets.Pracket5, reloaded[0].QuranPracket);
        }
    }
}
