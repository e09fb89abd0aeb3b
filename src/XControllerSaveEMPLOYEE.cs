/*
 * Writes new sorting numbers for EmployeeProjectData rows in one SaveChanges call, then records
 * the changed rows in the work log and the environment log.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Gartetix.GartetixX.Log;
using System.Data.Entity;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Class with direct DB context save functions
    /// </summary>
    public static partial class XControllerSave
    {
        /// <summary>
        /// aEmployeeSortings pairs an EmployeeProjectDataID (Item1) with its new SortingNumber
        /// (Item2). The method returns true, including for null or empty input; failures are logged
        /// and rethrown rather than turned into false.
        /// </summary>
        public static bool SaveEmployeeProjectDataSortingNumbers(CurrentUserEnvironment aEnvironment, List<Tuple<int, int>> aEmployeeSortings, Entities aContext)
        {
            bool result = true;
            if (aEmployeeSortings != null && aEmployeeSortings.Any())
            {
                try
                {
                    var lSortingChanges = new List<string>();
                    var lEmployeeProjectDataIds = aEmployeeSortings.Select(s => s.Item1).ToList();
                    // All requested rows are loaded in one query, and IDs that have no row are
                    // skipped without notice.
                    foreach (var emp in aContext.EmployeeProjectData.Where(s => lEmployeeProjectDataIds.Contains(s.EmployeeProjectDataID)).ToList())
                    {
                        // If an ID appears more than once, the first pair wins: (5,2),(5,9) sets
                        // row 5 to 2.
                        var lTuple = aEmployeeSortings.FirstOrDefault(s => s.Item1 == emp.EmployeeProjectDataID);
                        // Rows already at the requested number are left untouched and are not
                        // listed in the log.
                        if (emp != null && emp.SortingNumber != lTuple.Item2)
                        {
                            emp.SortingNumber = lTuple.Item2;
                            lSortingChanges.Add($"{emp.EmployeeShort} ID:{lTuple.Item1} NewSortingNumber: {lTuple.Item2}\n");
                        }
                    }
                    aContext.SaveChanges();
                    // Logging happens only when at least one number changed, and the environment
                    // log then lists every requested ID, not only the changed ones.
                    if (lSortingChanges.Any())
                    {
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Addressbook, WorkLogMethod.Edit, "EmployeeSortingNumbers were changed:\n" + string.Join("", lSortingChanges));
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveEmployeeProjectDataSortingNumbers", $"EmployeeProjectDatas with ID:{string.Join(",", aEmployeeSortings.Select(s => s.Item1))} changed");
                    }
                }
                catch (Exception)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveEmployeeProjectDataSortingNumbers", string.Format("Could not set new EmployeeProjectData SortingNumbers."));
                    throw;
                }
            }
            return result;
        }
    }
}
