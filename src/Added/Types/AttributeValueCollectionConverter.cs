// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// TypeConverter für die Merkmalswerte im PropertyGrid (AttributeValuesForPropertyGrid):
    /// die Sammlung ist aufklappbar, die Eigenschaften liefert AttributeValueCollection selbst (ICustomTypeDescriptor).
    /// In der zugeklappten Zeile wird die Anzahl der Merkmalswerte angezeigt.
    /// </summary>
    public class AttributeValueCollectionConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext aContext, CultureInfo aCulture, object aValue, Type aDestinationType)
        {
            if (aDestinationType == typeof(string) && aValue is AttributeValueCollection lCollection)
            {
                return string.Format(aCulture ?? CultureInfo.CurrentCulture, "({0})", lCollection.Count);
            }
            return base.ConvertTo(aContext, aCulture, aValue, aDestinationType);
        }
    }
}
