/*
 * Connects to MySQL through an OLE DB provider named in the connection string, with optional user
 * and password, and relies on DatabaseOleDb for all queries.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    /// <summary>
    /// CreateTable is not overridden here, so tables come from the base as TableOleDb rather than
    /// TableMySQL.
    /// </summary>
    public class DatabaseMySQL : DatabaseOleDb
    {
        public DatabaseMySQL(string strDataSource)
            : base("Provider=MySQLProv; Data Source=" + strDataSource + "; User Id=admin; Password=;")
        { 
        }

        public DatabaseMySQL(string strDataSource, string strPassword)
            : base("Provider=MySQLProv; Data Source=" + strDataSource + "; User Id=admin; Password=" + strPassword + ";")
        { 
        }

        public DatabaseMySQL(string strDataSource, string strUserID, string strPassword)
            : base("Provider=MySQLProv; Data Source=" + strDataSource + "; User Id=" + strUserID + "; Password=" + strPassword + ";")
        { 
        }
    }
}
