/*
 * Lets exporters reach an external desktop application through COM and report their progress.
 * GetApplication first searches the Running Object Table for an instance already registered as
 * active for the ProgID, and creates a new instance only when none is found. Subclasses implement
 * Export over the export items given to the constructor, calling ProgressChangedHandle and
 * ProgressCompletedHandle, which raise the matching events only when someone is subscribed. Each
 * change event carries ProgressMaximum so listeners can scale the value.
 */
using Library.LibraryBLL.Services.Qeraat;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Library.LibraryBLL.Services.Programs
{
    abstract partial class Program
    {
        #region Constructors

        internal Program(List<ExportDTO> exports)
        {
            _exports = exports;
            // Default progress scale; a subclass constructor runs after this and may set its own
            // value.
            ProgressMaximum = 2;
        }

        #endregion

        #region Methods (private / internal)

        public abstract bool Export();

        internal int ProgressMaximum;

        internal event EventHandler ProgressChanged;

        internal event EventHandler ProgressCompleted;

        internal void ProgressChangedHandle(int value)
        {
            if (ProgressChanged != null)
            {
                // With the default maximum of 2, passing 1 reports halfway.
                ProgressChanged(this, new ProgressChangedEventArgs(value, ProgressMaximum));
            }
        }

        internal void ProgressCompletedHandle()
        {
            if (ProgressCompleted != null)
            {
                ProgressCompleted(this, new ProgressCompletedEventArgs());
            }
        }

        #endregion

        #region Methods (protected)

        protected List<ExportDTO> _exports;

        /// <summary>
        /// Returns the active instance when one is found, otherwise a new one; an unregistered
        /// ProgID makes GetTypeFromProgID return null, so CreateInstance then throws.
        /// </summary>
        protected object GetApplication(string programId)
        {
            var app = MarshalComObject(programId);
            if (app == null)
            {
                app = Activator.CreateInstance(Type.GetTypeFromProgID(programId));
            }
            return app;
        }

        #endregion

        #region Methods (static)

        [DllImport("ole32.dll")]
        private static extern int CreateBindCtx(uint reserved, out IBindCtx ppbc);


        /// <summary>
        /// Walks the Running Object Table and returns the first object registered as the active
        /// object of programId's class, or null when none matches.
        /// </summary>
        private static object MarshalComObject(string programId)
        {
            IBindCtx bindCtx = null;
            IMoniker moniker = null;
            IRunningObjectTable rot = null;
            IEnumMoniker enumMoniker = null;
            // An active object is registered under the display name "!" and its class id, such as
            // "!{000209FF-0000-0000-C000-000000000046}" for Word.Application.
            string activeName = "!" + Type.GetTypeFromProgID(programId)?.GUID.ToString("B");
            try
            {
                // A failing HRESULT from CreateBindCtx becomes an exception here, and the finally
                // block still releases whatever was already acquired.
                Marshal.ThrowExceptionForHR(CreateBindCtx(0, out bindCtx));
                bindCtx.GetRunningObjectTable(out rot);
                rot.EnumRunning(out enumMoniker);
                IntPtr fetched = IntPtr.Zero;
                IMoniker[] monikers = new IMoniker[1];
                // Next returns 0 (S_OK) while it hands back a moniker; the fetched-count pointer
                // is passed as zero, so no count is written.
                while (enumMoniker.Next(1, monikers, fetched) == 0)
                {
                    moniker = monikers[0];
                    string displayName;
                    moniker.GetDisplayName(bindCtx, null, out displayName);
                    bool isMatch = String.Compare(displayName, activeName, StringComparison.OrdinalIgnoreCase) == 0;

                    if (isMatch)
                    {
                        object obj;
                        // The matched moniker is still held in the variable, so the finally block
                        // releases it after the return; the returned object is not released here.
                        rot.GetObject(moniker, out obj);
                        return obj;
                    }
                    // Each moniker not taken is released before the next one is fetched.
                    Marshal.ReleaseComObject(moniker);
                    moniker = null;
                }
            }
            finally
            {
                if (enumMoniker != null) Marshal.ReleaseComObject(enumMoniker);
                if (moniker != null) Marshal.ReleaseComObject(moniker);
                if (rot != null) Marshal.ReleaseComObject(rot);
                if (bindCtx != null) Marshal.ReleaseComObject(bindCtx);
            }
            return null;
        }

        #endregion
    }
}
