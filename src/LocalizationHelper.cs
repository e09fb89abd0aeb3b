/*
 * Converts a localized gender word to the Gender enum. It looks the word up as a key in the gender
 * resources and reads the stored code, where "0", "1" and "2" mean male, female and neutral. An
 * empty, blank or unmatched value gives unknown.
 */
using Gartetix.GartetixX.Localization;
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;

namespace Gartetix.GartetixX.Data {
    public class LocalizationHelper {
        public static Gender CheckGenderConverter(string checkValue) {
            if (!(string.IsNullOrWhiteSpace(checkValue) == true)) {
                // One trailing period is removed before the lookup, so an abbreviated word with or
                // without its dot resolves to the same resource key.
                if (checkValue.Last() == '.') {
                    checkValue = checkValue.Substring(0, checkValue.Count() - 1);
                }
                // GetString returns null for a missing key, and null falls through to the default
                // case, giving unknown.
                switch (ProLocalization.GenderResMan.GetString(checkValue)) {
                    case "0":
                        return Gender.male;
                    case "1":
                        return Gender.female;
                    case "2":
                        return Gender.neutral;
                    default:
                        return Gender.unknown;
                }
            }
            else {
                return Gender.unknown;
            }
        }
    }
}
