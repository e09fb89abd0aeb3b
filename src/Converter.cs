/*
 * Produces display text for attribute values through a string type converter, picking the rule by
 * the attribute's data type: option IDs become option text, dates become short dates, and booleans
 * become localized words. ImageConverter separately maps image quality levels to JPEG quality
 * percentages.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
    internal class AttributeValueConverter : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // Only AttributeValue-to-string is handled here; every other conversion goes to
            // StringConverter.
            if (destType == typeof(String) && value is AttributeValue)
            {
                AttributeValue rowValue = (AttributeValue)value;
                if ((rowValue.Attribute.AttributeDataType == AttributeDataType.EditableList) ||
                    rowValue.Attribute.AttributeDataType == AttributeDataType.List ||
                    rowValue.Attribute.AttributeDataType == AttributeDataType.Pair)
                {
                    // For list and pair types, Value holds an option ID as text. For example, "7"
                    // yields the short text of the option whose ID is 7, while non-numeric text or
                    // an unknown ID gives an empty string.
                    int id = -1;
                    if (Int32.TryParse(rowValue.Value, out id))
                    {
                        AttributeOption ao = rowValue.Attribute.AttributeOptions.FirstOrDefault(x => x.AttributeOptionID == id);
                        if (ao != null)
                            return ao.AttributeOptionShort;
                        else
                            return string.Empty;
                    }
                    else
                        return string.Empty;
                }
                else if (rowValue.Attribute.AttributeDataType == AttributeDataType.DateTime)
                {
                    // A date that cannot be read falls through to the raw Value below.
                    // ToShortDateString formats with the current thread culture, not the culture
                    // argument.
                    DateTime? dt = rowValue.Value.ValueAsDateTime();
                    if (dt.HasValue)
                        return dt.Value.ToShortDateString();
                }
                else if (rowValue.Attribute.AttributeDataType == AttributeDataType.Boolean)
                {
                    // Only the exact strings True and False are localized; any other text is shown
                    // raw.
                    if (rowValue.Value == "True")
                        return ProLocalization.resMan.GetString("Yes");
                    else if (rowValue.Value == "False")
                        return ProLocalization.resMan.GetString("No");
                }
                return rowValue.Value ?? string.Empty;
            }
            else
                return base.ConvertTo(context, culture, value, destType);
        }
    }

    public static class ImageConverter
    {
        public static int JpegQualityToPercentage(FotoDokImageQuality aQuality)
        {
            // Low gives 60, high gives 90, and any other level gives 75.
            switch (aQuality)
            {
                case FotoDokImageQuality.low:
                    return 60;
                case FotoDokImageQuality.high:
                    return 90;
                default:
                    return 75;
            }
        }
    }
}
