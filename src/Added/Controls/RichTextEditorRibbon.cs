// Eigener Code, im ersten Commit fehlend: das Rich-Text-Steuerelement des Projekts (RichEditControl mit Ribbon), nur mit den aufgerufenen Membern.
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace Gartetix.GartetixX.Controls
{
    /// <summary>
    /// Rich-Text-Editor mit Ribbon. Wird im Formular angezeigt und in XControllerSave ohne Anzeige zur RTF/Text-Umwandlung benutzt.
    /// </summary>
    public class RichTextEditorRibbon : UserControl
    {
        private readonly RichEditControl _richEditControl = new RichEditControl();
        private CultureInfo _spellCheckCulture = CultureInfo.CurrentUICulture;
        // Anzeige und Bearbeitung des Dokuments; erst mit dem Fenster angelegt, ohne Anzeige (XControllerSave) nur das Dokument
        private RichTextBox _editor;
        private bool _updatingEditor;

        public Document Document => _richEditControl.Document;

        public string RtfText
        {
            get => Document.RtfText;
            set { Document.RtfText = value; ShowDocument(); }
        }

        public string HtmlText
        {
            get => Document.HtmlText;
            set { Document.HtmlText = value; ShowDocument(); }
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_editor == null)
            {
                _editor = new RichTextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
                if (StandardFont != null)
                    _editor.Font = StandardFont;
                _editor.TextChanged += (s, a) => { if (!_updatingEditor) Document.Text = _editor.Text; };
                Controls.Add(_editor);
                ShowDocument();
            }
        }

        private void ShowDocument()
        {
            if (_editor == null || _editor.Text == Document.Text)
                return;
            _updatingEditor = true;
            try { _editor.Text = Document.Text; }
            finally { _updatingEditor = false; }
        }

        public bool BarTextBlocksVisibility { get; set; }
        public bool AutomaticSpellCheck { get; set; }
        public bool ViewModeIsDraft { get; set; }
        public float PageWidth { get; set; }
        public Font StandardFont { get; set; }

        /// <summary>Sprache der Rechtschreibprüfung aus der Oberflächensprache übernehmen.</summary>
        public void InitializeLanguage()
        {
            _spellCheckCulture = CultureInfo.CurrentUICulture;
        }

        /// <summary>Sprache des Textes ermitteln: ohne Wörterbuch gilt die eingestellte Sprache der Rechtschreibprüfung.</summary>
        public void IdentifyTextLanguage()
        {
            if (_spellCheckCulture == null)
                InitializeLanguage();
        }

        public void SetNewSpellCheckCulture(string aCultureName)
        {
            _spellCheckCulture = string.IsNullOrEmpty(aCultureName) ? CultureInfo.CurrentUICulture : new CultureInfo(aCultureName);
        }
    }
}
