/*
 * Produces the next letter-suffix code for a new child report item, such as "a", "b" and so on
 * after a dot. GenerateSubItemCode finds the highest existing child code and passes it to
 * IncreaseReportItemCode, which bumps the trailing letters with carry like a base-26 counter. When
 * every letter after the dot is already 'z', IncreaseSubReportItemCodeLength first lengthens every
 * child code in the parent's root tree by one leading 'a' and saves. This keeps the older codes
 * ordered ahead of the new, longer one.
 */
using System;
using System.Linq;

using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public partial class ReportItem : global::Gartetix.GartetixX.Data.ModelBase, IUsableByPropertyGrid
    {
        public static string GenerateSubItemCode(CurrentUserEnvironment aEnvironment, int aParentReportItemId, Entities aContext)
        {
            try
            {
                var lResult = "";

                var lParentReportItemCode = ReportItem.GetCurrentLastSubReportItemCode(aParentReportItemId, aContext);

                // With no last child code, the parent gets its first child: the parent's code plus
                // ".a".
                if (string.IsNullOrEmpty(lParentReportItemCode))
                {
                    lResult = ReportItem.GetReportItemCode(aParentReportItemId, aContext) + ".a";
                }
                else if (!lParentReportItemCode.Contains('.'))
                {
                    // A last code without a dot cannot be incremented, so the children are
                    // reloaded. Only dotted codes are kept, sorted so that Last() is the highest.
                    var lSubReportItemsList = aContext.ReportItems.AsNoTracking().Where(s => s.ParentReportItemID == aParentReportItemId).ToList();
                    lSubReportItemsList = lSubReportItemsList.Where(s => s.ReportItemCode.Contains('.')).OrderBy(s => s.ReportItemCode).ToList();

                    if (lSubReportItemsList != null && lSubReportItemsList.Any())
                    {
                        if (lSubReportItemsList.Any(s => s.ReportItemCode.Contains('.')))
                        {
                            lResult = ReportItem.IncreaseReportItemCode(aEnvironment, lSubReportItemsList.Last().ReportItemCode, aParentReportItemId, aContext);
                            return lResult;
                        }
                    }

                    // Reached when no child has a dotted code, so numbering starts again at "a".
                    lResult = ReportItem.GetReportItemCode(aParentReportItemId, aContext) + ".a";
                }
                else
                {
                    lResult = ReportItem.IncreaseReportItemCode(aEnvironment, lParentReportItemCode, aParentReportItemId, aContext);
                }

                return lResult;
            }
            catch (Exception ex)
            {
                // Failures are logged and an empty code is returned instead of throwing.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Emergency, "ReportItem.GenerateSubItemCode", "Error while generating subitem-code for item: " + aParentReportItemId.ToString(), ex);
                return "";
            }
        }

        public static string IncreaseReportItemCode(CurrentUserEnvironment aEnvironment, string aOldReportItemCode, int aParentItemID, Entities aContext)
        {
            var lOldVersion = aOldReportItemCode.ToList();
            var lAllChars = "abcdefghijklmnopqrstuvwxyz".ToList();

            // Walks from the right end. For example, "1.az" becomes "1.ba": the 'z' wraps to 'a',
            // then the 'a' to its left becomes 'b'.
            for (var i = lOldVersion.Count - 1; i >= 0; i--)
            {
                // A 'z' wraps to 'a' and carries into the next character to the left.
                if (lOldVersion[i] == lAllChars.Last())
                {
                    lOldVersion[i] = lAllChars.First();
                    continue;
                }

                // The carry reached the dot, so every suffix letter was 'z'. For "1.z", the
                // siblings are first widened to "1.aa".."1.az", and then inserting 'b' gives
                // "1.ba", which sorts after them.
                if (lOldVersion[i] == '.')
                {
                    _ = ReportItem.IncreaseSubReportItemCodeLength(aEnvironment, aParentItemID, aContext);
                    lOldVersion.Insert(i + 1, 'b');
                    break;
                }

                lOldVersion[i] = lAllChars[lAllChars.IndexOf(lOldVersion[i]) + 1];
                break;
            }

            return new string(lOldVersion.ToArray());
        }

        public static bool IncreaseSubReportItemCodeLength(CurrentUserEnvironment aEnvironment, int aParentItemID, Entities aContext)
        {
            // Change tracking is off during the bulk edit and restored in the finally block,
            // including on failure.
            var lOldAutodetect = aContext.Configuration.AutoDetectChangesEnabled;
            aContext.Configuration.AutoDetectChangesEnabled = false;
            try
            {
                var lParentItem = aContext.ReportItems.AsNoTracking().FirstOrDefault(s => s.ReportItemID == aParentItemID);
                // Widening covers the whole tree under the root, not only the parent's own
                // children.
                var lParentRootID = lParentItem.IsRoot ? lParentItem.ReportItemID : lParentItem.RootID.Value;

                // This query is not run here; it becomes a subquery of the next query.
                var lItemIDList = aContext.ReportItems.Where(s => s.ReportItemID == lParentRootID || s.RootID == lParentRootID).Select(s => s.ReportItemID);

                foreach (var lSubItem in aContext.ReportItems.Where(s => s.ParentReportItemID.HasValue && lItemIDList.Contains(s.ParentReportItemID.Value)).ToList())
                {
                    // Adds an 'a' directly after the last dot, so "1.b" becomes "1.ab".
                    lSubItem.ReportItemCode = lSubItem.ReportItemCode.Insert(lSubItem.ReportItemCode.LastIndexOf('.') + 1, "a");
                    lSubItem.LastModifiedDate = DateTime.Now;
                    lSubItem.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                }

                // With auto-detection off, this explicit call is what lets SaveChanges see the
                // edited codes.
                aContext.ChangeTracker.DetectChanges();
                aContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                // Returns false after logging; any edits not yet saved stay in the context.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Emergency, "ReportItem.IncreaseSubReportItemCodeLength", "Error while updating subreportitem code length for parent root: " + aParentItemID.ToString(), ex);
                return false;
            }
            finally
            {
                aContext.Configuration.AutoDetectChangesEnabled = lOldAutodetect;
            }
        }
    }
}
