/*
 * Exports a list of styled text pieces to Illustrator by running a generated script in it. Export
 * gets the automation object and reports step 1 of the two set in the constructor. It then writes
 * GetCommands output, followed by the embedded Illustrator.jsx resource, to a temp file and runs
 * that file. GetCommands makes one GetCommand call per run of same-styled pieces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Library.LibraryBLL.Services.Qeraat;

namespace Library.LibraryBLL.Services.Programs
{
    class ProgramIllustrator : Program
    {
        internal ProgramIllustrator(List<ExportDTO> exports) : base(exports)
        {
            ProgressMaximum = 2;
        }

        public override bool Export()
        {
            dynamic application = GetApplication("Illustrator.Application");
            // Without an application object the export returns false before any progress is
            // reported.
            if (application == null)
                return false;

            ProgressChangedHandle(1);

            string filename = Path.GetTempFileName();

            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Library.LibraryBLL.Data.Illustrator.jsx");
            string manualScript;
            using (var reader = new StreamReader(stream)) manualScript = reader.ReadToEnd();

            // The generated commands come first, so the embedded script runs after them in the
            // same file.
            File.WriteAllText(filename, GetCommands() + manualScript);
            // The two null arguments leave the script's own arguments unset. The temp file is
            // deleted even when the script fails.
            try { application.DoJavaScriptFile(filename, null, null); }
            finally { File.Delete(filename); }

            ProgressCompletedHandle();
            return true;
        }

        private string GetCommands()
        {
            string p1 = "\"" + Singleton.Instance.Languages.GetItemValue("Msg_Illustrator1") + "\"";
            string p2 = "\"" + Singleton.Instance.Languages.GetItemValue("Msg_Illustrator2") + "\"";

            string commands = "";
            // Index 0 seeds the style, so at least one export is needed. Runs are consecutive
            // items with equal font name, size, bold flag and color. For example, bold 12 "ab",
            // then bold 12 "c", then regular 12 "d" gives two commands: "abc" and "d".
            bool lastisbold = _exports[0].IsFontBold;
            int lastsize = _exports[0].Fontsize;
            string lasttext = "";
            string lastfontname = _exports[0].FontName;
            System.Drawing.Color lastColor = _exports[0].FontColor;
            foreach (var item in _exports)
            {
                if ((lastfontname != item.FontName) || (lastsize != item.Fontsize) || (lastisbold != item.IsFontBold) || (lastColor != item.FontColor))
                {
                    // CRLF pairs become the literal characters \r\n inside the command text.
                    commands += GetCommand(lasttext.Replace("\r\n", "\\r\\n"), lastfontname, lastsize, lastisbold, lastColor, p1, p2);
                    lasttext = "";
                    lastfontname = item.FontName;
                    lastsize = item.Fontsize;
                    lastisbold = item.IsFontBold;
                    lastColor = item.FontColor;
                }
                lasttext += item.Text;
            }
            // The last run is emitted only if it gathered any text.
            if (lasttext.Length > 0)
                commands += GetCommand(lasttext.Replace("\r\n", "\\r\\n"), lastfontname, lastsize, lastisbold, lastColor, p1, p2);
            return commands;
        }
    }
}
