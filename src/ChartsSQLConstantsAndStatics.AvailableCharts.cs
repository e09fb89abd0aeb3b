/*
 * Builds the chart list from the static base set, adding the MIG set only when the MIG settings
 * load succeeds.
 */
using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
    public static partial class ChartsSQLConstantsAndStatics
    {
        public static List<ChartItem> GetAvailableCharts(Entities aContext)
        {

            // A new list keeps the static _chartItemList unchanged by the additions below.
            List<ChartItem> chartItems = new List<ChartItem>();
            chartItems.AddRange(_chartItemList);

            // Only the returned bool is used here; every out value is discarded.
            if (XControllerDataLoad.LoadMigSettings(RightsManager.UserEnvironment, aContext, out Tuple<string, string> smartName, out Tuple<string, string> shortTextName, out Tuple<string, string> longTextName, out int temperatureMethodSortID, out int wellheadPressureSortID, out int extraLine, out DateTime shutDownAlarmTime, out Tuple<string, string, string> shutDownLicense))
                chartItems.AddRange(_additionalChartItemListMIG);
            return chartItems;
        }
    }
}
