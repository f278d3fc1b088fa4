/*
 * Reads an Excel workbook as a database through the Jet provider; HDR=Yes takes the first sheet
 * row as column names and IMEX=1 reads mixed columns as text.
 */
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class DatabaseExcel : DatabaseOleDb
    {
        public DatabaseExcel(string strDataSource)
            : base("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strDataSource + "; Extended Properties=\"Excel 8.0;HDR=Yes;IMEX=1\";")
        { 
        }

        public override ITable CreateTable()
        {
            return new TableExcel(m_con);
        }
    }
}
