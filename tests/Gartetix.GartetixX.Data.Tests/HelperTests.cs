/*
 * Checks pure helper functions without a database: macro detection in RTF text, localized enum
 * descriptions, and conversion of a list of objects into a DataTable.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Gartetix.GartetixX.Data;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Reine Hilfsfunktionen ohne Datenbank (shared/jobs.md, Abschnitt 3)
    public class HelperTests
    {
        [Fact]
        public void CheckRtfTextForVariables_FindsAMacroOnlyWhereOneStands()
        {
            // Only a name between << and >> counts as a macro; the same word without the markers
            // gives false.
            Assert.True(RichtextConverter.CheckRtfTextForVariables("Protokoll <<ProjectShort>> vom Montag"));
            Assert.False(RichtextConverter.CheckRtfTextForVariables("Protokoll ProjectShort vom Montag"));
        }

        [Fact]
        public void GetDescription_ReadsTheLocalizedTextOfTheEnumValue()
        {
            Assert.Equal("Nicht ausgecheckt", LaptopModeCheckOutState.NoCheckout.GetDescription(CultureInfo.InvariantCulture));
            // getEnumValues lists each value as a record pairing KeyValue with the same
            // StringValue that GetDescription returns.
            var lRecords = typeof(LaptopModeCheckOutState).getEnumValues();
            Assert.Contains(lRecords, r => (LaptopModeCheckOutState)r.KeyValue == LaptopModeCheckOutState.NoCheckout && r.StringValue == "Nicht ausgecheckt");
        }

        private class Row
        {
            public string Name { get; set; }
            public int? Count { get; set; }
        }

        [Fact]
        public void ToDataTable_MakesOneColumnPerPropertyAndNullsBecomeDBNull()
        {
            DataTable lTable = new List<Row> { new Row { Name = "A", Count = 3 }, new Row { Name = "B" } }.ToDataTable();
            // A nullable int property yields a column of the underlying int type. The row whose
            // Count is null holds DBNull.Value rather than null.
            Assert.Equal(typeof(int), lTable.Columns["Count"].DataType);
            Assert.Equal(2, lTable.Rows.Count);
            Assert.Equal(3, lTable.Rows[0]["Count"]);
            Assert.Equal(System.DBNull.Value, lTable.Rows[1]["Count"]);
        }
    }
}
