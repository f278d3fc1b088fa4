using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// Embedded COM type matched to the MSHTML document interface (IHTMLDocument2) by this GUID.
    /// It is called through IDispatch, so only the DispId of each member matters.
    /// </summary>
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [ComImport,
    TypeIdentifier,
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        /// <summary>
        /// The document's current selection.
        /// </summary>
        [DispId(1017)]
        IHTMLSelectionObject selection { get; }
    }
}
