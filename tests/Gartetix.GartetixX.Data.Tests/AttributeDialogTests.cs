/*
 * Drives the attribute editor dialog through its real controls on a separate STA thread and checks
 * what reaches the database afterwards. The helpers read the form's private controls by reflection
 * and pump the Windows message queue so each step's events run before the next step. They run the
 * whole dialog on its own thread and rethrow any exception from it on the test thread.
 * EditProjectAttributes loads a project's values into a collection, disposes that context before
 * the dialog opens, and returns the same collection. The tests can then compare the in-memory
 * values with what a fresh context reads back. Three tests cover saving a new project value,
 * marking a task item value deleted, and the mode that keeps edits only in the collection.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using EntityFramework.DynamicFilters;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Der Merkmalsdialog (AttributeCollectionEditorForm) unter Xvfb: Merkmal hinzufügen, Wert eintragen, schließen
    public class AttributeDialogTests
    {
        /// <summary>
        /// Looks up a non-public instance field of the form by name and casts it to T. A renamed
        /// field makes GetField return null, so GetValue throws NullReferenceException; a wrong T
        /// throws InvalidCastException.
        /// </summary>
        private static T Field<T>(AttributeCollectionEditorForm aForm, string aName) =>
            (T)typeof(AttributeCollectionEditorForm).GetField(aName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aForm);

        private static void Pump()
        {
            // Ten rounds of DoEvents with a 10 ms sleep take about 100 ms plus processing time, so
            // queued focus, popup and close messages are handled before the caller goes on.
            for (int i = 0; i < 10; i++) { Application.DoEvents(); Thread.Sleep(10); }
        }

        // Fenster laufen auf einem eigenen Thread mit eigener Nachrichtenschleife
        private static void RunOnUiThread(Action aAction)
        {
            // Captured by the lambda so an exception on the dialog thread is still available after
            // Join.
            Exception lError = null;
            var lThread = new Thread(() => { try { aAction(); } catch (Exception ex) { lError = ex; } });
            // Windows Forms controls expect a single-threaded apartment.
            lThread.SetApartmentState(ApartmentState.STA);
            lThread.Start();
            // Waits at most two minutes, so a dialog that never finishes fails the test instead of
            // blocking the run.
            Assert.True(lThread.Join(TimeSpan.FromMinutes(2)), "dialog thread hangs");
            // The original exception is kept as the inner exception, so the failure still shows
            // its cause.
            if (lError != null) throw new InvalidOperationException("dialog failed", lError);
        }

        /// <summary>
        /// The attribute gets no ProjectID but IsProject is true, and it is saved in its own
        /// context; SaveChanges fills in the AttributeID that the callers pass on.
        /// </summary>
        private static Attribute NewCentralProjectAttribute()
        {
            using (var lContext = Store.Context())
            {
                var lAttribute = new Attribute { AttributeShort = Graph.Unique("D"), AttributeLong = "Bauabschnitt", AttributeDataType = AttributeDataType.String,
                                                 IsProject = true, CreationDate = DateTime.Now, LastModifiedDate = DateTime.Now };
                lContext.Attributes.Add(lAttribute);
                lContext.SaveChanges();
                return lAttribute;
            }
        }

        // Öffnet den Dialog für die Merkmale des Projekts wie die Hauptanwendung, wählt das Merkmal unter "verfügbare Merkmale",
        // trägt den Wert ein, verlässt das Feld und schließt den Dialog; gibt die bearbeitete Sammlung zurück
        private static AttributeValueCollection EditProjectAttributes(Graph.Ids aGraph, int aAttributeId, string aValue, bool aDoNotSaveImmediately)
        {
            AttributeValueCollection lCollection;
            using (var lContext = Store.Context())
            {
                // Include loads the values together with their Attribute here, so the dialog can
                // read them after this context is disposed.
                var lProject = lContext.Projects.Include("ProjectAttributeValues.Attribute").Single(p => p.ProjectID == aGraph.ProjectID);
                lCollection = new AttributeValueCollection(lProject.ProjectAttributeValues, lProject.ProjectID);
            }

            RunOnUiThread(() =>
            {
                // When aDoNotSaveImmediately is true, the caller expects the value to reach only
                // the collection and not the database.
                var lForm = new AttributeCollectionEditorForm(lCollection, aGraph.User.UserID, false, string.Empty, aDoNotSaveImmediately, aGraph.ProjectID);
                lForm.Show();
                Pump();
                Assert.True(lForm.Visible);

                var lAdd = Field<GridLookUpEdit>(lForm, "gridLookUpEditAdd");
                // Opening the popup gives the lookup's view its rows, so FindRow can locate the
                // attribute; the step relies on the focused row becoming the selection when the
                // popup closes.
                lAdd.ShowPopup();
                Pump();
                var lView = lAdd.Properties.View;
                // Single throws if the lookup's data source lacks the attribute or holds it twice,
                // so an attribute that is not offered as available fails here.
                lView.FocusedRowHandle = lView.FindRow(((IEnumerable<Attribute>)lAdd.Properties.DataSource).Single(a => a.AttributeID == aAttributeId));
                lAdd.ClosePopup();
                Pump();

                var lText = Field<TextEdit>(lForm, "textEditAttributeValue");
                // The value editor is expected to be visible once an attribute has been added.
                Assert.True(lText.Visible);
                lText.Focus();
                lText.Text = aValue;
                // Moving focus to the grid makes the text editor lose focus after its text is set,
                // which is the step that leaves the field.
                Field<GridControl>(lForm, "gridControlAttributes").Focus();
                Pump();

                Field<SimpleButton>(lForm, "buttonClose").PerformClick();
                Pump();
                // A form opened with Show is disposed when it is closed, so IsDisposed shows that
                // the close button really closed the dialog.
                Assert.True(lForm.IsDisposed);
            });
            return lCollection;
        }

        [Fact]
        public void Dialog_AddsAnAttributeToTheProject_AndSavesTheEnteredValue()
        {
            // The value is checked twice: in the returned collection and through a fresh context.
            // The second check also confirms that LastModifiedByID is the user ID given to the
            // form.
            var lGraph = Graph.NewProject();
            var lAttribute = NewCentralProjectAttribute();

            var lCollection = EditProjectAttributes(lGraph, lAttribute.AttributeID, "BA 2", false);

            Assert.Equal("BA 2", lCollection.Single(v => v.AttributeID == lAttribute.AttributeID).Value);
            using (var lContext = Store.Context())
            {
                var lSaved = lContext.ProjectAttributeValues.Where(v => v.ProjectID == lGraph.ProjectID).ToList();
                // Assert.Single also fails if more than one value row was written for the project.
                Assert.Equal("BA 2", Assert.Single(lSaved).Value);
                Assert.Equal(lAttribute.AttributeID, lSaved[0].AttributeID);
                Assert.Equal(lGraph.User.UserID, lSaved[0].LastModifiedByID);
            }
        }

        [Fact]
        public void Dialog_DeletesTheValueOfATaskItem()
        {
            var lGraph = Graph.NewProject();
            AttributeValueCollection lCollection;
            int lValueId;
            using (var lContext = Store.Context())
            {
                RightsManager.UserEnvironment.CurrentUser = lGraph.User;   // Aufgaben-Stammdaten legt der angemeldete Benutzer an
                XControllerFixes.PrepareTaskItemData(lContext);
                RightsManager.UserEnvironment.CurrentUser = null;
                // First status, type and priority are used as they come; they exist once
                // PrepareTaskItemData has run.
                var lTask = new TaskItem { Subject = "Mangel", ProjectID = lGraph.ProjectID, StartDateTime = DateTime.Now, EndDateTime = DateTime.Now, TaskItemStatusID = lContext.TaskItemStatus.First().TaskItemStatusID,
                                           TaskItemTypeID = lContext.TaskItemTypes.First().TaskItemTypeID, TaskItemPriorityID = lContext.TaskItemPriorities.First().TaskItemPriorityID };
                var lAttribute = new Attribute { AttributeShort = Graph.Unique("T"), AttributeLong = "Gewerk", AttributeDataType = AttributeDataType.String, IsTaskItem = true, CreationDate = DateTime.Now, LastModifiedDate = DateTime.Now };
                // The new attribute is inserted together with the task through the value's
                // Attribute navigation property.
                lTask.TaskItemAttributeValues.Add(new TaskItemAttributeValue { Attribute = lAttribute, Value = "Elektro", CreationDate = DateTime.Now });
                lContext.TaskItems.Add(lTask);
                lContext.SaveChanges();
                lValueId = lTask.TaskItemAttributeValues.Single().TaskItemAttributeValueID;
                // Built after SaveChanges, so the collection holds the stored value with its ID;
                // the project ID is the third argument.
                lCollection = new AttributeValueCollection(lTask.TaskItemAttributeValues, lTask.TaskItemID, lGraph.ProjectID);
            }

            RunOnUiThread(() =>
            {
                // The fifth argument is false here, so the dialog saves immediately and the
                // deletion must reach the database.
                var lForm = new AttributeCollectionEditorForm(lCollection, lGraph.User.UserID, false, string.Empty, false, lGraph.ProjectID);
                lForm.Show();
                Pump();
                // Row 0 is the only value, the one to delete.
                Field<GridView>(lForm, "gridViewAttributes").FocusedRowHandle = 0;
                Field<DevExpress.XtraBars.BarButtonItem>(lForm, "barButtonItemDeleteAttribute").PerformClick();
                Pump();
                // The form is closed directly rather than through the close button.
                lForm.Close();
                Pump();
            });

            using (var lContext = Store.Context())
            {
                // DisableAllFilters switches off the context's dynamic filters, so Find still
                // returns the row flagged IsDeleted in case a filter hides such rows.
                lContext.DisableAllFilters();
                var lValue = lContext.TaskItemAttributeValues.Find(lValueId);
                Assert.True(lValue.IsDeleted);
                Assert.Equal(lGraph.User.UserID, lValue.DeletedByID);
            }
        }

        [Fact]
        public void Dialog_WithDoNotSaveImmediately_KeepsTheValueOnlyInTheCollection()
        {
            var lGraph = Graph.NewProject();
            var lAttribute = NewCentralProjectAttribute();

            // The flag is true here, so the new value should stay only in the returned collection.
            var lCollection = EditProjectAttributes(lGraph, lAttribute.AttributeID, "BA 3", true);

            Assert.Equal("BA 3", lCollection.Single(v => v.AttributeID == lAttribute.AttributeID).Value);
            using (var lContext = Store.Context())
            {
                // An empty result proves no value row was written for the project.
                Assert.Empty(lContext.ProjectAttributeValues.Where(v => v.ProjectID == lGraph.ProjectID).ToList());
            }
        }
    }
}
