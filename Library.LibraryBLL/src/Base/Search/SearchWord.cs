/*
 * Groups search option enums: text match kind, word order, all-or-any words, and search type.
 */
namespace Library.LibraryBLL.Base.Search
{
    public enum SearchTextType
    {
        Exact,
        Stem,
        Root
    }
    public enum SearchTextOrder
    {
        Disordered,
        Semiordered,
        Ordered
    }
    public enum SearchTextWords
    {
        All,
        Any,
    }
    public enum SearchTypes
    {
        Text,
        Subjects,
        AdvancedQuran,
        Quran
    }
}
