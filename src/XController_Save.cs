/*
 * Refreshes one attribute value, together with its Attribute and AttributeOption, from the
 * database through an Entity Framework context, choosing the entity set by collection type. The
 * method first looks in the context's change tracker for an entity of that type with the given
 * key. If it finds one, it reloads that instance in place. Otherwise it queries the matching set
 * with both navigation properties eagerly loaded. After the switch it loads or reloads the two
 * related entities, and it reports the outcome through both the bool return value and the status
 * out parameter, logging each failure through the caller's environment.
 */
using System;
using System.Linq;
using System.Data.Entity;
using Gartetix.GartetixX.Log;
namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Returns true with aAttributeValue set when the row was found and refreshed. It returns
        /// false with Error_AttributeNotFound when no entity matches the type and id, and false
        /// with Error_FetchingAttributeFromDatabase when any step throws. Because tracked entities
        /// are reloaded in place, a caller holding a reference to the same tracked instance from
        /// aContext sees the database values afterwards. Any unsaved edits to that instance are
        /// lost.
        /// </summary>
        public static bool RefreshAttributeValueFromContext(CurrentUserEnvironment aEnvironment, int aAttributeValueId, AttributeValueCollectionType aType, Entities aContext, out AttributeValue aAttributeValue, out Status_AttributeSaving aStatus)
        {
            // Both out parameters are assigned before the try block so that every return path,
            // including the catch, leaves them defined; the status defaults to success and is
            // overwritten only on failure.
            aStatus = Status_AttributeSaving.NoErrors;
            aAttributeValue = null;

            try
            {
                // Each case repeats one pattern against its own entity set and key property. An
                // aType that matches no case leaves aAttributeValue null, so it ends in the
                // not-found branch below rather than throwing.
                switch (aType)
                {
                    case AttributeValueCollectionType.Folder:
                        // Entries<T>() enumerates only entities already tracked by this context
                        // and sends no query. Looking here first lets the method refresh the
                        // instance other code may already hold, instead of materialising a second
                        // copy.
                        if (aContext.ChangeTracker.Entries<FolderAttributeValue>().Any(s => (s.Entity.FolderAttributeValueID == aAttributeValueId)))
                        {
                            // Entity cannot be null here, because Any just matched the same
                            // predicate over the same tracked entries; the tracker is simply
                            // enumerated twice.
                            aAttributeValue = aContext.ChangeTracker.Entries<FolderAttributeValue>().FirstOrDefault(s => (s.Entity.FolderAttributeValueID == aAttributeValueId)).Entity;
                        }
                        // Still null means the entity was not tracked, so it has to come from the
                        // database.
                        if (aAttributeValue == null)
                        {
                            // Include pulls Attribute and AttributeOption in the same query.
                            // FirstOrDefault yields null when no row has this id, which later
                            // becomes Error_AttributeNotFound. Under default tracking the loaded
                            // entity is attached to aContext.
                            aAttributeValue = aContext.FolderAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => (s.FolderAttributeValueID == aAttributeValueId));
                        }
                        else
                        {
                            // Reload overwrites the tracked entity's scalar values with the
                            // current database row. It does not refresh the related entities,
                            // which is why Attribute and AttributeOption are handled separately
                            // after the switch.
                            aContext.Entry((FolderAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    // Same lookup as Folder, keyed on ProjectAttributeValueID; the cast in the
                    // Reload call relies on the tracked entity being a ProjectAttributeValue,
                    // which the Entries<ProjectAttributeValue>() filter guarantees.
                    case AttributeValueCollectionType.Project:
                        if (aContext.ChangeTracker.Entries<ProjectAttributeValue>().Any(s => (s.Entity.ProjectAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<ProjectAttributeValue>().FirstOrDefault(s => (s.Entity.ProjectAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.ProjectAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.ProjectAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((ProjectAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    // Image and ImageCollection are separate sets with separate key properties, so
                    // the same numeric id can refer to different rows depending on aType.
                    case AttributeValueCollectionType.Image:
                        if (aContext.ChangeTracker.Entries<ImageAttributeValue>().Any(s => (s.Entity.ImageAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<ImageAttributeValue>().FirstOrDefault(s => (s.Entity.ImageAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.ImageAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.ImageAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((ImageAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    case AttributeValueCollectionType.Plan:
                        if (aContext.ChangeTracker.Entries<PlanAttributeValue>().Any(s => (s.Entity.PlanAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<PlanAttributeValue>().FirstOrDefault(s => (s.Entity.PlanAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.PlanAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.PlanAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((PlanAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    // ReportCollection, Report and ReportItem each use their own set and key, so
                    // passing the wrong type for an id either finds nothing or refreshes an
                    // unrelated row.
                    case AttributeValueCollectionType.ReportCollection:
                        if (aContext.ChangeTracker.Entries<ReportCollectionAttributeValue>().Any(s => (s.Entity.ReportCollectionAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<ReportCollectionAttributeValue>().FirstOrDefault(s => (s.Entity.ReportCollectionAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.ReportCollectionAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.ReportCollectionAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((ReportCollectionAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    case AttributeValueCollectionType.ImageCollection:
                        if (aContext.ChangeTracker.Entries<ImageCollectionAttributeValue>().Any(s => (s.Entity.ImageCollectionAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<ImageCollectionAttributeValue>().FirstOrDefault(s => (s.Entity.ImageCollectionAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.ImageCollectionAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.ImageCollectionAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((ImageCollectionAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    case AttributeValueCollectionType.PlanCollection:
                        if (aContext.ChangeTracker.Entries<PlanCollectionAttributeValue>().Any(s => (s.Entity.PlanCollectionAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<PlanCollectionAttributeValue>().FirstOrDefault(s => (s.Entity.PlanCollectionAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.PlanCollectionAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.PlanCollectionAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((PlanCollectionAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    // Company lookup, keyed on CompanyAttributeValueID, follows the same
                    // tracker-then-query order as the other cases.
                    case AttributeValueCollectionType.Company:
                        if (aContext.ChangeTracker.Entries<CompanyAttributeValue>().Any(s => (s.Entity.CompanyAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<CompanyAttributeValue>().FirstOrDefault(s => (s.Entity.CompanyAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.CompanyAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.CompanyAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((CompanyAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    // Employee lookup, keyed on EmployeeAttributeValueID, follows the same
                    // tracker-then-query order as the other cases.
                    case AttributeValueCollectionType.Employee:
                        if (aContext.ChangeTracker.Entries<EmployeeAttributeValue>().Any(s => (s.Entity.EmployeeAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<EmployeeAttributeValue>().FirstOrDefault(s => (s.Entity.EmployeeAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.EmployeeAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.EmployeeAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((EmployeeAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    // QRCode lookup, keyed on QRCodeAttributeValueID, follows the same
                    // tracker-then-query order as the other cases.
                    case AttributeValueCollectionType.QRCode:
                        if (aContext.ChangeTracker.Entries<QRCodeAttributeValue>().Any(s => (s.Entity.QRCodeAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<QRCodeAttributeValue>().FirstOrDefault(s => (s.Entity.QRCodeAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.QRCodeAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.QRCodeAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((QRCodeAttributeValue)aAttributeValue).Reload();
                        }

                        break;

                    case AttributeValueCollectionType.Report:
                        if (aContext.ChangeTracker.Entries<ReportAttributeValue>().Any(s => (s.Entity.ReportAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<ReportAttributeValue>().FirstOrDefault(s => (s.Entity.ReportAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.ReportAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.ReportAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((ReportAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    case AttributeValueCollectionType.ReportItem:
                        if (aContext.ChangeTracker.Entries<ReportItemAttributeValue>().Any(s => (s.Entity.ReportItemAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<ReportItemAttributeValue>().FirstOrDefault(s => (s.Entity.ReportItemAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.ReportItemAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.ReportItemAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((ReportItemAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    // Marker lookup, keyed on MarkerAttributeValueID, follows the same
                    // tracker-then-query order as the other cases.
                    case AttributeValueCollectionType.Marker:
                        if (aContext.ChangeTracker.Entries<MarkerAttributeValue>().Any(s => (s.Entity.MarkerAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<MarkerAttributeValue>().FirstOrDefault(s => (s.Entity.MarkerAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.MarkerAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.MarkerAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((MarkerAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                    // TaskItem is the last listed type; any other enum value skips the whole
                    // switch.
                    case AttributeValueCollectionType.TaskItem:
                        if (aContext.ChangeTracker.Entries<TaskItemAttributeValue>().Any(s => (s.Entity.TaskItemAttributeValueID == aAttributeValueId)))
                        {
                            aAttributeValue = aContext.ChangeTracker.Entries<TaskItemAttributeValue>().FirstOrDefault(s => (s.Entity.TaskItemAttributeValueID == aAttributeValueId)).Entity;
                        }
                        if (aAttributeValue == null)
                        {
                            aAttributeValue = aContext.TaskItemAttributeValues.Include(s => s.Attribute).Include(s => s.AttributeOption).FirstOrDefault(s => s.TaskItemAttributeValueID == aAttributeValueId);
                        }
                        else
                        {
                            aContext.Entry((TaskItemAttributeValue)aAttributeValue).Reload();
                        }

                        break;
                }
                // Covers both a missing row and an aType without a case, and both are reported
                // with the same status and message.
                if (aAttributeValue == null)
                {
                    aStatus = Status_AttributeSaving.Error_AttributeNotFound;
                    // The message carries the id and type so the failing lookup can be identified.
                    // No exception object is passed because nothing was thrown.
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshAttributeValueFromContext", string.Format("No AttributeValue with AttributeValueID {0} found for Type {1}. ", aAttributeValueId, aType), null);
                    return false;
                }

                // A reloaded tracked entity may still lack its Attribute navigation if it was
                // never loaded in this context, whereas an entity freshly queried above already
                // has it through Include.
                if (aAttributeValue.Attribute == null)
                {

                    // Reference(...).Load() queries the related Attribute using the entity's
                    // current foreign key. If no matching row exists, the navigation remains null.
                    aContext.Entry(aAttributeValue).Reference(p => p.Attribute).Load();
                }
                else
                {
                    // When Attribute is already present, only its scalar values are refreshed from
                    // the database. This keeps a shared Attribute instance current for every value
                    // that points at it.
                    aContext.Entry(aAttributeValue.Attribute).Reload();
                }

                // AttributeOption gets the same load-or-reload treatment as Attribute. For
                // example, an entity fetched with Include whose option row exists arrives non-null
                // and goes to the Reload branch, so that row is read a second time.
                if (aAttributeValue.AttributeOption == null)
                {
                    // Load leaves AttributeOption null when the value has no option or the
                    // referenced row is missing. Callers must therefore accept a null
                    // AttributeOption on success.
                    aContext.Entry(aAttributeValue).Reference(p => p.AttributeOption).Load();
                }
                else
                {
                    // Refreshes the option's own columns; any unsaved edits made to that option
                    // through this context are discarded.
                    aContext.Entry(aAttributeValue.AttributeOption).Reload();
                }
            }
            catch (Exception e)
            {
                // Any exception from the queries, the Reload calls, the Load calls or the casts
                // lands here. It is reported with a status distinct from not-found so callers can
                // tell a lookup miss from a database or context failure.
                aStatus = Status_AttributeSaving.Error_FetchingAttributeFromDatabase;
                // Unlike the not-found branch, the caught exception is passed along so the log
                // keeps its details.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshAttributeValueFromContext", string.Format("Error while fetching and refreshing AttributeValueID {0} for Type {1}. ", aAttributeValueId, aType), e);
                // aAttributeValue may already hold a partly refreshed entity when the exception is
                // thrown after the switch. Callers should trust the return value, not a non-null
                // out value.
                return false;
            }

            // Reached only when the entity was found and both navigation steps completed without
            // throwing; aStatus is still NoErrors here.
            return true;
        }
    }
}
