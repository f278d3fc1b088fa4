/*
 * Table type returned for Access databases; it adds nothing, so loading, refreshing and saving all
 * run in TableOleDb.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class TableAccess : TableOleDb
    {
        public TableAccess(OleDbConnection con)
            : base(con)
        {
        }

        public TableAccess(OleDbConnection con, string strCommandText, bool bIsTableUpdatable)
            : base(con, strCommandText, bIsTableUpdatable)
        { 
        }
    }
}
