using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace Library.Common
{
    /// <summary>
    /// Conversions between DTOs and data rows, page XML and HTML, Arabic search text, and colours.
    /// </summary>
    public static class HelperMethods
    {
        #region Variables

        /// <summary>
        /// Letters that Arabic spelling varies, one group per string; the first letter of a group
        /// is its normal form.
        /// </summary>
        private static readonly string[] _missSpellGroups = { "\u0627\u0623\u0625\u0622\u0671", "\u0647\u0629", "\u064A\u0649", "\u0621\u0624\u0626" };

        #endregion

        #region DataRow Methods

        /// <summary>
        /// A new T filled from the row's columns of the same names; internal setters are set too,
        /// DBNull values and properties without a column keep their default. A Color is read from
        /// its stored string (see ConvertDataRow(T, DataTable)) and an enum from its name or number.
        /// </summary>
        public static T ConvertDataRow<T>(DataRow dr)
        {
            T obj = (T)Activator.CreateInstance(typeof(T), true);
            foreach (PropertyInfo pi in typeof(T).GetProperties())
            {
                MethodInfo setter = pi.GetSetMethod(true);
                if (setter == null || !dr.Table.Columns.Contains(pi.Name) || dr[pi.Name] == DBNull.Value) continue;

                setter.Invoke(obj, new object[] { ConvertValue(dr[pi.Name], pi.PropertyType) });
            }
            return obj;
        }

        /// <summary>
        /// A new, not yet added row of the table holding the object's properties. A Color is stored
        /// as ColorTranslator.ToHtml gives it: "#RRGGBB", or the colour's name for a named colour.
        /// </summary>
        public static DataRow ConvertDataRow<T>(T obj, DataTable dt)
        {
            DataRow dr = dt.NewRow();
            UpdateDataRow<T>(obj, dr, dt);
            return dr;
        }

        /// <summary>
        /// Writes the object's properties into the row's columns of the same names.
        /// </summary>
        public static void UpdateDataRow<T>(T obj, DataRow dr, DataTable dt)
        {
            foreach (PropertyInfo pi in typeof(T).GetProperties())
            {
                if (!dt.Columns.Contains(pi.Name)) continue;

                object value = pi.GetValue(obj, null);
                if (value is Color) value = ColorTranslator.ToHtml((Color)value);
                dr[pi.Name] = value == null ? DBNull.Value : ConvertValue(value, dt.Columns[pi.Name].DataType);
            }
        }

        /// <summary>
        /// Writes through the view's row, so the change is committed at once and saved with it.
        /// </summary>
        public static void UpdateDataRow<T>(T obj, DataRowView drv, DataTable dt)
        {
            UpdateDataRow<T>(obj, drv.Row, dt);
        }

        public static object GetPropertyValue<T>(T obj, string strPropertyName)
        {
            return typeof(T).GetProperty(strPropertyName).GetValue(obj, null);
        }

        /// <summary>
        /// Converts a stored value to the given type: SQLite hands back Int64, Int32, Double or
        /// Boolean whatever the DTO declares.
        /// </summary>
        private static object ConvertValue(object value, Type type)
        {
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(Color)) return ColorTranslator.FromHtml(value.ToString());
            if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Xml Methods

        /// <summary>
        /// The transform's output for the XML text; its utf-16 declaration is read from a string.
        /// </summary>
        public static string ConvertXmlToHtml(string strXML, XslCompiledTransform xslTrans)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(strXML)))
            using (StringWriter writer = new StringWriter())
            {
                xslTrans.Transform(reader, null, writer);
                return writer.ToString();
            }
        }

        #endregion

        #region Arabic Text Methods

        /// <summary>
        /// The search text as a LIKE pattern (Jet/Access, with [..] classes) in which each letter
        /// of a group that Arabic spelling varies accepts every letter of its group: the alef forms
        /// ا أ إ آ ٱ, haa ه and taa marbuta ة, yaa ي and alef maqsura ى, the hamza seats ء ؤ ئ.
        /// For example "الى" gives "[اأإآٱ]ل[يى]".
        /// </summary>
        public static string NormalizeMissSpell(string strText)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in strText)
            {
                string group = Array.Find(_missSpellGroups, g => g.IndexOf(c) != -1);
                sb.Append(group == null ? c.ToString() : "[" + group + "]");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The text in the normal form of the AyaNormalized column, so that a LIKE on that column
        /// matches whatever spelling was typed. The normal form is:
        /// - the alef forms أ (U+0623), إ (U+0625), آ (U+0622) and ٱ (U+0671) become ا (U+0627);
        /// - taa marbuta ة (U+0629) becomes haa ه (U+0647);
        /// - alef maqsura ى (U+0649) becomes yaa ي (U+064A);
        /// - the hamza seats ؤ (U+0624) and ئ (U+0626) become hamza ء (U+0621);
        /// - the diacritics U+064B to U+065F, the superscript alef U+0670, the Quranic marks U+06D6
        ///   to U+06ED and the tatweel U+0640 are dropped;
        /// - every other character, spaces included, is kept as it is.
        /// </summary>
        public static string NormalizeMissSpell2(string strText)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in strText)
            {
                if ((c >= '\u064B' && c <= '\u065F') || c == '\u0670' || (c >= '\u06D6' && c <= '\u06ED') || c == '\u0640') continue;

                string group = Array.Find(_missSpellGroups, g => g.IndexOf(c) != -1);
                sb.Append(group == null ? c : group[0]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The text as a literal inside a quoted LIKE pattern of a DataView's RowFilter: the quote
        /// is doubled, and the wildcards * and % and the brackets are each enclosed in brackets.
        /// </summary>
        public static string EscapeLikeValue(string strText)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in strText)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']') sb.Append("[" + c + "]");
                else if (c == '\'') sb.Append("''");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        #endregion

        #region Color Methods

        /// <summary>
        /// "#RRGGBB", alpha left out.
        /// </summary>
        public static string ConverterColorHex(Color color)
        {
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>
        /// The colour as Office takes it: red in the low byte and blue in the high one.
        /// </summary>
        public static int ConvertColorToBgr(Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        #endregion
    }
}
