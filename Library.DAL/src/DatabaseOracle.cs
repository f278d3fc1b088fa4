/*
 * Connects to Oracle over OLE DB, either with integrated security from the data source alone or
 * with an explicit user and password.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class DatabaseOracle : DatabaseOleDb
    {
        /// <summary>
        /// Uses Microsoft's OLE DB provider for Oracle (MSDAORA).
        /// </summary>
        public DatabaseOracle(string strDataSource)
            : base("Provider=MSDAORA; Data Source=" + strDataSource + "; Integrated Security=yes;")
        { 
        }

        /// <summary>
        /// Integrated Security=no makes the provider use the given user and password.
        /// </summary>
        public DatabaseOracle(string strDataSource,string strUserID, string strPassword)
            : base("Provider=MSDAORA; Data Source=" + strDataSource + "; User Id=" + strUserID + "; Password=" + strPassword + "; Integrated Security=no;")
        { 
        }
    }
}
