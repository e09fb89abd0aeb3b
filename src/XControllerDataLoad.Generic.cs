/*
 * Provides two data helpers on the shared XControllerDataLoad class. One filters a list of
 * attributes by data type and the other loads an entity's attribute values through the Entity
 * Framework context. Both report success as a bool and log any exception through the caller's
 * CurrentUserEnvironment instead of rethrowing. Each also gives the caller a list in its out
 * parameter, which may be empty on failure, so callers can check the bool and still iterate
 * without a null check. The loader never writes through the context, and the filter never modifies
 * its input list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gartetix.GartetixX.Log;
using System.Data.Entity;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerDataLoad
    {
        #region Attribute

        /// <summary>
        /// Builds a new list holding only attributes whose AttributeDataType has its keep flag set;
        /// all flags default to true. The output is grouped by type in the fixed order of the
        /// checks below (FixedList, EditableList, String, Memo, Int64, Float, Boolean, DateTime,
        /// Rtf, Pair, Incremental), and each group keeps its input order. For example, input
        /// [String A, FixedList B, String C] with all flags true gives [B, A, C]. With
        /// aKeepType_String false it gives [B]. An attribute whose type is none of these eleven is
        /// dropped.
        /// </summary>
        public static bool RemoveTypesFromAttributeList(CurrentUserEnvironment aEnvironment, List<Attribute> aAttributes,
            out List<Attribute> aPreparedAttributes, bool aKeepType_FixedList = true, bool aKeepType_EditableList = true,
            bool aKeepType_String = true, bool aKeepType_Memo = true, bool aKeepType_Int64 = true, bool aKeepType_Float = true,
            bool aKeepType_Boolean = true, bool aKeepType_DateTime = true, bool aKeepType_Rtf = true, bool KeepType_Pair = true,
            bool KeepType_Incremental = true)
        {
            bool ret = true;
            // Assigned before the try so the out list is non-null on every return, including the
            // failure path.
            aPreparedAttributes = new List<Attribute>();

            try
            {
                // An empty input skips all checks and returns true with an empty list. A null
                // input throws here, so the call logs and returns false.
                if (aAttributes.Any())
                {
                    // FixedList
                    if (aKeepType_FixedList == true)
                    {
                        // Each block makes its own pass over the input, so an attribute listed
                        // twice appears twice in the output.
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.FixedList) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.FixedList));
                        }
                    }

                    // EditableList
                    if (aKeepType_EditableList == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.EditableList) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.EditableList));
                        }
                    }

                    // String
                    if (aKeepType_String == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.String) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.String));
                        }
                    }

                    // Memo
                    if (aKeepType_Memo == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.Memo) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.Memo));
                        }
                    }

                    // Int64
                    if (aKeepType_Int64 == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.Int64) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.Int64));
                        }
                    }

                    // Float
                    if (aKeepType_Float == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.Float) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.Float));
                        }
                    }

                    // Boolean
                    if (aKeepType_Boolean == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.Boolean) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.Boolean));
                        }
                    }

                    // DateTime
                    if (aKeepType_DateTime == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.DateTime) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.DateTime));
                        }
                    }

                    // RTF
                    if (aKeepType_Rtf == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.Rtf) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.Rtf));
                        }
                    }

                    // Pair
                    if (KeepType_Pair == true)
                    {
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.Pair) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.Pair));
                        }
                    }

                    // Incremental
                    if (KeepType_Incremental == true)
                    {
                        // Incremental is the last group, so attributes of this type always end up
                        // at the tail of the prepared list.
                        if (aAttributes.Any(s => s.AttributeDataType == AttributeDataType.Incremental) == true)
                        {
                            aPreparedAttributes.AddRange(aAttributes.Where(s => s.AttributeDataType == AttributeDataType.Incremental));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The log source is built from the reflected class name and method name. If an
                // exception occurs partway through, the out list keeps any groups already added
                // before the failure.
                aEnvironment.Log(ErrorLogLevel.Error,
                    MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name,
                    "Error while filtering AttributeList", ex);
                // Only false tells the caller the filter did not finish. The out list alone may
                // look like a valid, shorter result.
                ret = false;
            }
            return ret;
        }

        #endregion

        #region AttributeValue

        /// <summary>
        /// Loads the attribute values attached to one entity, choosing the table by aType. Each
        /// case eagerly includes the value's Attribute and that attribute's AttributeOptions.
        /// Results are sorted by Attribute.AttributeShort in the query and then cast element by
        /// element to the common AttributeValue type. The query runs at ToList, so the returned
        /// list is materialised and does not depend on further enumeration of the context.
        /// </summary>
        public static bool LoadAssignedAttributeValuesForEntity(CurrentUserEnvironment aEnvironment, Entities aContext,
            AttributeValueCollectionType aType, int aEntityId, int? aProjectId, out List<AttributeValue> aValues)
        {
            bool ret = true;
            // Stays null until a case succeeds; the catch block below relies on this to know
            // whether to substitute an empty list.
            aValues = null;

            try
            {
                // A null context is not an early return but a thrown exception, so it goes through
                // the same logging and false result as a query failure.
                if (aContext != null)
                {
                    switch (aType)
                    {
                        case AttributeValueCollectionType.Folder:
                            // Every non-company, non-employee case has the same shape and differs
                            // only in the entity set and the foreign-key column compared with
                            // aEntityId. A new collection type needs its own case here, or it
                            // falls to the default and fails.
                            aValues = aContext.FolderAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.FolderID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.Project:
                            aValues = aContext.ProjectAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.ProjectID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.Image:
                            aValues = aContext.ImageAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.ImageID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.Plan:
                            aValues = aContext.PlanAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.PlanID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.ReportCollection:
                            aValues = aContext.ReportCollectionAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.ReportCollectionID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.ImageCollection:
                            aValues = aContext.ImageCollectionAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.ImageCollectionID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.PlanCollection:
                            aValues = aContext.PlanCollectionAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.PlanCollectionID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.Company:
                            // Only the presence of aProjectId matters: its value is never used in
                            // the filter. When it is set, aEntityId is read as a
                            // CompanyProjectDataID rather than a CompanyID.
                            if (aProjectId != null) // Get all Attributes of the CompanyProject instead of the more general Attributes.
                            {
                                // Example: aProjectId = 5 and aEntityId = 12 return the rows whose
                                // CompanyProjectDataID is 12, whatever their project.
                                aValues = aContext.CompanyAttributeValues
                                    .Include(s => s.Attribute.AttributeOptions)
                                    .Where(s => s.CompanyProjectDataID == aEntityId)
                                    .OrderBy(s => s.Attribute.AttributeShort)
                                    .ToList()
                                    .ConvertAll(x => (AttributeValue)x);
                            }
                            else
                            {
                                // Without a project, aEntityId is matched against CompanyID, so
                                // the same number selects different rows depending on whether
                                // aProjectId is null.
                                aValues = aContext.CompanyAttributeValues
                                    .Include(s => s.Attribute.AttributeOptions)
                                    .Where(s => s.CompanyID == aEntityId)
                                    .OrderBy(s => s.Attribute.AttributeShort)
                                    .ToList()
                                    .ConvertAll(x => (AttributeValue)x);
                            }

                            break;
                        case AttributeValueCollectionType.Employee:
                            // Same switch as for companies: a non-null aProjectId makes aEntityId
                            // an EmployeeProjectDataID, otherwise an EmployeeID.
                            if (aProjectId != null)
                            {
                                aValues = aContext.EmployeeAttributeValues
                                    .Include(s => s.Attribute.AttributeOptions)
                                    .Where(s => s.EmployeeProjectDataID == aEntityId)
                                    .OrderBy(s => s.Attribute.AttributeShort)
                                    .ToList()
                                    .ConvertAll(x => (AttributeValue)x);
                            }
                            else
                            {
                                aValues = aContext.EmployeeAttributeValues
                                    .Include(s => s.Attribute.AttributeOptions)
                                    .Where(s => s.EmployeeID == aEntityId)
                                    .OrderBy(s => s.Attribute.AttributeShort)
                                    .ToList()
                                    .ConvertAll(x => (AttributeValue)x);
                            }

                            break;
                        case AttributeValueCollectionType.QRCode:
                            aValues = aContext.QRCodeAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.QRCodeID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.Report:
                            aValues = aContext.ReportAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.ReportID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.ReportItem:
                            aValues = aContext.ReportItemAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.ReportItemID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.Marker:
                            aValues = aContext.MarkerAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.MarkerID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        case AttributeValueCollectionType.TaskItem:
                            aValues = aContext.TaskItemAttributeValues
                                .Include(s => s.Attribute.AttributeOptions)
                                .Where(s => s.TaskItemID == aEntityId)
                                .OrderBy(s => s.Attribute.AttributeShort)
                                .ToList()
                                .ConvertAll(x => (AttributeValue)x);
                            break;
                        // Any enum value without its own case lands here and is reported as a
                        // failure rather than returning an empty list with success.
                        default:
                            throw new Exception("AttributeValues could not be loaded, TypeEnum reverted to default.");
                    }
                }
                else
                {
                    // Thrown so the catch below logs the null context with the type and ids and
                    // sets the empty-list fallback.
                    throw new Exception("Context was provided null, nothing loaded.");
                }
            }
            catch (Exception ex)
            {
                // The message records aType, aEntityId and aProjectId, with a missing project
                // written as NULL, so a failed load can be matched to its call.
                aEnvironment.Log(ErrorLogLevel.Error, MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name,
                    string.Format("Error while loading assigned AttributeValues for Type: {0} EntityId: {1} ProjectId: {2}",
                        aType, aEntityId, aProjectId != null ? aProjectId.Value.ToString() : "NULL"),
                    ex);
                ret = false;
                // Replaces a still-null result with an empty list, so callers never receive null
                // from this method, even after a failure.
                if (aValues == null)
                {
                    aValues = new List<AttributeValue>();
                }
            }
            // True means a query ran and aValues holds its rows, possibly none. False means
            // nothing usable was loaded.
            return ret;
        }
        #endregion
    }
}
