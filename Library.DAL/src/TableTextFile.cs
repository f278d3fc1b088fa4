/*
 * Adds no behavior of its own: both constructors forward to TableOleDb, which does all loading,
 * refreshing and saving.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class TableTextFile : TableOleDb
    {
        public TableTextFile(OleDbConnection con)
            : base(con)
        {
        }

        public TableTextFile(OleDbConnection con, string strCommandText, bool bIsTableUpdatable)
            : base(con, strCommandText, bIsTableUpdatable)
        { 
        }
    }
}
