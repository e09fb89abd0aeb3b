/*
 * Rewrites RTF list markup with regular expressions and declares RTF/HTML conversion overloads
 * whose single-argument forms pass a shared RichEditDocumentServer. It also detects macro variable
 * names in text with a pattern built once from GartetixConstant.AllMacroVariables.
 */
using System.Text.RegularExpressions;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Export.Html;
using Gartetix.GartetixX.Constants;


namespace Gartetix.GartetixX.Data
{
	public static class RichtextConverter
	{
		/// <summary>
		/// The four replacements run in order. The first drops everything from the list table to
		/// the last info group on the same line, and the second drops a \pard right after a list
		/// text group. The third puts a bullet \pn group before each {\listtext, and the fourth
		/// renames \listtext to \pntext. The third must run before the fourth because it matches
		/// \listtext. Null or empty input is returned unchanged.
		/// </summary>
		public static string ConvertToPromant7Rtf(string aRtf)
		{
			string rtf = aRtf;
			if (!string.IsNullOrEmpty(rtf))
			{
				rtf = Regex.Replace(rtf, @"({\\\*\\listtable.*)({\\info)", "$2", RegexOptions.IgnoreCase);
				rtf = Regex.Replace(rtf, @"(listtext[^}]*})(\\pard)", "$1", RegexOptions.IgnoreCase);
				rtf = Regex.Replace(rtf, @"({\\listtext)", @"{\pntext\'B7\tab}{\*\pn\pnlvlblt\pnindent390{\pntxtb\'B7}}$1", RegexOptions.IgnoreCase);
				rtf = Regex.Replace(rtf, @"(\\listtext)", @"\pntext", RegexOptions.IgnoreCase);
			}

			return rtf;
		}

		private static RichEditDocumentServer _documentServer = new RichEditDocumentServer();
		private static Regex _htmlRemoveRegex = new Regex("\r\n");


        public static string ConvertRichTextToHtml(string aRtf, RichEditDocumentServer aControl)
        {
            return null;
        }

        public static string ConvertRichTextToHtml(string aRtf)
        {
            return ConvertRichTextToHtml(aRtf, _documentServer);
        }

        public static string ConvertHtmlToRichText(string aHtml, RichEditDocumentServer aControl)
        {
            return null;
        }

        public static string ConvertHtmlToRichText(string aHtml)
        {
            return ConvertHtmlToRichText(aHtml, _documentServer);
        }

        private static Regex _rtfVariablesRegex = null;
        /// <summary>
        /// Built on first use as one alternation of all macro variable names. The names go in
        /// unescaped, so regex characters in them keep their regex meaning; for example, names A
        /// and B give (A|B).
        /// </summary>
        private static Regex _RtfVariablesRegex
        {
            get
            {
                if (_rtfVariablesRegex == null)
                {
                    // Die erforderlichen Namen mit OR ("|") zunächst für die Regex-Auswertung zusammenbauen
                    string variablesList = "(";
                    for (int i = 0; i < GartetixConstant.AllMacroVariables.Length; i++)
                    {
                        variablesList += string.Format("{0}", GartetixConstant.AllMacroVariables[i]);
                        if (i < GartetixConstant.AllMacroVariables.Length - 1)
                            variablesList += "|";
                    }
                    variablesList += ")";

                    _rtfVariablesRegex = new Regex(string.Format("{0}", variablesList));
                }

                return _rtfVariablesRegex;
            }
        }

        private static System.Collections.Generic.List<Regex> _rtfVariablesRegexList = null;
        private static System.Collections.Generic.List<Regex> _RtfVariablesRegexList
        {
            get
            {
                if (_rtfVariablesRegexList == null)
                {
                    _rtfVariablesRegexList = new();
                    for (int i = 0; i < GartetixConstant.AllMacroVariables.Length; i++)
                    {
                        // One regex per variable, each name wrapped in its own capture group.
                        _rtfVariablesRegexList.Add(new Regex(string.Format("({0})", GartetixConstant.AllMacroVariables[i])));
                    }
                }

                return _rtfVariablesRegexList;
            }
        }

        public static bool CheckRtfTextForVariables(string aPlainText)
        {
            // True if any variable name occurs anywhere in the text; null input makes Regex.Match
            // throw ArgumentNullException.
            return _RtfVariablesRegex.Match(aPlainText).Success;
        }
    }
}
