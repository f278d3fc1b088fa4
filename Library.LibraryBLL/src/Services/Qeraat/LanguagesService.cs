/*
 * Loads languages and per-language text through database queries whose text is stored in the Query
 * attributes of child nodes of the given XML node. The constructor reads the last chosen language
 * id from the current user's registry and caches every language keyed by id. LoadLanguage must run
 * before GetItemValue or Translate can be used: it loads the items sorted by RefName and the sura
 * names sorted by ItemId, renames suras in the shared Qeraat search, and then records and stores
 * the new id.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Library.Common;
using Library.DAL;
using Library.LibraryBLL.Base.ResultSet;
using Library.LibraryBLL.Base.Search;
using Microsoft.Win32;

namespace Library.LibraryBLL.Services.Qeraat
{
    public class LanguagesService
    {
        #region Constructors

        public LanguagesService(IDatabase db, XmlNode xn)
        {
            m_db = db;
            m_xn = xn;
            _languageIdKey = WinRegistry.OpenSubKey(WinRegistry.CurrentUser, @"Software\MushafPublisherWpf", true);
            // The result is cast to int, with 1 passed as the default.
            _currentLanguageId = (int)WinRegistry.GetValue(_languageIdKey,"LanguageId", 1);
            XmlNode xnList = m_xn.SelectSingleNode("All");
            var list = new ResultSetList<LanguageFullDTO>(m_db.LoadTable(xnList.Attributes["Query"].Value, false));
            _languages = new SortedList<int, LanguageFullDTO>();
            for (var i = 0; i < list.RowsCount; i++)
            {
                var recordInfo = list[i];
                // SortedList.Add throws on a duplicate key, so the All query must return unique
                // ids.
                _languages.Add(recordInfo.ID, recordInfo);

            }
        }

        #endregion

        #region Properties (public)

        public bool IsLanguageRightToLeft
        {
            get
            {
                // Throws KeyNotFoundException when the current id is not among the cached
                // languages; LangugaeCode behaves the same way.
                return _languages[_currentLanguageId].IsRightToLeft;
            }
        }

        public string LangugaeCode
        {
            get
            {
                return _languages[_currentLanguageId].Code.ToLower();
            }
        }

        public int LangugaeId
        {
            get
            {
                return _currentLanguageId;
            }
        }

        #endregion

        #region Methods (public)

        public ResultSetList<LanguageDTO> LoadLanguagesAll()
        {
            XmlNode xnList = m_xn.SelectSingleNode("List");
            return new ResultSetList<LanguageDTO>(m_db.LoadTable(xnList.Attributes["Query"].Value, false));
        }

        public void LoadLanguage(int languageId)
        {
            XmlNode xnItems = m_xn.SelectSingleNode("Items");
            XmlAttribute xaItems = xnItems.Attributes["Query"];
            // Every occurrence of param1 in the stored query text is replaced with the id.
            _languageItems = new ResultSetList<LanguageItemDTO>(m_db.LoadTable(xaItems.Value.Replace("param1", languageId.ToString()), false));
            // DataView.Find in GetItemValue searches on the sort key, so this sort must come
            // before any lookup; the sura names are sorted by ItemId for the same reason.
            _languageItems.Sort("RefName", SortTypes.ASC);

            XmlNode xnSwar = m_xn.SelectSingleNode("Swar");
            XmlAttribute xaSwar = xnSwar.Attributes["Query"];
            _languageSwar = new ResultSetList<LanguageLookupDTO>(m_db.LoadTable(xaSwar.Value.Replace("param1", languageId.ToString()), false));
            _languageSwar.Sort("ItemId", SortTypes.ASC);
            // Sura names are rewritten before the new id is stored, so a failure here leaves the
            // previous id in memory and in the registry, although the item and sura tables are
            // already replaced.
            Translate(Singleton.Instance.Qeraat.Search);
            _currentLanguageId = languageId;
            WinRegistry.SetValue(_languageIdKey, "LanguageId", _currentLanguageId);
        }

        public string GetItemValue(string itemRefName)
        {
            int rowIndex = _languageItems.DataView.Find(itemRefName);
            // An unknown reference name yields an empty string instead of an exception.
            if (rowIndex == -1) return "";
            return _languageItems.DataView[rowIndex]["Value"].ToString();
        }

        public void Translate(SearchQuranAdvanced searchResult)
        {
            int rowIndex;
            for (var i = 0; i < searchResult.RowsCount; i++)
            {
                // Every SuraId in the results must exist in the loaded sura names; otherwise Find
                // returns -1 and the indexer throws.
                rowIndex = _languageSwar.DataView.Find((int)searchResult.DataView[i]["SuraId"]);
                searchResult.DataView[i]["SuraName"] = _languageSwar.DataView[rowIndex]["Value"].ToString();
            }
        }

        #endregion

        #region Methods (private)

        private void Translate(SearchQuran searchResult)
        {
            int rowIndex;
            for (var i = 0; i < searchResult.DataTable.Rows.Count; i++)
            {
                rowIndex = _languageSwar.DataView.Find((int)searchResult.DataTable.Rows[i]["SuraId"]);
                // Writes straight into the table rows instead of going through a view.
                searchResult.DataTable.Rows[i]["SuraName"] = _languageSwar.DataView[rowIndex]["Value"].ToString();
            }
        }

        #endregion

        #region Fields (private)

        private IDatabase m_db;

        private XmlNode m_xn;

        private int _currentLanguageId;
        
        private RegistryKey _languageIdKey;
        private SortedList<int, LanguageFullDTO> _languages;
        /// <summary>
        /// These two stay null until LoadLanguage is called.
        /// </summary>
        private ResultSetList<LanguageItemDTO> _languageItems;
        private ResultSetList<LanguageLookupDTO> _languageSwar;

        #endregion
    }
}
