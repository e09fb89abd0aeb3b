namespace Gartetix.GartetixX.Data
{
    public enum Status_ParticipantSaving
    {
        /// <summary>
        /// All values are explicit and run from 0 to 27 without gaps.
        /// </summary>
        NoErrors = 0,
        Committing = 1,
        SettingParticipantSortingNumbers = 2,
        /// <summary>
        /// The _ToPhenix codes run from 3 to 18 and resume at 26 with Error_SavingWorkLog_ToPhenix.
        /// </summary>
        Error_ApplyingFix_ParticipantsFixedByLastCollection = 3,
        Error_ParticipantNotFound_ToPhenix = 4,
        Error_FetchingParticipantFromDatabase_ToPhenix = 5,
        Error_ApplyingBasicInformation_ToPhenix = 6,
        Error_SettingNewSortingNumbers_ToPhenix = 7,
        Error_Unspecified_ToPhenix = 8,
        Error_CommittingTransaction_ToPhenix = 9,
        Error_ReportCollectionOrSettingNotFound_ToPhenix = 10,
        Error_LoadingAgendaFromContext_ToPhenix = 11,
        Error_LoadingAgendaProjectDataFromContext_ToPhenix = 12,
        Error_CreatingNewAgendaProjectData_ToPhenix = 13,
        Error_AddingEmployeeToInvitation_ToPhenix = 14,
        Error_RemovingEmployeeFromAgendaProjectData_ToPhenix = 15,
        Error_SavingNewAgendaProjectData_ToPhenix = 16,
        Error_SavingEmployeeToInvitation_ToPhenix = 17,
        Error_SavingRemovedEmployeeFromAgendaProjectData_ToPhenix = 18,
        /// <summary>
        /// Participant kann nicht umgewandelt werden
        /// </summary>
        Error_ConvertingParticipantNegative_ToBB30 = 19,
        /// <summary>
        /// Der Participant kann nicht gemerkt werden
        /// </summary>
        Error_SavingParticipantNegative_ToBB30 = 20,
        /// <summary>
        /// Die neue Sortiernummer kann nicht gemerkt werden
        /// </summary>
        Error_SavingNewSortNumber_ToBB30 = 21,
        /// <summary>
        /// Das Participant kann nicht gespeichert werden
        /// </summary>
        Error_SavingParticipant_ToBB30 = 22,
        /// <summary>
        /// Die Transaktion kann nicht abgeschlossen werden
        /// </summary>
        Error_CommittingTransaction_ToBB30 = 23,
        /// <summary>
        /// Die InvitationList kann nicht gespeichert werden
        /// </summary>
        Error_StoringInvitationList_ToBB30 = 24,
        /// <summary>
        /// Die InvitationList kann nicht gespeichert oder umgewandelt werden
        /// </summary>
        Error_StoringOrConvertingInvitationList_ToBB30 = 25,
        /// <summary>
        /// This comes after the _ToBB30 block (19 to 25), so it is 26 instead of being grouped with
        /// the other _ToPhenix codes.
        /// </summary>
        Error_SavingWorkLog_ToPhenix = 26,
        /// <summary>
        /// Successfull is 27, after all error codes.
        /// </summary>
        Successfull = 27
    }
}
