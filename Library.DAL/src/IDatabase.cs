using System.Collections.Generic;

namespace Library.DAL
{
    /// <summary>
    /// an interface to act with database
    /// </summary>
    public interface IDatabase
    {
        /// <summary>
        /// readable and writable database's Connection string
        /// </summary>
        string ConnectionString { get; set; }

        /// <summary>
        /// test a database connection
        /// </summary>
        bool ConnectionTest();

        /// <summary>
        /// test a database connection with error message
        /// </summary>
        bool ConnectionTest(out string strError);


        /// <summary>
        /// execute a database's actioning query
        /// 
        /// NONQUERY METHOD: Insert, Delete, Update
        /// </summary>
        int ExecuteNonQuery(string strCommndText);

        /// <summary>
        /// execute a database's stored procedure
        /// 
        /// NONQUERY METHOD: proc_Insert, proc_Delete, proc_Update
        /// </summary>
        int ExecuteNonQuery(string strStoredProcedureName, Dictionary<string, object> dicParameters);


        /// <summary>
        /// execute a database's scalar query
        /// 
        /// SCALAR METHOD: Select
        /// </summary>
        object ExecuteScalar(string strCommndText);

        /// <summary>
        /// execute a database's stored procedure
        /// 
        /// SCALAR METHOD: proc_Select
        /// </summary>
        object ExecuteScalar(string strStoredProcedureName, Dictionary<string, object> dicParameters);


        /// <summary>
        /// find if database has any data at all
        /// </summary>
        bool IsDataFound(string strCommndText);

        /// <summary>
        /// find if database has any data at all
        /// </summary>
        bool IsDataFound(string strStoredProcedureName, Dictionary<string, object> dicParameters);


        /// <summary>
        /// return first record's data after filtering returned records
        /// </summary>
        object[] GetFirstRecordData(string strCommndText);

        /// <summary>
        /// return first record's data after filtering returned records
        /// </summary>
        object[] GetFirstRecordData(string strStoredProcedureName, Dictionary<string, object> dicParameters);

        /// <summary>
        /// return first record's data from database's stored procedure after filtering returned records
        /// </summary>
        T GetFirstRecordData<T>(string strCommndText);

        /// <summary>
        /// return first record's data from database's stored procedure after filtering returned records
        /// </summary>
        T GetFirstRecordData<T>(string strStoredProcedureName, Dictionary<string, object> dicParameters);

        /// <summary>
        /// return all records data after filtering returned records
        /// </summary>
        object[][] GetRecordsData(string strCommndText);

        /// <summary>
        /// return all records data after filtering returned records
        /// </summary>
        object[][] GetRecordsData(string strStoredProcedureName, Dictionary<string, object> dicParameters);

        /// <summary>
        /// return all records data from database's stored procedure after filtering returned records
        /// </summary>
        IEnumerable<T> GetRecordsData<T>(string strCommndText);

        /// <summary>
        /// return all records data from database's stored procedure after filtering returned records
        /// </summary>
        IEnumerable<T> GetRecordsData<T>(string strStoredProcedureName, Dictionary<string, object> dicParameters);

        /// <summary>
        /// create a table with transactions
        /// </summary>
        ITable CreateTable();

        /// <summary>
        /// load a table with transactions
        /// </summary>
        ITable LoadTable(string strCommandText, bool bIsTableUpdatable);

        /// <summary>
        /// load a table with transactions
        /// </summary>
        ITable LoadTable(string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable);
    }
}
