/*
 * Opens Access databases through the ACE OLE DB provider, which also reads the newer .accdb
 * format, by building a connection string from a path and optional credentials.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class DatabaseAccess2007 : DatabaseOleDb
    {
        public DatabaseAccess2007(string strDataSource)
            : base("Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + strDataSource + "; User Id=admin; Password=;")
        { 
        }

        public DatabaseAccess2007(string strDataSource,string strPassword)
            : base("Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + strDataSource + "; User Id=admin; Password=" + strPassword + ";")
        { 
        }

        public DatabaseAccess2007(string strDataSource, string strUserID, string strPassword)
            : base("Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + strDataSource + "; User Id=" + strUserID + "; Password=" + strPassword + ";")
        { 
        }

        /// <summary>
        /// Tables come back as TableAccess2007 on this same connection; LoadTable in the base still
        /// returns a plain TableOleDb.
        /// </summary>
        public override ITable CreateTable()
        {
            return new TableAccess2007(m_con);
        }
    }
}
