using System;
using Library.DAL;

namespace Library.LibraryBLL.Base.Analyziers
{
    internal class AnalyzerQuery : Analyzer
    {
        string m_strQuery;

        public AnalyzerQuery(AnalyzersTypes type, string strTitle, IDatabase db, string strQuery)
            : base(type, strTitle, db)
        {
            m_strQuery = strQuery;
        }

        /// <summary>
        /// Each "ParamN" in the query is replaced by the N-th argument with single quotes doubled;
        /// with no arguments it returns false.
        /// </summary>
        public override bool Analyze(params Object[] parameters)
        {
            if (parameters.Length == 0)
                return false;
            string strQuery = this.m_strQuery;
            // Replacement runs from Param1 upward, so with ten or more arguments "Param1" also
            // matches the start of "Param10".
            for (int i = 0; i < parameters.Length; i++)
                strQuery = strQuery.Replace("Param" + (i + 1), Convert.ToString(parameters[i]).Replace("'", "''"));
            // m_bIsLoading stays true only for the duration of the load.
            m_bIsLoading = true;
            m_table.Load(strQuery, false);
            m_bIsLoading = false;
            return m_table.DefaultDataView.Count != 0;
        }
    }
}
