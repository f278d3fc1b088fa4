using Library.Common;
using Library.LibraryBLL.Services.Qeraat;
using System.Net;
using System.Text;

namespace Library.LibraryBLL.Services.Programs
{
    public abstract partial class Program
    {
        #region Methods (internal / protected)

        /// <summary>
        /// The export runs as one right-to-left HTML document, each run a span with its font, size,
        /// colour and weight as in the reading preview; "\r\n" in a run becomes a line break.
        /// </summary>
        internal string GetHtml()
        {
            StringBuilder html = new StringBuilder("<html dir=\"rtl\" lang=\"ar\"><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-16\"/></head><body>"
                        + "<p dir=\"RTL\" style=\"direction: rtl; unicode-bidi:bidi-override; text-align:justify;\">");
            foreach (ExportDTO item in _exports)
                html.AppendFormat("<span style=\"font-size:{0}pt; font-family:'{1}'; color:{2};{3}\">{4}</span>", item.Fontsize, item.FontName, HelperMethods.ConverterColorHex(item.FontColor).ToLower(), item.IsFontBold ? " font-weight:bold;" : "", item.Text.Replace("\r\n", "<br/>"));
            return html.Append("</p></body></html>").ToString();
        }

        /// <summary>
        /// One line of script calling the AddText function of the embedded script:
        /// AddText("text", "font name", size, true|false, [red, green, blue], parameters...);
        /// The text's HTML entities are decoded and it is written as a script string: the two
        /// characters \r\n that callers put for a line break stay a line break escape, quotes,
        /// backslashes and other line breaks are escaped, and every character outside printable
        /// ASCII is written as \uXXXX, so the line reads the same whatever encoding the file is
        /// read with. The parameters are appended as given, so strings come already quoted.
        /// </summary>
        protected string GetCommand(string text, string fontName, int fontSize, bool isFontBold, System.Drawing.Color fontColor, params object[] parameters)
        {
            string command = "AddText(" + ToScriptString(WebUtility.HtmlDecode(text).Replace("\\r\\n", "\r\n")) + ", " + ToScriptString(fontName) + ", " + fontSize + ", " + (isFontBold ? "true" : "false")
                           + ", [" + fontColor.R + ", " + fontColor.G + ", " + fontColor.B + "]";
            foreach (object parameter in parameters)
                command += ", " + parameter;
            return command + ");\r\n";
        }

        #endregion

        #region Methods (static)

        private static string ToScriptString(string text)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c == '\r') sb.Append("\\r");
                else if (c == '\n') sb.Append("\\n");
                else if (c < ' ' || c > '~') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        #endregion
    }
}
