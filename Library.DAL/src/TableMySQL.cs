/*
 * Table type named for MySQL with no behavior of its own; every operation is inherited unchanged
 * from TableOleDb.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class TableMySQL : TableOleDb
    {
        public TableMySQL(OleDbConnection con)
            : base(con)
        {
        }

        public TableMySQL(OleDbConnection con, string strCommandText, bool bIsTableUpdatable)
            : base(con, strCommandText, bIsTableUpdatable)
        { 
        }
    }
}
