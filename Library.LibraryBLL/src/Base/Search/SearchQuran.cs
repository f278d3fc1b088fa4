/*
 * Runs the query in the XML node's Query attribute once, at construction, and keeps the rows in a
 * ResultSetList. Filter then narrows them in memory through the view's RowFilter on AyaNormalized,
 * after normalising the search text. The indexer, RowsCount and ToList all follow that view.
 * GetQeraMap re-expresses a result under another QeraId, either by relabelling it or by running
 * the node's QeraMap query. Highlight returns the XML unchanged.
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

namespace Library.LibraryBLL.Base.Search
{
	public class SearchQuranDTO
	{
		#region Properties

		public int QeraId { get; internal set; }
		public int SuraId { get; internal set; }
		public string SuraName { get; internal set; }
		public int AyaNum { get; internal set; }
		public string Aya { get; internal set; }
		public string AyaNormalized { get; internal set; }

		#endregion
	}

	public class SearchQuran : Search<SearchQuranDTO>
	{
		#region Enums

		private enum SearchColumns
		{
			AyaNormalized
		}

		#endregion

		#region Variables

		private IDatabase m_db;
		private XmlNode m_xn;
		/// <summary>
		/// Keyed by QeraId; GetQeraMap throws KeyNotFoundException when either ID is missing.
		/// </summary>
		internal SortedList<int, QeraFullDTO> _qeraat;
		private ResultSetList<SearchQuranDTO> m_tResults;

		#endregion

		#region Constructors

		internal SearchQuran(SearchTypes type, IDatabase db, XmlNode xn, SortedList<int, QeraFullDTO> qeraat, string strDescription)
			: base(type, strDescription)
		{
			m_db = db;
			m_xn = xn;
			_qeraat = qeraat;
			// This is the only database read for the results; later filtering never queries again.
			m_tResults = new ResultSetList<SearchQuranDTO>(m_db.LoadTable(m_xn.Attributes["Query"].Value, false));
		}

		#endregion

		#region Properties

		public override SearchQuranDTO this[int nRowIndex]
		{
			get { return m_tResults[nRowIndex]; }
		}

		public DataTable DataTable
		{
			get { return m_tResults.DataTable; }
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
			// Counts the filtered view, so the count reflects the last Filter call.
			get { return m_tResults.DataView.Count; }
		}

		public override int Position
		{
			get { return m_tResults.BindingSource.Position; }
			set { m_tResults.BindingSource.Position = value; }
		}

		public string SearchText { get; set; }

		#endregion

		#region Methods

		public override string Highlight(string strTextXML, string strTagName, params object[] paramters)
		{
			return strTextXML;
		}

		public override IList<SearchQuranDTO> ToList()
		{
			return m_tResults.ToList();
		}

		#endregion

		#region Quran Maps Methods

		public SearchQuranDTO GetQeraMap(SearchQuranDTO item, int qeraId)
		{
			QeraFullDTO qera1 = _qeraat[item.QeraId];
			QeraFullDTO qera2 = _qeraat[qeraId];

			// When both QeraIds share a word table, the passed item itself is changed and
			// returned, with no query.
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
				ResultSetList<SearchQuranDTO> newTResults = new ResultSetList<SearchQuranDTO>(m_db.LoadTable(strQuery, false));

				// Returns null when the map query yields no rows, because GetRow rejects index 0
				// of an empty view.
				return newTResults[0];
			}
		}

		#endregion

		#region Filter Methods

		public void Filter(string searchText)
		{
			// The normalised form is the text matched against AyaNormalized and also the text kept
			// in SearchText.
			searchText = HelperMethods.NormalizeMissSpell2(searchText);

			// The enum name supplies the column, for example "(AyaNormalized LIKE '%abc%')".
			m_tResults.DataView.RowFilter = "(" + SearchColumns.AyaNormalized + " LIKE '%" + HelperMethods.EscapeLikeValue(searchText) + "%')";

			SearchText = searchText;
		}

		#endregion
	}
}
