/*
 * Integration tests for attributes, run against a database shared by all tests. Each test builds
 * rows through Graph, NewAttribute and Store.Context(), then acts through XControllerSave,
 * XControllerDataLoad, Attribute, MandatoryAttributes or an entity's InheritAttributeValues.
 * Setup, action and checks mostly use separate contexts, so assertions read what was written to
 * the database rather than objects tracked in memory. Only the mandatory-attribute test removes
 * its data afterwards; the others leave their rows, and Graph.Unique names and fresh graphs keep
 * their lookups unambiguous.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.Log;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Merkmale: Werte speichern, Merkmale und Optionen anlegen, zuweisbare Merkmale laden, Werte im Baum vererben
    public class AttributeTests
    {
        // Legt ein Merkmal an, wie es die Verwaltung der Hauptanwendung speichert
        private static Attribute NewAttribute(Entities aContext, AttributeDataType aType, int? aProjectId = null, Action<Attribute> aSetup = null)
        {
            // Graph.Unique gives every attribute distinct short and long names, so later lookups
            // by AttributeShort, such as the Single query in the disconnect test, find exactly one
            // row. Both timestamps are set here so that callers never need to fill them in.
            var lAttribute = new Attribute { AttributeShort = Graph.Unique("M"), AttributeLong = Graph.Unique("Merkmal "), AttributeDataType = aType,
                                             ProjectID = aProjectId, CreationDate = DateTime.Now, LastModifiedDate = DateTime.Now };
            // The setup action runs before Add and SaveChanges, so flags such as IsProject,
            // IsMandatory or DefaultValue are stored with the insert. A null action is skipped.
            aSetup?.Invoke(lAttribute);
            aContext.Attributes.Add(lAttribute);
            // Saving here assigns AttributeID, which every caller reads right after the helper
            // returns.
            aContext.SaveChanges();
            return lAttribute;
        }

        /// <summary>
        /// An add and a delete for one report item are queued together and saved in a single call.
        /// Both changes must reach the table, and each must leave its own report item log entry.
        /// </summary>
        [Fact]
        public void SaveUnsavedAttributeValueChanges_AddsAndDeletesItemValues_WithItemLogs()
        {
            var lGraph = Graph.NewReportItem();
            int lOldId, lAttributeId;
            using (var lContext = Store.Context())
            {
                // The attribute is flagged for report items, the collection type that the queued
                // changes use below.
                var lAttribute = NewAttribute(lContext, AttributeDataType.String, null, a => a.IsReportItem = true);
                lAttributeId = lAttribute.AttributeID;
                var lOld = new ReportItemAttributeValue { ReportItemID = lGraph.ReportItemID, AttributeID = lAttributeId, Value = "alt", CreationDate = DateTime.Now };
                lContext.ReportItemAttributeValues.Add(lOld);
                lContext.SaveChanges();
                // The generated key is read after SaveChanges because AddDeletedAttributeValue
                // identifies the value to remove by its ID.
                lOldId = lOld.ReportItemAttributeValueID;
            }

            // AttributeType and EntityId are the only link between the queued changes and the
            // report item.
            var lChanges = new UnsavedChanges_AttributeValues { AttributeType = AttributeValueCollectionType.ReportItem, EntityId = lGraph.ReportItemID };
            // The new value carries no ReportItemID. The read-back below finds it by ReportItemID,
            // so the save has to take the owner from EntityId.
            lChanges.AddNewAttributeValue(new ReportItemAttributeValue { AttributeID = lAttributeId, Value = "neu" });
            lChanges.AddDeletedAttributeValue(lOldId);
            using (var lContext = Store.Context())
            {
                Assert.True(XControllerSave.SaveUnsavedAttributeValueChanges(lGraph.Environment, lChanges, lContext, WorkLogModule.ReportItem, out Status_AttributeSaving lStatus));
                Assert.Equal(Status_AttributeSaving.Successfull, lStatus);
            }
            using (var lContext = Store.Context())
            {
                var lValues = lContext.ReportItemAttributeValues.Where(v => v.ReportItemID == lGraph.ReportItemID).ToList();
                // Exactly one value, "neu", must remain: the delete removed "alt" and the add
                // inserted a single row.
                Assert.Equal(new[] { "neu" }, lValues.Select(v => v.Value));
                var lLogs = lContext.ReportItemLogs.Where(l => l.ReportItemID == lGraph.ReportItemID).ToList();
                // The logs are matched by method and by the end of the serialized change, which
                // must end in "#" followed by the value.
                Assert.Contains(lLogs, l => l.MethodName == EntityLogging.LogMethod.CreateNew && l.ChangeToEntity.EndsWith("#neu"));
                Assert.Contains(lLogs, l => l.MethodName == EntityLogging.LogMethod.Delete && l.ChangeFromEntity.EndsWith("#alt"));
            }
        }

        /// <summary>
        /// Three refusals are covered: a date that cannot be parsed, an option taken from a
        /// different attribute, and an attribute ID that does not exist.
        /// </summary>
        [Fact]
        public void AttributeValueChecks_EmptyAnInvalidDate_AndRefuseAnOptionOfAnotherAttribute()
        {
            var lGraph = Graph.NewProject();
            // The check still returns true for an unparsable date, but the normalized value in
            // lValue comes back as an empty string.
            Assert.True(AttributeValue.CheckIfValueIsValid(lGraph.Environment, AttributeDataType.DateTime, "31.02.kein Datum", null, out string lValue, out _));
            Assert.Equal(string.Empty, lValue);

            int lValueId, lForeignOptionId;
            using (var lContext = Store.Context())
            {
                var lList = NewAttribute(lContext, AttributeDataType.EditableList, null, a => a.IsProject = true);
                // A second list attribute only supplies an option that does not belong to lList.
                var lOther = NewAttribute(lContext, AttributeDataType.EditableList, null, a => a.IsProject = true);
                Assert.True(XControllerSave.AddAttributeOptionToAttribute(lGraph.Environment, lOther.AttributeID, "X", "Fremd", lContext, out AttributeOption lForeign, out _));
                lForeignOptionId = lForeign.AttributeOptionID;
                // The project value starts with an empty Value and no option, so any option
                // written later would show in the check below.
                var lProjectValue = new ProjectAttributeValue { ProjectID = lGraph.ProjectID, AttributeID = lList.AttributeID, Value = "", CreationDate = DateTime.Now };
                lContext.ProjectAttributeValues.Add(lProjectValue);
                lContext.SaveChanges();
                lValueId = lProjectValue.ProjectAttributeValueID;
            }

            var lChanges = new UnsavedChanges_AttributeValues { AttributeType = AttributeValueCollectionType.Project, EntityId = lGraph.ProjectID };
            // The modification points the lList value at the option of lOther.
            lChanges.AddModifiedAttributeValue(lValueId, null, lForeignOptionId);
            using (var lContext = Store.Context())
            {
                // The save must return false for the foreign option.
                Assert.False(XControllerSave.SaveUnsavedAttributeValueChanges(lGraph.Environment, lChanges, lContext, WorkLogModule.Project, out _));
            }
            using (var lContext = Store.Context())
            {
                // After the refused save, AttributeOptionID is still null, so nothing from the
                // rejected change set was stored.
                Assert.Null(lContext.ProjectAttributeValues.Find(lValueId).AttributeOptionID);
                // int.MaxValue serves as an ID that no attribute has, which must yield
                // Error_AttributeNotFound.
                Assert.False(XControllerSave.RefreshAttributeValueFromContext(lGraph.Environment, int.MaxValue, AttributeValueCollectionType.Project, lContext, out _, out Status_AttributeSaving lStatus));
                Assert.Equal(Status_AttributeSaving.Error_AttributeNotFound, lStatus);
            }
        }

        [Fact]
        public void AddAttributeOptionToAttribute_AddsTheOption_AndAttributeDeepCopyTakesItIntoAProject()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                var lAttribute = NewAttribute(lContext, AttributeDataType.EditableList, null, a => a.IsProject = true);
                // A positive AttributeOptionID shows that the option row was saved and received a
                // key.
                Assert.True(XControllerSave.AddAttributeOptionToAttribute(lGraph.Environment, lAttribute.AttributeID, "R", "Rot", lContext, out AttributeOption lOption, out Status_AttributeSaving lStatus));
                Assert.Equal(Status_AttributeSaving.Successfull, lStatus);
                Assert.True(lOption.AttributeOptionID > 0);
                // dieselbe Option ein zweites Mal: keine neue Zeile
                Assert.True(XControllerSave.AddAttributeOptionToAttribute(lGraph.Environment, lAttribute.AttributeID, "R", "Rot", lContext, out AttributeOption lSame, out _));
                // The repeated call with the same short and long text returns the existing
                // option's ID instead of a new one.
                Assert.Equal(lOption.AttributeOptionID, lSame.AttributeOptionID);

                // The deep copy is reloaded by its new ID. It must belong to the project, keep the
                // short name and carry the option "R".
                var lCopy = Attribute.AttributeDeepCopy(lGraph.Environment, lAttribute.AttributeID, lGraph.ProjectID, lContext);
                Assert.True(XControllerSave.RefreshAttributeFromContext(lGraph.Environment, lCopy.AttributeID, lContext, out Attribute lReloaded, out _));
                Assert.Equal(lGraph.ProjectID, lReloaded.ProjectID);
                Assert.Equal(lAttribute.AttributeShort, lReloaded.AttributeShort);
                Assert.Equal(new[] { "R" }, lReloaded.AttributeOptions.Select(o => o.AttributeOptionShort));
            }
        }

        [Fact]
        public void AttributeDefinitions_RefuseOptionsOnAStringAttribute_AndAnUnknownId()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                var lText = NewAttribute(lContext, AttributeDataType.String, null, a => a.IsProject = true);
                // A String attribute takes no options: the call returns false and, as the next
                // line checks, writes no option row.
                Assert.False(XControllerSave.AddAttributeOptionToAttribute(lGraph.Environment, lText.AttributeID, "R", "Rot", lContext, out _, out _));
                Assert.Empty(lContext.AttributeOptions.Where(o => o.AttributeID == lText.AttributeID).ToList());
                // The unknown-ID case is the same as for attribute values: int.MaxValue returns
                // false with Error_AttributeNotFound.
                Assert.False(XControllerSave.RefreshAttributeFromContext(lGraph.Environment, int.MaxValue, lContext, out _, out Status_AttributeSaving lStatus));
                Assert.Equal(Status_AttributeSaving.Error_AttributeNotFound, lStatus);
            }
        }

        /// <summary>
        /// A central attribute (ProjectID null) is used by a project value and by a QR code value.
        /// Disconnecting it must move both uses to a project-owned copy.
        /// </summary>
        [Fact]
        public void DisconnectAttribute_GivesEachUsingProjectItsOwnCopy()
        {
            var lGraph = Graph.NewProject();
            Attribute lCentral;
            QRCode lQRCode;
            using (var lContext = Store.Context())
            {
                lCentral = NewAttribute(lContext, AttributeDataType.String, null, a => { a.IsProject = true; a.DefaultValue = "d"; });
                lContext.ProjectAttributeValues.Add(new ProjectAttributeValue { ProjectID = lGraph.ProjectID, AttributeID = lCentral.AttributeID, Value = "wert", CreationDate = DateTime.Now });
                // The value is added through the QR code's navigation collection, so one
                // SaveChanges stores the code and its value together.
                lQRCode = new QRCode { ProjectID = lGraph.ProjectID, CreationDate = DateTime.Now };
                lQRCode.QRCodeAttributeValues.Add(new QRCodeAttributeValue { AttributeID = lCentral.AttributeID, Value = "qr", CreationDate = DateTime.Now });
                lContext.QRCodes.Add(lQRCode);
                lContext.SaveChanges();
            }

            // DisconnectAttribute takes no context, only the attribute and a user ID. Its out
            // message becomes the assertion text if it fails.
            Assert.True(Attribute.DisconnectAttribute(lCentral, lGraph.User.UserID, out string lMessage), lMessage);
            using (var lContext = Store.Context())
            {
                // Single requires exactly one attribute in the project with the central short
                // name, which the unique name guarantees unless a copy was made twice.
                var lCopy = lContext.Attributes.Single(a => a.ProjectID == lGraph.ProjectID && a.AttributeShort == lCentral.AttributeShort);
                Assert.True(lCopy.IsProject);
                Assert.Equal("d", lCopy.DefaultValue);
                // auch die Werte der QR-Codes gehören danach zur Kopie, am selben QR-Code
                var lQRValue = lContext.QRCodeAttributeValues.Single(v => v.Value == "qr" && v.QRCode.ProjectID == lGraph.ProjectID);
                Assert.Equal(lCopy.AttributeID, lQRValue.AttributeID);
                Assert.Equal(lQRCode.QRCodeID, lQRValue.QRCodeID);
            }
        }

        /// <summary>
        /// A mandatory attribute with a default value must give an existing project a value equal
        /// to that default.
        /// </summary>
        [Fact]
        public void CheckForMandatoryAttributes_GivesANewProjectTheMandatoryValue()
        {
            var lGraph = Graph.NewProject();
            int lAttributeId;
            using (var lContext = Store.Context())
            {
                // The default "Pflicht" is the value that the project must receive.
                lAttributeId = NewAttribute(lContext, AttributeDataType.String, null, a => { a.IsProject = true; a.IsMandatory = true; a.DefaultValue = "Pflicht"; }).AttributeID;
            }
            // try/finally removes the mandatory flag even when the assertion fails, because the
            // attribute would otherwise apply to every project in the database.
            try
            {
                using (var lContext = Store.Context())
                {
                    // The test does not call SaveChanges, and the check below uses a new context,
                    // so CheckForMandatoryAttributes must save the value itself.
                    MandatoryAttributes.CheckForMandatoryAttributes(lContext.Projects.Find(lGraph.ProjectID));
                }
                using (var lContext = Store.Context())
                {
                    Assert.Contains(lContext.ProjectAttributeValues.Where(v => v.ProjectID == lGraph.ProjectID).ToList(), v => v.AttributeID == lAttributeId && v.Value == "Pflicht");
                }
            }
            finally
            {
                // das Pflichtmerkmal gilt für alle Projekte der gemeinsamen Datenbank: wieder entfernen
                using (var lContext = Store.Context())
                {
                    // The attribute is soft-deleted through IsDeleted rather than removed from the
                    // table.
                    lContext.Attributes.Find(lAttributeId).IsDeleted = true;
                    lContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The assignable list for a project must contain central attributes with their options and
        /// the project's own attributes, but not another project's attributes. A Marker request
        /// must fail.
        /// </summary>
        [Fact]
        public void LoadAssignableAttributes_GivesCentralAndOwnProjectAttributes_AndTheFiltersDropTypes()
        {
            var lGraph = Graph.NewProject();
            // The second project exists only to own lForeign.
            var lOtherGraph = Graph.NewProject();
            Attribute lCentral, lOwn, lForeign, lMemo;
            using (var lContext = Store.Context())
            {
                lCentral = NewAttribute(lContext, AttributeDataType.EditableList, null, a => a.IsProject = true);
                XControllerSave.AddAttributeOptionToAttribute(lGraph.Environment, lCentral.AttributeID, "A", "Alpha", lContext, out _, out _);
                lOwn = NewAttribute(lContext, AttributeDataType.String, lGraph.ProjectID, a => a.IsProject = true);
                lForeign = NewAttribute(lContext, AttributeDataType.String, lOtherGraph.ProjectID, a => a.IsProject = true);
                // A Memo attribute is added so the type filter below has something to drop.
                lMemo = NewAttribute(lContext, AttributeDataType.Memo, lGraph.ProjectID, a => a.IsProject = true);
            }

            using (var lContext = Store.Context())
            {
                Assert.True(XControllerDataLoad.LoadAssignableAttributes(lGraph.Environment, lContext, AttributeValueCollectionType.Project, lGraph.ProjectID, out List<Attribute> lAttributes));
                Assert.Contains(lAttributes, a => a.AttributeID == lOwn.AttributeID);
                Assert.DoesNotContain(lAttributes, a => a.AttributeID == lForeign.AttributeID);
                // The central list attribute arrives with its single option "A" already loaded.
                Assert.Equal("A", lAttributes.Single(a => a.AttributeID == lCentral.AttributeID).AttributeOptions.Single().AttributeOptionShort);
                // The central attribute must come before the project's own attribute in the
                // returned list.
                Assert.True(lAttributes.IndexOf(lAttributes.Single(a => a.AttributeID == lCentral.AttributeID)) < lAttributes.IndexOf(lAttributes.Single(a => a.AttributeID == lOwn.AttributeID)));

                // With aKeepType_Memo false, the Memo attribute is dropped and the String
                // attribute stays.
                Assert.True(XControllerDataLoad.RemoveTypesFromAttributeList(lGraph.Environment, lAttributes, out List<Attribute> lWithoutMemo, aKeepType_Memo: false));
                Assert.DoesNotContain(lWithoutMemo, a => a.AttributeID == lMemo.AttributeID);
                Assert.Contains(lWithoutMemo, a => a.AttributeID == lOwn.AttributeID);

                // The same project ID requested as Marker type returns false.
                Assert.False(XControllerDataLoad.LoadAssignableAttributes(lGraph.Environment, lContext, AttributeValueCollectionType.Marker, lGraph.ProjectID, out _));
            }
        }

        /// <summary>
        /// Values loaded for a project must feed the collection that the property grid shows. The
        /// collection exposes one property per value and converts to a count.
        /// </summary>
        [Fact]
        public void LoadAssignedAttributeValuesForEntity_FillsTheCollectionShownInThePropertyGrid()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                var lB = NewAttribute(lContext, AttributeDataType.String, lGraph.ProjectID, a => { a.IsProject = true; a.AttributeLong = "B-Merkmal"; });
                // The long names are chosen so that "A-Merkmal" sorts before "B-Merkmal", although
                // B's value is inserted first.
                var lA = NewAttribute(lContext, AttributeDataType.Memo, lGraph.ProjectID, a => { a.IsProject = true; a.AttributeLong = "A-Merkmal"; });
                lContext.ProjectAttributeValues.Add(new ProjectAttributeValue { ProjectID = lGraph.ProjectID, AttributeID = lB.AttributeID, Value = "b", CreationDate = DateTime.Now });
                lContext.ProjectAttributeValues.Add(new ProjectAttributeValue { ProjectID = lGraph.ProjectID, AttributeID = lA.AttributeID, Value = "a", CreationDate = DateTime.Now });
                lContext.SaveChanges();
            }

            using (var lContext = Store.Context())
            {
                Assert.True(XControllerDataLoad.LoadAssignedAttributeValuesForEntity(lGraph.Environment, lContext, AttributeValueCollectionType.Project, lGraph.ProjectID, lGraph.ProjectID, out List<AttributeValue> lValues));
                Assert.Equal(2, lValues.Count);
                // Removing the Memo type leaves only the String value "b".
                Assert.True(XControllerDataLoad.RemoveTypesFromAttributeValueList(lGraph.Environment, lValues, out List<AttributeValue> lWithoutMemo, aKeepType_Memo: false));
                Assert.Equal(new[] { "b" }, lWithoutMemo.Select(v => v.Value));

                var lCollection = new AttributeValueCollection(lValues.Cast<ProjectAttributeValue>().ToList(), lGraph.ProjectID);
                // The collection lists "a" before "b", the reverse of the insert order.
                Assert.Equal(new[] { "a", "b" }, lCollection.Select(v => v.Value));
                // TypeDescriptor returns one property per value. Each DisplayName is the
                // attribute's AttributeComplete, and GetValue returns the value object itself.
                var lProperties = TypeDescriptor.GetProperties(lCollection);
                Assert.Equal(lCollection[0].Attribute.AttributeComplete, lProperties[0].DisplayName);
                Assert.Same(lCollection[1], lProperties[1].GetValue(lCollection));
                // The converter shows the number of values in parentheses, so two values give
                // "(2)".
                Assert.Equal("(2)", new AttributeValueCollectionConverter().ConvertToString(lCollection));
            }
        }

        /// <summary>
        /// Inheritance is enabled for project to collection, and the collection takes values from
        /// its container. The project's inheritable value must reach the collection, report and
        /// item, while a non-inheritable value stays on the project.
        /// </summary>
        [Fact]
        public void InheritAttributeValues_CarriesInheritableValuesFromProjectToCollectionReportAndItem()
        {
            var lGraph = Graph.NewReportItem();
            int lAttributeId;
            using (var lContext = Store.Context())
            {
                lContext.Projects.Find(lGraph.ProjectID).AttributeProjectInheritance = AttributeProjectInheritance.ProjectToCollection;
                lContext.ReportCollections.Find(lGraph.ReportCollectionID).AttributeInheritance = AttributeInheritance.FromContainer;
                // The inheritable attribute is enabled for all four levels. lNotInherited is
                // enabled only for project and collection and lacks Inheritable.
                var lAttribute = NewAttribute(lContext, AttributeDataType.String, lGraph.ProjectID, a => { a.Inheritable = true; a.IsProject = a.IsReportCollection = a.IsReport = a.IsReportItem = true; });
                var lNotInherited = NewAttribute(lContext, AttributeDataType.String, lGraph.ProjectID, a => { a.IsProject = a.IsReportCollection = true; });
                lAttributeId = lAttribute.AttributeID;
                lContext.ProjectAttributeValues.Add(new ProjectAttributeValue { ProjectID = lGraph.ProjectID, AttributeID = lAttributeId, Value = "1", CreationDate = DateTime.Now });
                lContext.ProjectAttributeValues.Add(new ProjectAttributeValue { ProjectID = lGraph.ProjectID, AttributeID = lNotInherited.AttributeID, Value = "2", CreationDate = DateTime.Now });
                lContext.SaveChanges();
            }

            using (var lContext = Store.Context())
            {
                var lCollection = lContext.ReportCollections.Find(lGraph.ReportCollectionID);
                // All calls share one context, so each level can see what the level above it added
                // before.
                lCollection.InheritAttributeValues(lGraph.Environment, lContext, true);
                // ein zweiter Lauf übergeht den schon gleichen Wert
                lCollection.InheritAttributeValues(lGraph.Environment, lContext, true);
                lContext.Reports.Find(lGraph.ReportID).InheritAttributeValues(lGraph.Environment, lContext, true);
                // The item call also takes a step counter and a progress worker. Starting from (0,
                // 1), it returns (1, 1), with the first component advanced by one.
                var lSteps = lContext.ReportItems.Find(lGraph.ReportItemID).InheritAttributeValues(lGraph.Environment, lContext, true, new Tuple<int, int>(0, 1), new BackgroundWorker { WorkerReportsProgress = true });
                Assert.Equal(new Tuple<int, int>(1, 1), lSteps);
            }

            using (var lContext = Store.Context())
            {
                var lCollectionValues = lContext.ReportCollectionAttributeValues.Where(v => v.ReportCollectionID == lGraph.ReportCollectionID).ToList();
                // Only the inheritable attribute reached the collection, and only once despite the
                // two runs.
                Assert.Equal(new[] { lAttributeId }, lCollectionValues.Select(v => v.AttributeID));
                // Values copied down are marked Inherited.
                Assert.True(lCollectionValues[0].Inherited);
                // Single also proves that the report received exactly one value.
                Assert.Equal("1", lContext.ReportAttributeValues.Single(v => v.ReportID == lGraph.ReportID).Value);
                Assert.Equal("1", lContext.ReportItemAttributeValues.Single(v => v.ReportItemID == lGraph.ReportItemID && v.AttributeID == lAttributeId).Value);
            }
        }
    }
}
