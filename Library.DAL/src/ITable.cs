/*
 * Declares a table that fills a DataTable from a query or stored procedure, shows it as a table,
 * view and Windows Forms binding source, and can refresh, save or clear it.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Library.DAL
{
    public interface ITable
    {
        /// <summary>
        /// 
        /// TABLE'S BASE DATA OBJECTS
        /// 
        /// </summary>        
        DataTable DefaultDataTable { get; }
        DataView DefaultDataView { get; }
        BindingSource DefaultBindingSource { get; }

        /// <summary>
        /// 
        /// TABLE'S ACTION METHODS
        /// 
        /// </summary>   
        int Load(string strCommandText, bool bIsTableUpdatable);
        int Load(string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable);

        int Refresh(bool bPreserveChanges);
        int Save();
        void Clear();
    }
}
