
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum für die Anrede der Teilnehmer
    /// </summary>
    public enum SalutationForGartetix
    {
        /// <summary>
        /// Explicit values 0 to 3 keep each salutation's stored number unchanged if members are
        /// reordered or added.
        /// </summary>
        [LocalEnumDescription("SalutationForGartetix7_Nothing")]
        Nothing = 0,    //keine Anrede
        [LocalEnumDescription("SalutationForGartetix7_HrFr")]
        HrFr = 1,       //Hr./Fr.
        [LocalEnumDescription("SalutationForGartetix7_HerrFrau")]
        HerrFrau = 2,   //Herr/Frau
        [LocalEnumDescription("SalutationForGartetix7_MrMs")]
        MrMs = 3        //Mr./Ms.
    }
}
