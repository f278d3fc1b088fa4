/*
 * Carries one word position in a text as QeraId, SuraId, AyaNum, WordId and PageNum, with its
 * content and next/previous flags. Outside this assembly, only the two scope word IDs can be set.
 */
namespace Library.LibraryBLL.Base.Documents
{
	public class DocumentQuranDTO
	{
		#region Properties

		public int QeraId { get; internal set; }
		public int SuraId { get; internal set; }
		public int AyaNum { get; internal set; }
		public int WordId { get; internal set; }
		public string Content { get; internal set; }
		public int PageNum { get; internal set; }
		public bool HasNext { get; internal set; }
		public bool HasPrevious { get; internal set; }
		public int ScopeBeginWordId { get; set; }
		public int ScopeEndWordId { get; set; }

		#endregion
	}
}
