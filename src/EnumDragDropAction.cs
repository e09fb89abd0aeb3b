/*
 * Drag-and-drop outcomes, covering entries created from Outlook items and copies between entries.
 */
namespace Gartetix.GartetixX.Data
{
    public enum DragDropAction
    {
        /// <summary>
        /// As 0, this is the value of an unset DragDropAction.
        /// </summary>
        notValid,
        outlookCreateCompany,
        outlookCreateCompanyProjectData,
        outlookCreateEmployee,
        outlookCreateEmployeeProjectData,
        outlookAddManyEmployees,
        outlookAddManyEmployeeProjectDatas,
        copyACtoAP,
        copyACtoAC_Employee,
        copyAPtoAP_differenProject,
        copyAPtoAP_sameProject,
    }
}
