// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Hängt alle Zuordnungen einer Person im Projekt (EmployeeProjectData) auf eine andere um,
    /// z. B. beim Zusammenführen doppelter Firmen (XControllerCleanDatabase).
    /// </summary>
    public static class XControllerSwitchAssignments
    {
        /// <summary>
        /// Tabellen und Spalten, die auf eine EmployeeProjectData verweisen (wie in XControllerFixes.FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData).
        /// </summary>
        private static readonly string[] _switchCommands =
        {
            "UPDATE EmployeeProjectDataEmployeeProjectDataGroups SET EmployeeProjectData_EmployeeProjectDataID = {0} WHERE EmployeeProjectData_EmployeeProjectDataID = {1}",
            "UPDATE InvolvedEntities SET EmployeeProjectDataID = {0} WHERE EmployeeProjectDataID = {1}",
            "UPDATE ParticipantMailingItems SET EmployeeProjectDataID = {0} WHERE EmployeeProjectDataID = {1}",
            "UPDATE ParticipantMailingItems SET SubstituteEmployeeProjectDataID = {0} WHERE SubstituteEmployeeProjectDataID = {1}",
            "UPDATE Reports SET MeetingLeaderID = {0} WHERE MeetingLeaderID = {1}",
            "UPDATE Reports SET AuthorID = {0} WHERE AuthorID = {1}",
            "UPDATE Reports SET ITSentByID = {0} WHERE ITSentByID = {1}",
            "UPDATE Reports SET ITAuthorID = {0} WHERE ITAuthorID = {1}",
            "UPDATE Reports SET ITReleasedByID = {0} WHERE ITReleasedByID = {1}"
        };

        /// <summary>
        /// Setzt alle Verweise von aSourceEmployeeProjectDataId auf aTargetEmployeeProjectDataId um.
        /// </summary>
        /// <param name="aEnvironment">Aktuelle Arbeitsumgebung</param>
        /// <param name="aSourceEmployeeProjectDataId">bisher zugeordnete Person im Projekt</param>
        /// <param name="aTargetEmployeeProjectDataId">neu zuzuordnende Person im Projekt</param>
        /// <param name="aContext">Datenbankkontext</param>
        /// <param name="aUseOwnTransaction">true: die Änderungen in einer eigenen Transaktion ausführen</param>
        /// <param name="aErrorMessages">Fehlermeldungen der nicht ausführbaren Änderungen, sonst leer</param>
        public static void SwitchAssignments(CurrentUserEnvironment aEnvironment, int aSourceEmployeeProjectDataId, int aTargetEmployeeProjectDataId, Entities aContext, bool aUseOwnTransaction, out string aErrorMessages)
        {
            aErrorMessages = string.Empty;
            if (aSourceEmployeeProjectDataId == aTargetEmployeeProjectDataId)
            {
                return;
            }

            List<string> lErrors = new List<string>();
            bool lTransactionFinished = false;
            DbContextTransaction lTransaction = aUseOwnTransaction ? aContext.Database.BeginTransaction() : null;
            try
            {
                foreach (string lCommand in _switchCommands)
                {
                    try
                    {
                        aContext.Database.ExecuteSqlCommand(lCommand, aTargetEmployeeProjectDataId, aSourceEmployeeProjectDataId);
                    }
                    catch (Exception ex)
                    {
                        lErrors.Add(string.Format("{0}: {1}", lCommand, ex.Message));
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSwitchAssignments.SwitchAssignments", string.Format("Could not switch EmployeeProjectData {0} to {1}: {2}", aSourceEmployeeProjectDataId, aTargetEmployeeProjectDataId, lCommand), ex);
                    }
                }

                if (lTransaction != null)
                {
                    lTransactionFinished = true;
                    if (lErrors.Count == 0)
                    {
                        lTransaction.Commit();
                    }
                    else
                    {
                        lTransaction.Rollback();
                    }
                }
            }
            catch (Exception ex)
            {
                lErrors.Add(ex.Message);
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSwitchAssignments.SwitchAssignments", string.Format("Error while switching EmployeeProjectData {0} to {1}.", aSourceEmployeeProjectDataId, aTargetEmployeeProjectDataId), ex);
                if (lTransaction != null && !lTransactionFinished)
                {
                    lTransaction.Rollback();
                }
            }
            finally
            {
                lTransaction?.Dispose();
            }

            aErrorMessages = string.Join(Environment.NewLine, lErrors);
        }
    }
}
