// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Knoten der hierarchischen Datenquelle für den Einstellungsbaum (SettingsManager.CreateSettingsDataSource).
    /// Ein neuer Knoten hängt sich selbst an die Kinder seines Elternknotens an; der Wurzelknoten hat keinen Elternknoten.
    /// </summary>
    public class TreeListSource
    {
        public TreeListSource(TreeListSource aParent, string[] aValues, string aCaption)
        {
            Parent = aParent;
            Values = aValues;
            Caption = aCaption;
            Children = new List<TreeListSource>();

            if (Parent != null)
            {
                Parent.Children.Add(this);
            }
        }

        /// <summary>
        /// Elternknoten (null beim Wurzelknoten).
        /// </summary>
        public TreeListSource Parent { get; }

        /// <summary>
        /// Untergeordnete Knoten.
        /// </summary>
        public List<TreeListSource> Children { get; }

        /// <summary>
        /// Zellwerte des Knotens (eine Spalte je Eintrag).
        /// </summary>
        public string[] Values { get; }

        /// <summary>
        /// Anzeigetext des Knotens.
        /// </summary>
        public string Caption { get; }
    }
}
