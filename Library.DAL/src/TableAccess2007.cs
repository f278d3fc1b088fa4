/*
 * Table type for databases opened through the ACE provider; both constructors pass straight to
 * TableOleDb, which does all the work.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class TableAccess2007 : TableOleDb
    {
        public TableAccess2007(OleDbConnection con)
            : base(con)
        {
        }

        public TableAccess2007(OleDbConnection con, string strCommandText, bool bIsTableUpdatable)
            : base(con, strCommandText, bIsTableUpdatable)
        { 
        }
    }
}
