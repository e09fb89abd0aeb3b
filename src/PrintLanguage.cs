
/*
 * Print languages 0 to 3 with keyed descriptions; German is 0 and therefore the default.
 */
namespace Gartetix.GartetixX.Data;

public enum PrintLanguage
{
    [LocalEnumDescription("PrintLanguageGerman")]
    German = 0,
    [LocalEnumDescription("PrintLanguageEnglish")]
    English = 1,
    [LocalEnumDescription("PrintLanguageItalian")]
    Italian = 2,
    [LocalEnumDescription("PrintLanguageFrench")]
    French = 3
}
