/*
 * Opens Access database files through the Jet OLE DB provider by building a connection string from
 * a file path and optional credentials; all querying is inherited from DatabaseOleDb.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class DatabaseAccess : DatabaseOleDb
    {
        public DatabaseAccess(string strDataSource)
            : base("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strDataSource + "; User Id=admin; Password=;")
        { 
        }

        public DatabaseAccess(string strDataSource,string strPassword)
            : base("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strDataSource + "; User Id=admin; Password=" + strPassword + ";")
        { 
        }

        public DatabaseAccess(string strDataSource, string strUserID, string strPassword)
            : base("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strDataSource + "; User Id=" + strUserID + "; Password=" + strPassword + ";")
        { 
        }

        /// <summary>
        /// Tables made here come back as TableAccess on this object's connection; LoadTable is not
        /// overridden and still returns a plain TableOleDb.
        /// </summary>
        public override ITable CreateTable()
        {
            return new TableAccess(m_con);
        }
    }
}
