/*
 * Exports styled text pieces to InDesign by running a script in it. The script file is
 * Data\temp.jsx under the application base directory, and it holds the generated commands followed
 * by the embedded Indesign.jsx resource. Export returns false if no application object is returned
 * or if any step inside the try throws. On either failure no completion is reported. GetCommands
 * groups consecutive same-styled items into one GetCommand call each.
 */
using System;
using System.IO;
using System.Reflection;
using Library.LibraryBLL.Services.Qeraat;

namespace Library.LibraryBLL.Services.Programs
{
    class ProgramIndesign : Program
    {
        internal ProgramIndesign(System.Collections.Generic.List<ExportDTO> exports) : base(exports)
        {
            ProgressMaximum = 2;
        }

        public override bool Export()
        {
            dynamic application = GetApplication("InDesign.Application");
            if (application == null)
                return false;

            ProgressChangedHandle(1);

            var filename = AppDomain.CurrentDomain.BaseDirectory + @"Data\temp.jsx";
            try
            {
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Library.LibraryBLL.Data.Indesign.jsx");
                string manualScript;
                using (var reader = new StreamReader(stream)) manualScript = reader.ReadToEnd();

                // The file is written as UTF-16 (Encoding.Unicode). Its path is fixed, so each
                // export overwrites the same file.
                File.WriteAllText(filename, GetCommands() + manualScript, System.Text.Encoding.Unicode);
                application.DoScript(filename, 1246973031);
                File.Delete(filename);

                ProgressCompletedHandle();
            }
            catch (Exception)
            {   File.Delete(filename);
                // On any failure, such as a resource that cannot be read or a script error, the
                // script file is deleted and false is returned without calling
                // ProgressCompletedHandle.
                return false;
            }

            return true;
        }

        string GetCommands()
        {
            string p1 = "\"" + Singleton.Instance.Languages.GetItemValue("Msg_Indesign1") + "\"";
            string p2 = "\"" + Singleton.Instance.Languages.GetItemValue("Msg_Indesign2") + "\"";

            string commands = "";
            bool lastisbold = _exports[0].IsFontBold;
            int lastsize = _exports[0].Fontsize;
            string lasttext = "";
            string lastfontname = _exports[0].FontName;
            System.Drawing.Color lastColor = _exports[0].FontColor;
            foreach (var item in _exports)
            {
                // A style change flushes the text gathered so far under the previous style, then
                // starts a new run from this item. CRLF pairs become the literal characters \r\n
                // in the command.
                if ((lastfontname != item.FontName) || (lastsize != item.Fontsize) || (lastisbold != item.IsFontBold) || (lastColor != item.FontColor))
                {
                    commands += GetCommand(lasttext.Replace("\r\n", "\\r\\n"), lastfontname, lastsize, lastisbold, lastColor, p1, p2);
                    lasttext = "";
                    lastfontname = item.FontName;
                    lastsize = item.Fontsize;
                    lastisbold = item.IsFontBold;
                    lastColor = item.FontColor;
                }
                lasttext += item.Text;
            }
            if (lasttext.Length > 0)
                commands += GetCommand(lasttext.Replace("\r\n", "\\r\\n"), lastfontname, lastsize, lastisbold, lastColor, p1, p2);
            return commands;
        }
    }
}
