/*
 * Two sort directions whose names spell the SQL keywords ASC and DESC.
 */
namespace Library.LibraryBLL.Base.ResultSet
{
    public enum SortTypes
    {
        ASC,
        DESC
    }
}
