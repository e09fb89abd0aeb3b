namespace Gartetix.GartetixX.Data
{
    public enum ProtocolAdditionalObjectType
    {
        /// <summary>
        /// Zero, so an unset object type reads as None rather than CurrentElement.
        /// </summary>
        None                    = 0,
        CurrentElement          = 1,
        RequestValue            = 2,

        /// <summary>
        /// Values 3 and 4 both concern collection settings. The summary on SubElementIdIsValue
        /// applies only to 5.
        /// </summary>
        ReportCollectionSetting = 3,
        ReportWithCollectionSetting = 4,

        /// <summary>
        /// In this case the SubElementId is not the id for 
        /// an existing control, but the value to be used.
        /// 
        /// Internal used to determine the correct value +/-
        /// the value from the ReportItemControl, for e.g. the 
        /// report- or reportItemId in the case that the ProtocolElem  
        /// is already have been handled by previous handlers
        /// </summary>
        SubElementIdIsValue     = 5   
    }
}
