/*
 * Base for search result sets. It fixes Type and Description at construction, and each subclass
 * supplies row access, binding, position, highlighting and list conversion over its own results.
 */
using Library.Common;
using Library.LibraryBLL.Services.Qeraat;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Library.LibraryBLL.Base.Search
{
	public abstract class Search <T> where T : class
	{
		#region Ctor

		public Search(SearchTypes type, string strDescription)
		{
			this.Type = type;
			this.Description = strDescription;
		}

		#endregion

		#region Properties

		public abstract T this[int nRowIndex] { get; }
		public abstract BindingSource BindingSource { get; }
		public abstract DataView DataView { get; }

		public abstract int RowsCount { get; }

		public SearchTypes Type { get; private set; }
		public string Description { get; private set; }
		public abstract int Position { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// The meaning of the extra parameters is defined by each subclass.
		/// </summary>
		public abstract string Highlight(string strTextXML, string strTagName, params object[] paramters);
		public abstract IList<T> ToList();

		#endregion
	}
}
