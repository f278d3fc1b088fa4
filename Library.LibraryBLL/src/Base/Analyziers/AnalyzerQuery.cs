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
            // Replacement runs from the last ParamN down, so "Param1" never matches the start of
            // "Param10".
            for (int i = parameters.Length - 1; i >= 0; i--)
                strQuery = strQuery.Replace("Param" + (i + 1), Convert.ToString(parameters[i]).Replace("'", "''"));
            // m_bIsLoading stays true only for the duration of the load, even a failed one.
            m_bIsLoading = true;
            try { m_table.Load(strQuery, false); }
            finally { m_bIsLoading = false; }
            return m_table.DefaultDataView.Count != 0;
        }
    }
}
