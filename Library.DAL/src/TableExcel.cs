/*
 * Table type for Excel workbooks; it only forwards its connection and load arguments to
 * TableOleDb, which does everything else.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class TableExcel : TableOleDb
    {
        public TableExcel(OleDbConnection con)
            : base(con)
        {
        }

        public TableExcel(OleDbConnection con, string strCommandText, bool bIsTableUpdatable)
            : base(con, strCommandText, bIsTableUpdatable)
        { 
        }
    }
}
