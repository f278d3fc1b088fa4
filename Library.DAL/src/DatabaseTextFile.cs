/*
 * Reads delimited text files through the Jet OLE DB text driver, taking the first line as column
 * names, and gives TableTextFile tables its connection.
 */
namespace Library.DAL
{
    public class DatabaseTextFile : DatabaseOleDb
    {
        public DatabaseTextFile(string strDataSource)
            : base("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strDataSource + "; Extended Properties=\"text;HDR=Yes;FMT=Delimited\";")
        {
        }

        /// <summary>
        /// create a table with transactions
        /// </summary>
        public override ITable CreateTable()
        {
            return new TableTextFile(m_con);
        }
    }
}
