/*
 * Holds one named set of display options: font, size, bold, spacing, colours and bracket style for
 * the Quran text, plus the Takhreej font, colour, line and before-flags. DataFile stores these
 * with Name as key and the Color values in string columns.
 */
using System.Drawing;

namespace Library.LibraryBLL.Services.Options
{
	public class OptionsDTO
	{
		#region Properties

		public string Name { get; set; }
		public QuranFont QuranFont { get; set; }
		public bool IsQuranBold { get; set; }
		public int QuranFontSize { get; set; }
		public int QuranSpace { get; set; }
		public Color QuranColor { get; set; }
		public Color QuranWaqfColor { get; set; }
		public Color QuranHezbSagdaColor { get; set; }
		public Prackets QuranPracket { get; set; }

		public bool IsBeforeTakhreejKal { get; set; }
		public bool IsBeforeTakhreejBasmala { get; set; }
		public bool IsBeforeTakhreejEstyaza { get; set; }
		public int TakhreejFontSize { get; set; }
		public string TakhreejFontName { get; set; }
		public Color TakhreejColor { get; set; }
		public TakhreejLine TakhreejLine { get; set; }

		#endregion
	}
}
