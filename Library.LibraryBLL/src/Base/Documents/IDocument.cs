/*
 * Declares a read-only Current item, implemented by DocumentQuran with its DTO.
 */
namespace Library.LibraryBLL.Base.Documents
{
    internal interface IDocument<T> where T : class
    {
        T Current { get; }
    }
}
