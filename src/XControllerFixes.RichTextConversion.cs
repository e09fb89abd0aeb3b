/*
 * Runs one-time data fixes, and each is guarded by a named TableUpgrade key: when CheckFixedFlag
 * is set and the key already exists, the method returns at once, and after a successful run the
 * key is recorded when SetFixedFlag is set. The rich-text fix reads RTF columns from five tables,
 * turns each value into plain text with a WinForms RichTextBox and writes it to the matching text
 * column, one row at a time. The image fix deletes BinaryImages that no listed table refers to,
 * then rewrites ReportItemImages codes: row by row on SQL Server CE, and through rows staged in
 * SearchValues on SQL Server. The other two fixes copy finalized report PDFs into binary and
 * stored documents in one SQL Server batch, and fill blank report item status texts from enum
 * descriptions. Failures are logged rather than thrown, and the bool methods report them by
 * returning false.
 */
using Gartetix.GartetixX.Log;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{
    public partial class XControllerFixes
    {
        /// <summary>
        /// Fills the plain-text column that sits beside each RTF column in Projects, Reports,
        /// ReportCollections, TextBlockTemplates and ReportItems. One RichTextBox is created for
        /// the whole run and reused for every value: its Rtf setter parses the markup and its Text
        /// property yields the plain text. Errors are only logged. The key is then not written, so
        /// the next call with CheckFixedFlag converts all tables again.
        /// </summary>
        public static void FixPlainTextWithRichText(Entities aDbContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            // With CheckFixedFlag false the key is ignored, and the conversion runs again and
            // overwrites the text columns.
            if (CheckFixedFlag && TableUpgrade.KeyExists("FixPlainTextWithRichText", null, aDbContext))
                return;

            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes", "FixPlainTextWithRichText", null);

            using (RichTextBox rtBox = new RichTextBox())
            {
                // This is the Entity Framework context's own connection, so the raw commands below
                // read and write the same database that the context uses.
                System.Data.Common.DbConnection Conn = aDbContext.Database.Connection;

                try
                {
                    // Opened only when it is closed; the finally block closes it whenever it is
                    // still open.
                    if (Conn.State == System.Data.ConnectionState.Closed) Conn.Open();

                    // Cmd runs each pass's SELECT and UpCmd its UPDATE. Both are reused for all
                    // five tables by swapping CommandText and the parameter set.
                    DbCommand Cmd = Conn.CreateCommand();
                    DbCommand UpCmd = Conn.CreateCommand();
                    string CmdTxt;

                    // DATALENGTH > 0 leaves out rows whose RTF columns are all NULL or empty. A
                    // row is read when at least one of its columns has content.
                    CmdTxt = "SELECT ProjectId, HeaderRTF, FooterRTF FROM Projects WHERE DATALENGTH(HeaderRTF) > 0 OR DATALENGTH(FooterRTF) > 0";
                    Cmd.CommandText = CmdTxt;
                    using (DbDataReader reader = Cmd.ExecuteReader())
                    {
                        // The UPDATE is prepared inside the reader block and run once for each row
                        // read.
                        CmdTxt = "UPDATE Projects SET HeaderText = @HeaderText, FooterText = @FooterText WHERE ProjectId = @ProjectId";
                        UpCmd.CommandText = CmdTxt;

                        // The parameter class must match the provider: a SqlConnection gets
                        // SqlParameter, and any other connection gets SqlCeParameter. The same
                        // choice is repeated in every pass.
                        if (Conn is SqlConnection)
                        {
                            UpCmd.Parameters.Add(new SqlParameter("@HeaderText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@FooterText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@ProjectId", SqlDbType.Int));
                        }
                        else
                        {
                            UpCmd.Parameters.Add(new SqlCeParameter("@HeaderText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@FooterText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@ProjectId", SqlDbType.Int));
                        }

                        // For each row, every RTF column of the pass is converted and one UPDATE
                        // writes them all. A row selected only for its header therefore still has
                        // its footer text set.
                        while (reader.Read())
                        {
                            string HeaderText = GetReaderString(reader, 1);
                            // Only values that begin with the RTF header {\rtf are converted. Any
                            // other value, such as plain text or an empty string, writes an empty
                            // string to the text column. For example, a header holding {\rtf1 ...
                            // Title} is stored as Title.
                            if (HeaderText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = HeaderText;
                                UpCmd.Parameters["@HeaderText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@HeaderText"].Value = string.Empty;

                            string FooterText = GetReaderString(reader, 2);
                            if (FooterText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = FooterText;
                                UpCmd.Parameters["@FooterText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@FooterText"].Value = string.Empty;

                            // Column 0 is the row key. GetInt32 does no conversion, so the column
                            // has to be an int.
                            UpCmd.Parameters["@ProjectId"].Value = reader.GetInt32(0);

                            // Each row is committed by its own statement, so rows written before a
                            // later failure keep their new text.
                            UpCmd.ExecuteNonQuery();
                        }

                        // Clearing is required before the next pass adds its own parameters. The
                        // ReportCollections pass reuses @HeaderText and @FooterText, which would
                        // otherwise be added twice.
                        UpCmd.Parameters.Clear();
                        reader.Close();
                    }

                    // Second pass: Reports has three RTF columns, read at ordinals 1 to 3 after
                    // the id at 0, and each is handled like the header above.
                    CmdTxt = "SELECT ReportId, IndividualTextOneRTF, IndividualTextTwoRTF, IndividualTextEndRTF FROM Reports WHERE DATALENGTH(IndividualTextOneRTF) > 0 OR DATALENGTH(IndividualTextTwoRTF) > 0 OR DATALENGTH(IndividualTextEndRTF) > 0";
                    Cmd.CommandText = CmdTxt;
                    using (DbDataReader reader = Cmd.ExecuteReader())
                    {
                        CmdTxt = "UPDATE Reports SET IndividualTextOneText = @IndividualTextOneText, IndividualTextTwoText = @IndividualTextTwoText, IndividualTextEndText = @IndividualTextEndText WHERE ReportId = @ReportId";
                        UpCmd.CommandText = CmdTxt;

                        if (Conn is SqlConnection)
                        {
                            UpCmd.Parameters.Add(new SqlParameter("@IndividualTextOneText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@IndividualTextTwoText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@IndividualTextEndText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@ReportId", SqlDbType.Int));
                        }
                        else
                        {
                            UpCmd.Parameters.Add(new SqlCeParameter("@IndividualTextOneText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@IndividualTextTwoText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@IndividualTextEndText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@ReportId", SqlDbType.Int));
                        }

                        while (reader.Read())
                        {
                            string Individual1Text = GetReaderString(reader, 1);
                            if (Individual1Text.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = Individual1Text;
                                UpCmd.Parameters["@IndividualTextOneText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@IndividualTextOneText"].Value = string.Empty;

                            string Individual2Text = GetReaderString(reader, 2);
                            if (Individual2Text.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = Individual2Text;
                                UpCmd.Parameters["@IndividualTextTwoText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@IndividualTextTwoText"].Value = string.Empty;

                            string IndividualEndText = GetReaderString(reader, 3);
                            if (IndividualEndText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = IndividualEndText;
                                UpCmd.Parameters["@IndividualTextEndText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@IndividualTextEndText"].Value = string.Empty;

                            UpCmd.Parameters["@ReportId"].Value = reader.GetInt32(0);

                            UpCmd.ExecuteNonQuery();
                        }

                        UpCmd.Parameters.Clear();
                        reader.Close();
                    }

                    // Third pass: the same header and footer shape as Projects, keyed by
                    // ReportCollectionId.
                    CmdTxt = "SELECT ReportCollectionId, HeaderRTF, FooterRTF FROM ReportCollections WHERE DATALENGTH(HeaderRTF) > 0 OR DATALENGTH(FooterRTF) > 0";
                    Cmd.CommandText = CmdTxt;
                    using (DbDataReader reader = Cmd.ExecuteReader())
                    {
                        CmdTxt = "UPDATE ReportCollections SET HeaderText = @HeaderText, FooterText = @FooterText WHERE ReportCollectionId = @ReportCollectionId";
                        UpCmd.CommandText = CmdTxt;

                        if (Conn is SqlConnection)
                        {
                            UpCmd.Parameters.Add(new SqlParameter("@HeaderText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@FooterText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@ReportCollectionId", SqlDbType.Int));
                        }
                        else
                        {
                            UpCmd.Parameters.Add(new SqlCeParameter("@HeaderText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@FooterText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@ReportCollectionId", SqlDbType.Int));
                        }

                        while (reader.Read())
                        {
                            string HeaderText = GetReaderString(reader, 1);
                            if (HeaderText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = HeaderText;
                                UpCmd.Parameters["@HeaderText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@HeaderText"].Value = string.Empty;

                            string FooterText = GetReaderString(reader, 2);
                            if (FooterText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = FooterText;
                                UpCmd.Parameters["@FooterText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@FooterText"].Value = string.Empty;

                            UpCmd.Parameters["@ReportCollectionId"].Value = reader.GetInt32(0);

                            UpCmd.ExecuteNonQuery();
                        }

                        UpCmd.Parameters.Clear();
                        reader.Close();
                    }

                    // Fourth pass: each template has a single RTF column.
                    CmdTxt = "SELECT TextBlockTemplateId, ContentRTF FROM TextBlockTemplates WHERE DATALENGTH(ContentRTF) > 0";
                    Cmd.CommandText = CmdTxt;
                    using (DbDataReader reader = Cmd.ExecuteReader())
                    {
                        CmdTxt = "UPDATE TextBlockTemplates SET ContentText = @ContentText WHERE TextBlockTemplateId = @TextBlockTemplateId";
                        UpCmd.CommandText = CmdTxt;

                        if (Conn is SqlConnection)
                        {
                            UpCmd.Parameters.Add(new SqlParameter("@ContentText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@TextBlockTemplateId", SqlDbType.Int));
                        }
                        else
                        {
                            UpCmd.Parameters.Add(new SqlCeParameter("@ContentText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@TextBlockTemplateId", SqlDbType.Int));
                        }

                        while (reader.Read())
                        {
                            string ContentText = GetReaderString(reader, 1);
                            if (ContentText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = ContentText;
                                UpCmd.Parameters["@ContentText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@ContentText"].Value = string.Empty;

                            UpCmd.Parameters["@TextBlockTemplateId"].Value = reader.GetInt32(0);

                            UpCmd.ExecuteNonQuery();
                        }

                        UpCmd.Parameters.Clear();
                        reader.Close();
                    }

                    CmdTxt = "SELECT ReportItemId, ReportItemContentRTF, ReportItemCommentRTF, ReportItemFreeTextRTF FROM ReportItems WHERE DATALENGTH(ReportItemContentRTF) > 0 OR DATALENGTH(ReportItemCommentRTF) > 0 OR DATALENGTH(ReportItemFreeTextRTF) > 0";
                    Cmd.CommandText = CmdTxt;
                    using (DbDataReader reader = Cmd.ExecuteReader())
                    {
                        // The target columns are named differently here: only the content column
                        // ends in Text, while the comment and free text go to ReportItemComment
                        // and ReportItemFreeText.
                        CmdTxt = "UPDATE ReportItems SET ReportItemContentText = @ReportItemContentText, ReportItemComment = @ReportItemComment, ReportItemFreeText = @ReportItemFreeText WHERE ReportItemId = @ReportItemId";
                        UpCmd.CommandText = CmdTxt;

                        if (Conn is SqlConnection)
                        {
                            UpCmd.Parameters.Add(new SqlParameter("@ReportItemContentText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@ReportItemComment", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@ReportItemFreeText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlParameter("@ReportItemId", SqlDbType.Int));
                        }
                        else
                        {
                            UpCmd.Parameters.Add(new SqlCeParameter("@ReportItemContentText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@ReportItemComment", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@ReportItemFreeText", SqlDbType.NText));
                            UpCmd.Parameters.Add(new SqlCeParameter("@ReportItemId", SqlDbType.Int));
                        }

                        while (reader.Read())
                        {
                            string ContentText = GetReaderString(reader, 1);
                            if (ContentText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = ContentText;
                                UpCmd.Parameters["@ReportItemContentText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@ReportItemContentText"].Value = string.Empty;

                            string CommentText = GetReaderString(reader, 2);
                            if (CommentText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = CommentText;
                                UpCmd.Parameters["@ReportItemComment"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@ReportItemComment"].Value = string.Empty;

                            string FreeText = GetReaderString(reader, 3);
                            if (FreeText.StartsWith(@"{\rtf"))
                            {
                                rtBox.Rtf = FreeText;
                                UpCmd.Parameters["@ReportItemFreeText"].Value = rtBox.Text;
                            }
                            else
                                UpCmd.Parameters["@ReportItemFreeText"].Value = string.Empty;

                            UpCmd.Parameters["@ReportItemId"].Value = reader.GetInt32(0);

                            UpCmd.ExecuteNonQuery();
                        }

                        UpCmd.Parameters.Clear();
                        reader.Close();
                    }

                    UpCmd.Dispose();
                    Cmd.Dispose();

                    // Reached only after all five passes finish without an exception.
                    if (SetFixedFlag)
                    {
                        TableUpgrade.AddKey("FixPlainTextWithRichText", null, false);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and swallowed, whether it comes from the connection, a
                    // query, or an RTF value the RichTextBox cannot parse. Rows updated before the
                    // failure stay updated.
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes", "Cannot convert RTF to plain Text", ex);
                }
                finally
                {
                    // Closes the context's connection whenever it is open at this point, whether
                    // it was opened above or was already open on entry.
                    if (Conn.State == System.Data.ConnectionState.Open) Conn.Close();
                }
            }
        }
        /// <summary>
        /// Removes BinaryImages rows that nothing refers to, then recomputes the Code of every
        /// ReportItemImage whose item, report, collection and root item can be joined. Returns true
        /// when the work is done or already marked done, and false after a logged exception.
        /// </summary>
        public static bool FixDoubledBinaryImages(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            if (CheckFixedFlag && TableUpgrade.KeyExists("FixDoubledBinaryImages", null, aContext))
                return true;

            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes", "SettingFixDoubledBinaryImages", null);

            try
            {
                // A BinaryImages row survives only if its id appears in at least one of the ten
                // listed reference columns. The IS NOT NULL filters matter: NOT IN against a
                // subquery that returns any NULL is never true, so the statement would delete
                // nothing.
                aContext.Database.ExecuteSqlCommand(@"DELETE FROM BinaryImages WHERE BinaryImageID NOT IN 
                                (SELECT CompanyImageID FROM Companies WHERE CompanyImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT BinaryImageID FROM CompanyProjectDatas WHERE BinaryImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT BinaryImageID FROM EmployeeProjectDatas WHERE BinaryImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT EmployeeImageID FROM Employees WHERE EmployeeImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT BinaryImageID FROM Images WHERE BinaryImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT BinaryImageID FROM PlanVersions WHERE BinaryImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT BinaryImageID FROM ProjectHeaderFooterImages WHERE BinaryImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT BinaryImageID FROM ReportCollectionHeaderFooterImages WHERE BinaryImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT BinaryImageID FROM ReportItemImages WHERE BinaryImageID IS NOT NULL) AND BinaryImageID NOT IN
                                (SELECT BinaryImageID FROM TaskItemImages WHERE BinaryImageID IS NOT NULL)");


                // Builds each code as collection short name / report code / root report code .
                // item code / position. ri2 is found arithmetically: a root item 42 (isroot 1,
                // rootid NULL) gives 1*42 + 0 = 42, and a child of it (isroot 0, rootid 42) gives
                // 0 + 42 = 42. The position is 2 minus the bit, so a set
                // imagepositionisheaderorbeforetext gives 1 and a cleared one gives 2. An example
                // result is A/R1/R0.7/1. The inner joins drop any image whose item, report,
                // collection or root is not found.
                string selCommandText = @"select 
                                rii.reportitemimageid, 
                                rc.collectionshort + '/' + r.reportcode + '/' + r2.reportcode + '.' + ri.reportitemcode + '/' + cast(2 - cast(rii.imagepositionisheaderorbeforetext as int) as nvarchar) as ReportItemImageCode
                                from reportitemimages rii
                                join reportitems ri on rii.reportitemid = ri.reportitemid
                                join reports r on ri.reportid = r.reportid
                                join reportcollections rc on r.reportcollectionid = rc.reportcollectionid
                                join reportitems ri2 on (CAST(ri.isroot as int) * ri.reportitemid) + COALESCE(ri.rootid, 0) = ri2.reportitemid
                                join reports r2 on ri2.reportid = r2.reportid";

                // {0} and {1} here are Entity Framework placeholders that ExecuteSqlCommand turns
                // into parameters, not string.Format slots.
                string updateCommandText = @"Update ReportItemImages Set Code = {1} Where ReportItemImageID = {0} ";

                // This template is filled with string.Format, so {0} becomes the literal Guid
                // text. The statement updates every image in one set-based pass from the rows
                // staged under that Guid.
                string searchCommandText = @"UPDATE ReportItemImages SET ReportItemImages.Code = sv.StringValue FROM ReportItemImages rii INNER JOIN SearchValues sv ON rii.ReportItemImageID = sv.IntValue WHERE sv.Guid = '{0}'";



                DataTable table = new DataTable();

                DbCommand selCommand = null;
                // The SELECT runs on a provider-specific command over the context's connection.
                // Any connection that is not a SqlCeConnection is cast to SqlConnection.
                if (aContext.Database.Connection is SqlCeConnection)
                    selCommand = new SqlCeCommand(selCommandText, (SqlCeConnection)aContext.Database.Connection);
                else
                    selCommand = new SqlCommand(selCommandText, (SqlConnection)aContext.Database.Connection);
                // Opened here if needed, and this method leaves it open.
                if (selCommand.Connection.State != ConnectionState.Open)
                    selCommand.Connection.Open();

                // The reader is loaded fully into the DataTable and closed before any update, so
                // no reader is still open on the connection while the updates run.
                DbDataReader selectReader = selCommand.ExecuteReader();
                table.Load(selectReader);
                selectReader.Close();


                // On CE each image gets its own UPDATE. On SQL Server all codes are staged first
                // and then applied in a single statement.
                if (aContext.Database.Connection is SqlCeConnection)
                {
                    // CE
                    foreach (DataRow r in table.AsEnumerable())
                    {
                        // r[0] is the image id and r[1] the code. A NULL code becomes an empty
                        // string through DBNull.ToString.
                        aContext.Database.ExecuteSqlCommand(updateCommandText, r[0], r[1].ToString());
                    }
                }
                else
                {
                    // SQL
                    Guid guid = Guid.NewGuid();

                    // Renamed so the staged columns carry the IntValue and StringValue names that
                    // the search update joins on and reads from.
                    table.Columns["ReportItemImageID"].ColumnName = "IntValue";
                    table.Columns["ReportItemImageCode"].ColumnName = "StringValue";

                    // The rows are staged in SearchValues under this call's Guid, and the update's
                    // WHERE on sv.Guid picks up only these rows.
                    SearchValue.InsertData(guid, table, aContext.Database.Connection);

                    aContext.Database.ExecuteSqlCommand(string.Format(searchCommandText, guid));

                    // Removes the staged rows again. If the update throws, this line is skipped
                    // and the rows stay under that Guid.
                    SearchValue.DeleteData(guid, aContext.Database.Connection, null);
                }

                // Reached only if the delete and the code rewrite both succeed. The delete is not
                // undone when the rewrite fails.
                if (SetFixedFlag)
                {
                    TableUpgrade.AddKey("FixDoubledBinaryImages", null, false, aContext);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.FixDoubledBinaryImages()", "Could not delete BinaryImages", ex);
            }
            // Reached only through the catch above.
            return false;
        }

        /// <summary>
        /// Copies every finalized report PDF into a new BinaryDocuments row, plus a StoredDocuments
        /// row that points at it, on SQL Server only. On SQL Server CE nothing is copied, yet the
        /// key is still written and true is returned.
        /// </summary>
        public static bool MoveFinalizedReportsToStoredDocuments(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            if (CheckFixedFlag && TableUpgrade.KeyExists("MoveFinalizedReportsToStoredDocuments", null, aContext))
                return true;

            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes", "MoveFinalizedReportsToStoredDocuments", null);

            try
            {
                // This is an exact type test: only a SqlCeConnection skips the batch, and any
                // other connection is cast to SqlConnection below.
                if (aContext.Database.Connection.GetType() != typeof(SqlCeConnection))
                {
                    Guid dbObject;
                    dbObject = Guid.NewGuid();

                    // MERGE with ON 1 = 0 never matches, so every FinalizedReports row is
                    // inserted. MERGE is used because its OUTPUT clause may read source columns,
                    // which stores each new BinaryDocumentID beside its FinalizedReportsID in
                    // @Temp_Mapping. The INSERT then joins back through that mapping to set
                    // StoredDocumentBinaryID. The left joins keep finalized reports whose report,
                    // collection, folder or project is missing, and leave those ids NULL.
                    // OriginalDocument and ModifiedDocument both receive the same PDF, and the
                    // file columns get fixed values with the extension pdf.
                    using (SqlCommand command = new SqlCommand(@"DECLARE @Temp_Mapping TABLE(id1 INT, id2 INT)
                                MERGE binarydocuments AS bd
                                USING finalizedreports AS fr
                                ON 1 = 0
                                WHEN NOT MATCHED THEN
                                INSERT(OriginalDocument, ModifiedDocument, Guid, LastModifiedDate, CreationDate, DeletionDate, CreatedByID, LastModifiedByID, DeletedByID, IsDeleted, CreatedInLaptopMode, ChangedInLaptopMode)
                                VALUES(fr.FinalizedReportsPdf, fr.FinalizedReportsPdf, fr.Guid, fr.LastModifiedDate, fr.CreationDate, fr.DeletionDate, fr.CreatedByID, fr.LastModifiedByID, fr.DeletedByID, fr.IsDeleted, fr.CreatedInLaptopMode, fr.ChangedInLaptopMode)
                                OUTPUT inserted.BinaryDocumentID, fr.FinalizedReportsID INTO @Temp_Mapping(id1, id2);
                                INSERT INTO storeddocuments(StoredDocumentBinaryID, ReportCollectionID, ReportID, ProjectID, StoredDocumentType, StoredDocumentPrintType, StoredDocumentDescription, StoredDocumentFileSize, StoredDocumentOriginalPath, StoredDocumentOriginalFileName, StoredDocumentOriginalFileExtension, Guid, LastModifiedDate, CreationDate, DeletionDate, CreatedByID, LastModifiedByID, DeletedByID, IsDeleted, CreatedInLaptopMode, ChangedInLaptopMode)
                                SELECT tmp.id1,  rc.reportcollectionid, r.reportid, p.projectid, 0, 1, '', 0, '', '', 'pdf', fr.Guid, fr.LastModifiedDate, fr.CreationDate, fr.DeletionDate, fr.CreatedByID, fr.LastModifiedByID, fr.DeletedByID, fr.IsDeleted,  fr.CreatedInLaptopMode, fr.ChangedInLaptopMode
                                FROM finalizedreports as fr
                                left join reports as r on fr.reportid = r.reportid
                                left join reportcollections as rc on r.reportcollectionid = rc.reportcollectionid
                                left join folders as f on rc.folderid = f.folderid
                                left join projects as p on f.projectid = p.projectid
                                left join @Temp_Mapping as tmp on tmp.id2 = fr.FinalizedReportsID;", (SqlConnection)aContext.Database.Connection))
                    {
                        // Opened if needed and left open afterwards. Both statements run in one
                        // ExecuteNonQuery, so an error in either ends up in the catch below.
                        if (command.Connection.State != ConnectionState.Open)
                            command.Connection.Open();
                        command.ExecuteNonQuery();
                    }
                }
                // Also reached on CE, where the batch was skipped.
                if (SetFixedFlag)
                {
                    TableUpgrade.AddKey("MoveFinalizedReportsToStoredDocuments", null, false, aContext);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.MoveFinalizedReportsToStoredDocuments()", "Could not move FinalizedReports", ex);
            }
            return false;
        }

        /// <summary>
        /// Fills blank StatusText values of report items with the description of their status type,
        /// using one UPDATE for each ReportItemStatusType value. Only blank texts are touched, so a
        /// rerun leaves texts that are already filled unchanged.
        /// </summary>
        public static bool FixItemsStatusText(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            if (CheckFixedFlag && TableUpgrade.KeyExists("FixItemsStatusText", null, aContext))
                return true;
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes", "SettingFixItemsStatusText", null);
            try
            {
                string command = "";
                // Each enum value is handled on its own. Items whose ItemStatusID points to a
                // ReportItemStatus row with that numeric StatusType receive that value's
                // description.
                foreach (ReportItemStatusType value in (ReportItemStatusType[])Enum.GetValues(typeof(ReportItemStatusType)))
                {
                    // RTRIM(...) LIKE '' matches empty and space-only texts. NULL texts need the
                    // separate IS NULL test, because LIKE on NULL is never true.
                    command = @"update [ReportItems] set [StatusText] = {0} where ([StatusText] is null or RTRIM([StatusText]) LIKE '') and [ItemStatusID] is not null and [ItemStatusID] in (select [ItemStatusID] from [ReportItemStatus] where StatusType = {1}) ";

                    // The description and the numeric value are passed as parameters {0} and {1}.
                    // When GetDescription yields null, an empty string is written, so those rows
                    // still match the blank test on a later run.
                    aContext.Database.ExecuteSqlCommand(command, EnumHelper.GetDescription(value) ?? string.Empty, ((int)value));
                }
                // Written only after the UPDATE for every enum value has run.
                if (SetFixedFlag)
                {
                    TableUpgrade.AddKey("FixItemsStatusText", null, false, aContext);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.SettingFixItemsStatusText()", "Could not fix StatusText", ex);
            }
            // Returned only after a logged exception. The updates for enum values handled before
            // the failure remain applied.
            return false;
        }
    }
}
