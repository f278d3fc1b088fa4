/*
 * Declares a COM interop interface for an HTML selection object that exposes only range creation.
 */
using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    [Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B")]
    [ComImport,
    TypeIdentifier]
    public interface IHTMLSelectionObject
    {
        /// <summary>
        /// The created range is returned as an untyped IDispatch object that callers must cast.
        /// </summary>
        [DispId(1001)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object createRange();
    }
}
