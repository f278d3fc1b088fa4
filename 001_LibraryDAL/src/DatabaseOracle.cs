using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class DatabaseOracle : DatabaseOleDb
    {
        /// <summary>
        /// No provider is named in this string, so OLE DB must get it from elsewhere before Open
        /// can succeed.
        /// </summary>
        public DatabaseOracle(string strDataSource)
            : base("Data Source=" + strDataSource + "; Integrated Security=yes;")
        { 
        }

        public DatabaseOracle(string strDataSource,string strUserID, string strPassword)
            : base("Data Source=" + strDataSource + "; User Id=" + strUserID + "; Password=" + strPassword + "; Integrated Security=no;")
        { 
        }
    }
}
