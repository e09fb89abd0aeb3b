
/*
 * Marks used for responsibility, numbered 0 to 3, each with a LocalEnumDescription key equal to
 * its member name; ResponsibilitySignArrow at 0 is the default value.
 */
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Zuständigkeitsmerkmal für die ReportResponsibilityType.
    /// </summary>
    public enum ResponsibilitySign
    {
        [LocalEnumDescription("ResponsibilitySignArrow")]
        ResponsibilitySignArrow = 0,
        [LocalEnumDescription("ResponsibilitySignCheck")]
        ResponsibilitySignCheck = 1,
        [LocalEnumDescription("ResponsibilitySignAsterisk")]
        ResponsibilitySignAsterisk = 2,
        [LocalEnumDescription("ResponsibilitySignBold")]
        ResponsibilitySignBold = 3,
    }
}
