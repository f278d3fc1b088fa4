/*
 * Names six export kinds, numbered 0 to 5 in declared order.
 */
using Library.LibraryBLL.Services.Options;

namespace Library.LibraryBLL.Services.Qeraat
{
    public enum ExportType
    {
        Introduction, 
        Prackets,
        Words,
        Waqf,
        HezbSagda,
        Takhreej
    }
}
