// Stand-in for DevExpress RichEdit (not available here): only what Gartetix.GartetixX.Data calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace DevExpress.XtraRichEdit
{
    /// <summary>Headless rich text document. Holds plain text only: character formatting and
    /// pictures are not kept; RtfText/HtmlText convert from and to that text (RTF that was set is
    /// handed on to RtfPipe for HtmlText while the text is unchanged).</summary>
    public class RichEditDocumentServer
    {
        public Document Document { get; } = new Document();
        public string Text { get => Document.Text; set => Document.Text = value; }
        public string RtfText { get => Document.RtfText; set => Document.RtfText = value; }
        public string HtmlText { get => Document.HtmlText; set => Document.HtmlText = value; }
    }

    /// <summary>Rich text editor; same document model as <see cref="RichEditDocumentServer"/>.
    /// Not a WinForms Control here: the project only uses it headless (copying report item texts),
    /// and on mono a Control cannot be created without a display.</summary>
    public class RichEditControl : Component
    {
        public Document Document { get; } = new Document();
        public string RtfText { get => Document.RtfText; set => Document.RtfText = value; }
    }

    /// <summary>Plain text &lt;-&gt; RTF / HTML. Paragraphs are separated by "\r\n".</summary>
    internal static class TextFormats
    {
        public const string ParagraphSeparator = "\r\n";

        public static string NormalizeNewLines(string text) =>
            Regex.Replace(text ?? string.Empty, "\r\n|\r|\n", ParagraphSeparator);

        // ---- RTF ----

        public static string ToRtf(string text)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Calibri;}}\pard\plain\f0\fs22 ");
            foreach (string paragraph in text.Split(new[] { ParagraphSeparator }, StringSplitOptions.None))
            {
                foreach (char c in paragraph)
                {
                    if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                    else if (c == '\t') rtf.Append(@"\tab ");
                    else if (c == '\v') rtf.Append(@"\line ");
                    else if (c < 0x20) continue;
                    else if (c < 0x80) rtf.Append(c);
                    else rtf.Append(@"\u").Append((int)(short)c).Append('?');
                }
                rtf.Append(@"\par ");
            }
            return rtf.Append('}').ToString();
        }

        // Groups whose content is not document text.
        private static readonly HashSet<string> SkippedDestinations = new HashSet<string>
        {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "shppict", "nonshppict", "object", "fldinst",
            "header", "headerl", "headerr", "headerf", "footer", "footerl", "footerr", "footerf", "footnote",
            "listtable", "listoverridetable", "listtext", "pntext", "pntxta", "pntxtb", "revtbl", "rsidtbl",
            "generator", "themedata", "colorschememapping", "datastore", "latentstyles", "xmlnstbl", "filetbl",
            "bkmkstart", "bkmkend", "annotation", "atnid", "atnauthor", "xe", "tc", "userprops", "docvar",
        };

        private static readonly Dictionary<string, string> WordTexts = new Dictionary<string, string>
        {
            ["par"] = "\n", ["sect"] = "\n", ["row"] = "\n", ["line"] = "\v", ["tab"] = "\t", ["cell"] = "\t",
            ["emdash"] = "\u2014", ["endash"] = "\u2013", ["bullet"] = "\u2022", ["emspace"] = " ", ["enspace"] = " ",
            ["lquote"] = "\u2018", ["rquote"] = "\u2019", ["ldblquote"] = "\u201C", ["rdblquote"] = "\u201D",
        };

        /// <summary>Document text of an RTF string: control words and non-text groups are dropped,
        /// escapes decoded; the final paragraph mark is not part of the text. Non-RTF input is taken as plain text.</summary>
        public static string FromRtf(string rtf)
        {
            if (string.IsNullOrEmpty(rtf)) return string.Empty;
            if (!rtf.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal)) return NormalizeNewLines(rtf);

            var text = new StringBuilder();
            var bytes = new List<byte>();
            Encoding encoding = Encoding.GetEncoding(1252);
            var stack = new Stack<(bool skip, int uc)>();
            bool skip = false, groupStart = false, ignorable = false;
            int uc = 1, fallbackToSkip = 0;

            void FlushBytes()
            {
                if (bytes.Count == 0) return;
                if (!skip) text.Append(encoding.GetString(bytes.ToArray()));
                bytes.Clear();
            }
            void Emit(string s)
            {
                FlushBytes();
                if (fallbackToSkip > 0) { fallbackToSkip--; return; }
                if (!skip) text.Append(s);
            }

            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    FlushBytes();
                    stack.Push((skip, uc));
                    groupStart = true;
                    ignorable = false;
                    continue;
                }
                if (c == '}')
                {
                    FlushBytes();
                    if (stack.Count > 0) (skip, uc) = stack.Pop();
                    groupStart = false;
                    fallbackToSkip = 0;
                    continue;
                }
                if (c == '\r' || c == '\n') continue;
                if (c != '\\')
                {
                    groupStart = false;
                    Emit(c.ToString());
                    continue;
                }
                if (++i >= rtf.Length) break;
                c = rtf[i];

                if (char.IsLetter(c))
                {
                    int start = i;
                    while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                    string word = rtf.Substring(start, i - start);
                    int paramStart = i;
                    if (i < rtf.Length && (rtf[i] == '-' || char.IsDigit(rtf[i]))) i++;
                    while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                    bool hasParam = int.TryParse(rtf.Substring(paramStart, i - paramStart), out int param);
                    if (i >= rtf.Length || rtf[i] != ' ') i--; // a space only delimits the word

                    bool atGroupStart = groupStart;
                    groupStart = false;
                    if (atGroupStart && (ignorable || SkippedDestinations.Contains(word)))
                    {
                        FlushBytes();
                        skip = true;
                        continue;
                    }
                    switch (word)
                    {
                        case "u":
                            if (hasParam) Emit(((char)(param < 0 ? param + 65536 : param)).ToString());
                            fallbackToSkip = uc;
                            break;
                        case "uc":
                            if (hasParam) uc = param;
                            break;
                        case "ansicpg":
                            try { if (hasParam) encoding = Encoding.GetEncoding(param); } catch (Exception) { }
                            break;
                        case "bin":
                            FlushBytes();
                            if (hasParam) i += param;
                            break;
                        default:
                            if (WordTexts.TryGetValue(word, out string s)) Emit(s);
                            break;
                    }
                    continue;
                }

                switch (c)
                {
                    case '*': ignorable = true; continue;
                    case '\'':
                        if (i + 2 < rtf.Length && byte.TryParse(rtf.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out byte b))
                        {
                            if (fallbackToSkip > 0) fallbackToSkip--;
                            else bytes.Add(b);
                        }
                        i += 2;
                        break;
                    case '~': Emit("\u00A0"); break;
                    case '_': Emit("\u2011"); break;
                    case '-': break;
                    case '\r': case '\n': Emit("\n"); break;
                    default: Emit(c.ToString()); break; // \\ \{ \}
                }
                groupStart = false;
            }
            FlushBytes();

            string result = text.ToString();
            if (result.EndsWith("\n", StringComparison.Ordinal)) result = result.Substring(0, result.Length - 1);
            return result.Replace("\n", ParagraphSeparator);
        }

        // ---- HTML ----

        public static string ToHtml(string text)
        {
            var html = new StringBuilder("<html><body>\r\n");
            foreach (string paragraph in text.Split(new[] { ParagraphSeparator }, StringSplitOptions.None))
            {
                string encoded = WebUtility.HtmlEncode(paragraph).Replace("\t", "&#9;").Replace("\v", "<br>");
                html.Append("<p>").Append(encoded.Length == 0 ? "&nbsp;" : encoded).Append("</p>\r\n");
            }
            return html.Append("</body></html>").ToString();
        }

        private const char SoftBreak = '\u0001';

        /// <summary>Text of an HTML string: tags stripped, block elements and &lt;br&gt; become paragraph breaks, entities decoded.</summary>
        public static string FromHtml(string html)
        {
            if (string.IsNullOrEmpty(html)) return string.Empty;
            const RegexOptions opts = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            string s = Regex.Replace(html, @"<!--.*?-->|<(head|style|script|title)\b.*?</\1\s*>", "", opts);
            s = Regex.Replace(s, @"\s+", " ");
            s = Regex.Replace(s, @"<br\s*/?>", "\n", opts);
            s = Regex.Replace(s, @"</?(p|div|li|tr|h[1-6]|table|ul|ol|blockquote|pre)\b[^>]*>", SoftBreak.ToString(), opts);
            s = Regex.Replace(s, @"</t[dh]\s*>", "\t", opts);
            s = Regex.Replace(s, @"<[^>]*>", "", opts);
            s = WebUtility.HtmlDecode(s);
            s = Regex.Replace(s, " *\n *", "\n");
            s = Regex.Replace(s, " *" + SoftBreak + "[ " + SoftBreak + "]*", SoftBreak.ToString());
            s = s.Replace("\n" + SoftBreak, SoftBreak.ToString()).Trim(SoftBreak, ' ').Replace(SoftBreak, '\n');
            var lines = s.Split('\n').Select(l => l.Trim('\u00A0', ' ').Length == 0 ? string.Empty : l);
            return string.Join(ParagraphSeparator, lines);
        }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum UnderlineType { None, Single }

    public class DocumentPosition
    {
        internal DocumentPosition(int offset) { Offset = offset; }
        internal int Offset { get; }
        public override string ToString() => Offset.ToString();
    }

    public class DocumentRange
    {
        internal DocumentRange(int start, int length)
        {
            Start = new DocumentPosition(start);
            End = new DocumentPosition(start + length);
        }

        public DocumentPosition Start { get; }
        public DocumentPosition End { get; }
        internal int Length => End.Offset - Start.Offset;
    }

    /// <summary>Character formatting to apply to a range (accepted, but not kept: the document holds plain text).</summary>
    public class CharacterProperties
    {
        internal CharacterProperties(DocumentRange range) { Range = range; }
        internal DocumentRange Range { get; }
        public string FontName { get; set; }
        public float? FontSize { get; set; }
        public bool? Italic { get; set; }
        public UnderlineType? Underline { get; set; }
    }

    public class Paragraph
    {
        internal Paragraph(DocumentRange range) { Range = range; }
        public DocumentRange Range { get; }
    }

    public class ParagraphCollection
    {
        private readonly IReadOnlyList<Paragraph> _paragraphs;
        internal ParagraphCollection(IReadOnlyList<Paragraph> paragraphs) { _paragraphs = paragraphs; }
        public int Count => _paragraphs.Count;
        public Paragraph this[int index] => _paragraphs[index];
    }

    public class TableCell { }

    /// <summary>Tables are not kept, so no position is inside a table cell.</summary>
    public class TableCollection
    {
        /// <summary>
        /// This stub always returns null, whereas DevExpress returns the cell that contains the
        /// position and gives null only outside any table.
        /// </summary>
        public TableCell GetTableCell(DocumentPosition position) => null;
    }

    /// <summary>Pictures are not kept: every range holds none.</summary>
    public class DocumentImageCollection
    {
        public NativeReadOnlyDocumentImageCollection Get(DocumentRange range) => new NativeReadOnlyDocumentImageCollection();
    }

    /// <summary>Floating objects are not kept: every range holds none.</summary>
    public class ShapeCollection
    {
        public NativeReadOnlyShapeCollection Get(DocumentRange range) => new NativeReadOnlyShapeCollection();
    }

    /// <summary>The document: plain text with paragraphs separated by "\r\n". RTF set through <see cref="RtfText"/>
    /// is kept until the text changes, so that <see cref="HtmlText"/> can hand it on to RtfPipe with its formatting.</summary>
    public class Document
    {
        private string _text = string.Empty;
        private string _rtf;

        public string Text
        {
            get => _text;
            set { _text = TextFormats.NormalizeNewLines(value); _rtf = null; }
        }

        public string RtfText
        {
            // The getter rebuilds RTF from the plain text each time, with one fixed font and size,
            // so the formatting of any RTF that was set is lost. DevExpress returns the document's
            // RTF with its formatting.
            get => TextFormats.ToRtf(_text);
            set
            {
                _text = TextFormats.FromRtf(value);
                _rtf = value != null && value.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal) ? value : null;
            }
        }

        /// <summary>HTML of the document: RTF content is converted by RtfPipe (formatting, tables, lists);
        /// plain text, or RTF that RtfPipe cannot read, by <see cref="TextFormats.ToHtml"/>.</summary>
        public string HtmlText
        {
            get
            {
                if (_rtf != null)
                {
                    // DevExpress exports HTML with its own exporter. This stub uses RtfPipe, and
                    // only until the text is next changed. After that, the plain-text fallback
                    // drops all formatting.
                    try { return RtfPipe.Rtf.ToHtml(_rtf); }
                    catch (Exception) { }
                }
                return TextFormats.ToHtml(_text);
            }
            set { _text = TextFormats.FromHtml(value); _rtf = null; }
        }

        public DocumentRange Range => new DocumentRange(0, _text.Length);

        public ParagraphCollection Paragraphs
        {
            get
            {
                var paragraphs = new List<Paragraph>();
                int start = 0;
                foreach (string p in _text.Split(new[] { TextFormats.ParagraphSeparator }, StringSplitOptions.None))
                {
                    paragraphs.Add(new Paragraph(new DocumentRange(start, p.Length)));
                    start += p.Length + TextFormats.ParagraphSeparator.Length;
                }
                return new ParagraphCollection(paragraphs);
            }
        }

        public TableCollection Tables { get; } = new TableCollection();
        public DocumentImageCollection Images { get; } = new DocumentImageCollection();
        public ShapeCollection Shapes { get; } = new ShapeCollection();

        private int Clamp(int offset) => Math.Max(0, Math.Min(offset, _text.Length));

        public DocumentPosition CreatePosition(int start) => new DocumentPosition(Clamp(start));

        public DocumentRange CreateRange(DocumentPosition start, int length)
        {
            int from = Clamp(start.Offset);
            return new DocumentRange(from, Clamp(from + length) - from);
        }

        public string GetText(DocumentRange range)
        {
            int from = Clamp(range.Start.Offset);
            return _text.Substring(from, Clamp(range.End.Offset) - from);
        }

        public DocumentRange InsertText(DocumentPosition position, string text)
        {
            int at = Clamp(position.Offset);
            string insert = TextFormats.NormalizeNewLines(text);
            _text = _text.Insert(at, insert);
            _rtf = null;
            return new DocumentRange(at, insert.Length);
        }

        /// <summary>
        /// The RTF is reduced to plain text before insertion, so its formatting is dropped.
        /// DevExpress inserts the content with its formatting.
        /// </summary>
        public DocumentRange InsertRtfText(DocumentPosition position, string rtfText) =>
            InsertText(position, TextFormats.FromRtf(rtfText));

        public CharacterProperties BeginUpdateCharacters(DocumentRange range) => new CharacterProperties(range);

        /// <summary>
        /// This method is empty, so the font, size, italic and underline values set between
        /// BeginUpdateCharacters and this call never reach the text. In DevExpress this call
        /// applies them to the range.
        /// </summary>
        public void EndUpdateCharacters(CharacterProperties properties) { }
    }
}

namespace DevExpress.XtraRichEdit.API.Native.Implementation
{
    /// <summary>Pictures of a range (always none here).</summary>
    public class NativeReadOnlyDocumentImageCollection : List<object> { }

    /// <summary>Floating objects of a range (always none here).</summary>
    public class NativeReadOnlyShapeCollection : List<object> { }
}

// Imported by the project, nothing from them is used.
namespace DevExpress.XtraRichEdit.API.Word { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Export.Html { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Fields { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Internal { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Model { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Model.History { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Services { internal static class NamespaceMarker { } }
