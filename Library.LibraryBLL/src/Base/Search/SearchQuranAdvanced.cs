/*
 * Wraps a result list and a table of matched words, both supplied by the caller. Highlight marks
 * each Word element in an XML text whose WordID appears in the matched words. GetAya loads an
 * aya's words through the AyaQuery attribute, flags the matched ones and caches them per sura and
 * aya. GetAya2 loads an aya as one string. GetQeraMap works as in SearchQuran. Highlight and
 * GetAya each set the sort of the matched-words view before calling Find, because DataView.Find
 * searches the sort column. Each call therefore undoes the other's setting.
 */
using Library.Common;
using Library.DAL;
using Library.LibraryBLL.Base;
using Library.LibraryBLL.Base.ResultSet;
using Library.LibraryBLL.Base.Search;
using Library.LibraryBLL.Services.Qeraat;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace Library.LibraryBLL.Base.Search
{
	public class SearchQuranAdvancedDTO
	{
		#region Properties

		public int QeraId { get; internal set; }
		public int SuraId { get; internal set; }
		public string SuraName { get; internal set; }
		public int AyaNum { get; internal set; }
		public int PageNum { get; internal set; }

		#endregion
	}

	public class SearchAyaAdvancedDTO
	{
		#region Properties

		public int ID { get; internal set; }
		public string WordText { get; internal set; }
		public bool IsHighlighted { get; internal set; }

		#endregion
	}

	public class SearchAyaAdvanced2DTO
	{
		#region Properties

		public int ID { get; internal set; }
		public string Aya { get; internal set; }

		#endregion
	}

	public class SearchQuranAdvanced : Search<SearchQuranAdvancedDTO>
	{
		#region Enums

		/// <summary>
		/// GetAya sorts the matched-words view by ColumnWordInxID.
		/// </summary>
		private const string ColumnWordInxID = "WordsInx.ID";
		private const string ColumnWordInxSura = "WordsInx.Sura";
		private const string ColumnWordInxVerse = "WordsInx.Verse";

		#endregion

		#region Variables

		private IDatabase m_db;
		private XmlNode m_xn;
		internal SortedList<int, QeraFullDTO> _qeraat;
		private ITable m_tWords;
		private ResultSetList<SearchQuranAdvancedDTO> m_tResults;
		/// <summary>
		/// Keys look like "2,255" (sura, aya), and entries are only added. A repeat call returns
		/// the same list objects, with IsHighlighted as first computed.
		/// </summary>
		private SortedList<string, IList<SearchAyaAdvancedDTO>> _ayatList;

		#endregion

		#region Constructors

		internal SearchQuranAdvanced(SearchTypes type, IDatabase db, XmlNode xn, SortedList<int, QeraFullDTO> qeraat, ITable tWords, ResultSetList<SearchQuranAdvancedDTO> tResults, string strDescription)
			: base(type, strDescription)
		{
			m_db = db;
			m_xn = xn;
			_qeraat = qeraat;
			m_tWords = tWords;
			m_tResults = tResults;
			_ayatList = new SortedList<string, IList<SearchAyaAdvancedDTO>>();
		}
		#endregion

		#region Implemented Properties


		public override SearchQuranAdvancedDTO this[int nRowIndex]
		{
			get { return m_tResults[nRowIndex]; }
		}

		public override BindingSource BindingSource
		{
			get { return m_tResults.BindingSource; }
		}

		public override DataView DataView
		{
			get { return m_tResults.DataView; }
		}

		public override int RowsCount
		{
			// ResultSetList.RowsCount counts all table rows and ignores any view filter.
			get { return m_tResults.RowsCount; }
		}

		public override int Position
		{
			get { return m_tResults.BindingSource.Position; }
			set { m_tResults.BindingSource.Position = value; }
		}

		#endregion

		#region Implemented Methods

		public override string Highlight(string strTextXML, string strTagName, params object[] paramters)
		{
			// The first parameter must be a boxed int QeraId; any other type throws
			// InvalidCastException.
			int qeraId = (int)paramters[0];
			// Find compares against this column, so the sort is set to the chosen QeraId's word
			// index column. This changes the sort for everyone who uses the view.
			m_tWords.DefaultDataView.Sort = _qeraat[qeraId].WordInxColumnName;

			XmlDocument xdoc = new XmlDocument();
			xdoc.LoadXml(strTextXML);
			XPathNavigator navigator = xdoc.CreateNavigator();
			XPathNodeIterator iterator = navigator.Select("//Word");
			while (iterator.MoveNext())
			{
				// A matched word gains an attribute named after strTagName with the value "True",
				// so WordID="17" becomes WordID="17" Hit="True" when the tag name is Hit.
				if (m_tWords.DefaultDataView.Find(iterator.Current.GetAttribute("WordID", "")) != -1) iterator.Current.CreateAttribute("", strTagName, "", "True");
			}
			return xdoc.InnerXml;
		}

		public override IList<SearchQuranAdvancedDTO> ToList()
		{
			return m_tResults.ToList();
		}

		#endregion

		public IList<SearchAyaAdvancedDTO> GetAya(int suraId, int ayaNum)
		{
			string key = suraId.ToString() + "," + ayaNum.ToString();
			if (_ayatList.ContainsKey(key)) return _ayatList[key];

			// Find(item.ID) below is compared against this sort key.
			m_tWords.DefaultDataView.Sort = ColumnWordInxID;

			string strQuery = m_xn.Attributes["AyaQuery"].Value.Replace("param1", suraId.ToString()).Replace("param2", ayaNum.ToString());
			ResultSetList<SearchAyaAdvancedDTO> tayat = new ResultSetList<SearchAyaAdvancedDTO>(m_db.LoadTable(strQuery, false));

			IList<SearchAyaAdvancedDTO> ayat = tayat.ToList();
			foreach (SearchAyaAdvancedDTO item in ayat)
				if (m_tWords.DefaultDataView.Find(item.ID) != -1) item.IsHighlighted = true;

			_ayatList.Add(key, ayat);

			return ayat;
		}

		public string GetAya2(int suraId, int ayaNum)
		{
			string strQuery = m_xn.Attributes["AyaQuery2"].Value.Replace("param1", suraId.ToString()).Replace("param2", ayaNum.ToString());
			ResultSetList<SearchAyaAdvanced2DTO> tayat = new ResultSetList<SearchAyaAdvanced2DTO>(m_db.LoadTable(strQuery, false));

			// Returns "" unless the query yields exactly one row.
			if (tayat.RowsCount != 1) return "";

			return tayat[0].Aya;
		}

		#region Quran Maps Methods

		public SearchQuranAdvancedDTO GetQeraMap(SearchQuranAdvancedDTO item, int qeraId)
		{
			// Missing QeraIds throw KeyNotFoundException. With a shared word table, the item is
			// relabelled in place.
			QeraFullDTO qera1 = _qeraat[item.QeraId];
			QeraFullDTO qera2 = _qeraat[qeraId];

			if (qera1.WordTableName == qera2.WordTableName)
			{
				item.QeraId = qeraId;
				return item;
			}
			else
			{
				string strQuery = m_xn.Attributes["QeraMap"].Value.Replace("param1", qeraId.ToString()).Replace("param2", qera2.WordTableName).Replace("param3", qera1.WordTableName)
						.Replace("param4", qera1.WordInxColumnName).Replace("param5", qera2.WordInxColumnName).Replace("param6", item.SuraId.ToString())
						.Replace("param7", item.AyaNum.ToString());
				ResultSetList<SearchQuranAdvancedDTO> newTResults = new ResultSetList<SearchQuranAdvancedDTO>(m_db.LoadTable(strQuery, false));

				// Returns null when the map query yields no rows.
				return newTResults[0];
			}
		}

		#endregion
	}
}
