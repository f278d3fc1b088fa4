/*
 * Keeps a list of T in one XML file, with the schema, through a DataTable whose columns come from
 * T's public properties. The named property is the unique, non-null primary key. The constructor
 * loads the file, first writing an empty one when none exists. Add, Update and both Delete methods
 * write the whole table back to the file immediately. Index-based methods count rows in the
 * table's DefaultView, so they follow its sort and filter. RestoreFromFile merges another file row
 * by row through Add.
 */
using Library.Common;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Library.LibraryBLL.DataFile
{
	public class DataFile <T> where T : class
	{
		#region Variables

		private string _filePath;
		private string _primaryKeyColumn;
		private DataTable _dataTable;
		private BindingSource _bindingSource;

		#endregion

		#region Ctor

		public DataFile(string filePath, string primaryKeyColumn)
		{
			_dataTable = new DataTable();
			_bindingSource = new BindingSource();
			// Load runs after the table and binding source exist, because it clears and rebinds
			// them.
			this.Load(filePath, primaryKeyColumn);
		}

		#endregion

		#region Properties

		public T this[int nRowIndex]
		{
			get { return this.GetRow(nRowIndex); }
		}

		public DataTable DataTable
		{
			get { return _dataTable; }
		}

		public DataView DataView
		{
			get { return _dataTable.DefaultView; }
		}

		public BindingSource BindingSource
		{
			get { return _bindingSource; }
		}

		#endregion

		#region Public Methods

		public void Create()
		{
			// A table already loaded from another file (ChangeLanguage) is emptied of its rows and
			// columns first, so the new file starts empty.
			_dataTable.Reset();
			_dataTable.TableName = typeof(T).Name;

			foreach (PropertyInfo pi in typeof(T).GetProperties())
			{
				DataColumn dc;
				// Color properties get a string column; every other property keeps its own type.
				if (pi.PropertyType == typeof(Color)) dc = _dataTable.Columns.Add(pi.Name, Type.GetType("System.String"));
				else dc = _dataTable.Columns.Add(pi.Name, pi.PropertyType);

				// Add Primary Key
				if (pi.Name == _primaryKeyColumn)
				{
					dc.AllowDBNull = false;
					dc.Unique = true;
					_dataTable.PrimaryKey = new DataColumn[] { dc };
				}
			}
			// Writing the empty table with its schema lets Load's ReadXml recover the columns.
			this.Save();
		}

		public void Load(string filePath, string primaryKeyColumn)
		{
			_filePath = filePath;
			_primaryKeyColumn = primaryKeyColumn;

			// Create runs only for a missing file; Load then reads either the new or the existing
			// file.
			if (!File.Exists(_filePath)) this.Create();
			this.Load();
		}

		public void Load()
		{
			// Clear drops the rows but keeps the columns, so reloading the same file does not
			// duplicate rows.
			_dataTable.Clear();
			_dataTable.ReadXml(_filePath);

			_bindingSource.DataSource = _dataTable;
		}

		public void Save()
		{
			_dataTable.WriteXml(_filePath, System.Data.XmlWriteMode.WriteSchema);
		}

		public void SaveToFile(string strFilePath)
		{
			_dataTable.WriteXml(strFilePath, System.Data.XmlWriteMode.WriteSchema);
		}

		public void RestoreFromFile(string strFilePath)
		{
			DataTable tabel = new DataTable();
			tabel.ReadXml(strFilePath);

			// Each row goes through Add, so existing keys are updated and new ones added. Add also
			// saves, so restoring 50 rows writes the file 50 times.
			for (int nIndex = 0; nIndex < tabel.Rows.Count; nIndex++)
				this.Add(HelperMethods.ConvertDataRow<T>(tabel.Rows[nIndex]));
		}

		public bool Add(T obj)
		{
			object oPrimaryKeyValue = HelperMethods.GetPropertyValue<T>(obj, _primaryKeyColumn);
			// Returns false, without saving, when the key property is null.
			if (oPrimaryKeyValue == null) return false;

			DataRow dr = _dataTable.Rows.Find(oPrimaryKeyValue);
			if (dr == null)
			{
				DataRow newDocumentRow = HelperMethods.ConvertDataRow<T>(obj, _dataTable);
				_dataTable.Rows.Add(newDocumentRow);
			}
			else
			{
				HelperMethods.UpdateDataRow<T>(obj, dr, _dataTable);
			}
			this.Save();
			return true;
		}

		public void Update(int nIndex, T obj)
		{
			// The index counts rows in the DefaultView, after its sort and filter.
			HelperMethods.UpdateDataRow<T>(obj, _dataTable.DefaultView[nIndex], _dataTable);
			this.Save();
		}

		public void Delete(int nIndex)
		{
			_dataTable.DefaultView[nIndex].Delete();
			this.Save();
		}

		public bool Delete(T obj)
		{
			object oPrimaryKeyValue = HelperMethods.GetPropertyValue<T>(obj, _primaryKeyColumn);
			if (oPrimaryKeyValue == null) return false;

			DataRow dr = _dataTable.Rows.Find(oPrimaryKeyValue);
			if (dr == null) return false;
			dr.Delete();
			this.Save();
			return true;
		}

		public T GetRow(int nRowIndex)
		{
			// Only the upper bound is checked.
			if (nRowIndex >= _dataTable.DefaultView.Count) return null;

			return HelperMethods.ConvertDataRow<T>(_dataTable.DefaultView[nRowIndex].Row);
		}

		#endregion
	}
}
