/*
 * Turns enum members into localized display text. A field tagged with LocalEnumDescription holds a
 * resource key, and GetDescription looks that key up through ProLocalization.resMan, optionally
 * for a given culture. When a member has no tag, GetDescription falls back to the member name.
 * getEnumValues runs GetDescription on each value of an enum type to build key/text pairs.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Reflection;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    public class enumRecord
    {
        public Enum KeyValue { get; set; }
        public string StringValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class LocalEnumDescription : DescriptionAttribute
    {
        /// <summary>
        /// Holds the resource key from the constructor; Description translates it on every read
        /// instead of storing translated text.
        /// </summary>
        private readonly string description;
        public CultureInfo Culture { get; set; }

        public override string Description
        {
            get
            {
                // Without a Culture, ResourceManager.GetString uses the current UI culture.
                if (Culture != null)
                {
                    return ProLocalization.resMan.GetString(this.description, this.Culture);
                }
                else
                {
                    return ProLocalization.resMan.GetString(this.description);
                }
            }
        }

        public LocalEnumDescription(string resxString)
        {
            this.description = resxString;
        }
    }

    public static class EnumHelper
    {
        public static string GetDescription(this Enum value, CultureInfo aCulture = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            string description = value.ToString();
            FieldInfo fieldInfo = value.GetType().GetField(description);

            // A value that matches no single member has no field name, e.g. (SomeEnum)42 gives
            // "42", so GetField returns null and an empty string comes back.
            if (fieldInfo == null)
            {
                return "";
            }

            LocalEnumDescription[] attributes = (LocalEnumDescription[])fieldInfo.GetCustomAttributes(typeof(LocalEnumDescription), false);

            if (aCulture != null && attributes != null && attributes.Length > 0)
            {
                // The culture must be set before Description is read, because Description picks
                // its lookup overload from Culture.
                attributes[0].Culture = aCulture;
            }
            if (attributes != null && attributes.Length > 0)
            {
                description = attributes[0].Description;
            }

            return description;
        }

        public static enumRecord[] getEnumValues(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Enum.GetValues throws ArgumentException when type is not an enum, and GetDescription
            // is called without a culture, so the texts follow the current UI culture.
            Array values = Enum.GetValues(type);
            enumRecord[] ret = new enumRecord[values.Length];
            int i = 0;
            foreach (Enum v in values)
            {
                enumRecord er = new enumRecord() { KeyValue = v, StringValue = v.GetDescription() };
                ret[i] = er;
                i++;
            }
            return ret;
        }
    }
}
