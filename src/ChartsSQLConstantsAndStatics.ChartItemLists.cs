namespace Gartetix.GartetixX.Data
{
    using Gartetix.GartetixX.Localization;
    using System.Collections.Generic;

    /// <summary>
    /// The charts SQL constants and statics.
    /// </summary>
    public static partial class ChartsSQLConstantsAndStatics
    {
        /// <summary>
        /// The _chart item list.
        /// </summary>
        private static readonly List<ChartItem> _chartItemList = new() {
                    // Aufgabenstatus je MA -- 1:1 Grafik
                    new ChartItem { ChartItemID = 1, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_01a"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select 
                case
                when tis.TaskItemStatusID is not null then '<!TASKITEMSTATUS|'+CAST(tis.[Name] AS nvarchar)
                when (ris.ItemStatusID is not null and RTRIM(LTRIM(ris.ItemStatusDisplayName))<>'') then ris.ItemStatusDisplayName 
                else  '<!REPORTITEMSTATUS|'+CAST(ris.StatusType AS nvarchar)
                end as [Status],
                case 
                when epd.UseStandardEmployeeShort = 1 then e.EmployeeShort 
                when epd.EmployeeShort is null then '<!Charts_No_Involved'
                else epd.EmployeeShort 
                end as EmployeeShort,
                COALESCE([TaskItemAmounts].[Open TaskItems], 0) + COALESCE([ReportItemAmounts].[Open ReportItems], 0) as    [Charts_Open_Tasks]
                from
                (select epd.EmployeeProjectDataID, ris.ItemStatusID, count(ri.ReportItemID) as [Open ReportItems]
                from InvolvedEntities as ie 
                left join Reportitems as ri on ie.ReportItemID = ri.ReportItemID
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where f.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ri.IsDeleted = 0
                and (ris.StatusType = 7 or ris.StatusType = 3)
                and rc.ProtocolType = 0
                and r.ReportID in (select Reports.ReportID from (select Max(ReportCode) as [maxcode], ReportCollectionID from Reports   where               IsDeleted =     0   group     by ReportCollectionID) as [maxrep] left join Reports on [maxrep].   [maxcode] =   Reports.ReportCode and      [maxrep].ReportCollectionID     =   Reports.ReportCollectionID)
                group by epd.EmployeeProjectDataID, ris.ItemStatusID) as [ReportItemAmounts]
                full join 
                (select epd.EmployeeProjectDataID, tis.TaskItemStatusID, count(ti.TaskItemID) as [Open TaskItems]
                from TaskItemInvolveds as ie 
                left join taskitems as ti on ie.TaskItemID = ti.TaskItemID
                left join TaskItemStatus as tis on ti.TaskItemStatusID = tis.TaskItemStatusID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where ti.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ti.IsDeleted = 0
                and (tis.Name = 'StatusOpen' or tis.Name = 'StatusInProgress')
                group by epd.EmployeeProjectDataID, tis.TaskItemStatusID) as [TaskItemAmounts]
                on 1 = 0
                left join EmployeeProjectDatas as epd on COALESCE([ReportItemAmounts].EmployeeProjectDataID, [TaskItemAmounts].EmployeeProjectDataID) = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                left join ReportItemStatus as ris on [ReportItemAmounts].ItemStatusID = ris.ItemStatusID
                left join TaskItemStatus as tis on [TaskItemAmounts].TaskItemStatusID = tis.TaskItemStatusID;"},
                    // Aufgabenstatus je Firma -- 1:1 Grafik
                    new ChartItem { ChartItemID = 2, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_02a"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select 
                case
                when tis.TaskItemStatusID is not null then '<!TASKITEMSTATUS|'+CAST(tis.[Name] AS nvarchar)
                when (ris.ItemStatusID is not null and RTRIM(LTRIM(ris.ItemStatusDisplayName))<>'') then ris.ItemStatusDisplayName 
                else  '<!REPORTITEMSTATUS|'+CAST(ris.StatusType AS nvarchar)
                end as [Status],
                case 
                when cpd.UseStandardCompanyShort = 1 then c.CompanyShort 
                when cpd.CompanyShort is null then '<!Charts_No_Involved'
                else cpd.CompanyShort 
                end as CompanyShort,
                COALESCE([TaskItemAmounts].[Open TaskItems], 0) + COALESCE([ReportItemAmounts].[Open ReportItems], 0) as [Charts_Open_Tasks] 
                from
                (select [companyreportitems].CompanyProjectDataID, [companyreportitems].ItemStatusID, count([companyreportitems].ReportItemID) as [Open ReportItems]
                from 
                (select cpd.CompanyProjectDataID, ri.ReportItemID, ris.ItemStatusID
                from InvolvedEntities as ie 
                left join Reportitems as ri on ie.ReportItemID = ri.ReportItemID
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join CompanyProjectDatas as cpd on epd.CompanyProjectDataID = cpd.CompanyProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where f.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ri.IsDeleted = 0
                and (ris.StatusType = 7 or ris.StatusType = 3)
                and rc.ProtocolType = 0
                and r.ReportID in (select Reports.ReportID from (select Max(ReportCode) as [maxcode], ReportCollectionID from Reports where IsDeleted = 0 group by ReportCollectionID) as [maxrep] left join Reports     on             [maxrep].[maxcode] = Reports.ReportCode and [maxrep].ReportCollectionID = Reports.ReportCollectionID)
                group by cpd.CompanyProjectDataID, ri.ReportItemID, ris.ItemStatusID) as [companyreportitems]
                group by [companyreportitems].CompanyProjectDataID, [companyreportitems].ItemStatusID) as [ReportItemAmounts]
                full join 
                (select [companytaskitems].CompanyProjectDataID, [companytaskitems].TaskItemStatusID, count([companytaskitems].TaskItemID) as [Open TaskItems]
                from 
                (select epd.CompanyProjectDataID, ti.TaskItemID, tis.TaskItemStatusID
                from TaskItemInvolveds as ie 
                left join taskitems as ti on ie.TaskItemID = ti.TaskItemID
                left join TaskItemStatus as tis on ti.TaskItemStatusID = tis.TaskItemStatusID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where ti.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ti.IsDeleted = 0
                and (tis.Name = 'StatusOpen' or tis.Name = 'StatusInProgress')
                group by epd.CompanyProjectDataID, ti.TaskItemID, tis.TaskItemStatusID) as [companytaskitems]
                group by [companytaskitems].CompanyProjectDataID, [companytaskitems].TaskItemStatusID) as [TaskItemAmounts]
                on 1 = 0
                left join CompanyProjectDatas as cpd on COALESCE([ReportItemAmounts].CompanyProjectDataID, [TaskItemAmounts].CompanyProjectDataID) = cpd.CompanyProjectDataID
                left join Companies as c on cpd.CompanyID = c.CompanyID
                left join ReportItemStatus as ris on [ReportItemAmounts].ItemStatusID = ris.ItemStatusID
                left join TaskItemStatus as tis on [TaskItemAmounts].TaskItemStatusID = tis.TaskItemStatusID;"},
                    // Terminierte überfällige Aufgaben und Maßnahmen je MA --1:1 Grafik
                    new ChartItem { ChartItemID = 3, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_03"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select 
                case
                when tis.TaskItemStatusID is not null then '<!TASKITEMSTATUS|'+CAST(tis.[Name] AS nvarchar)
                when (ris.ItemStatusID is not null and RTRIM(LTRIM(ris.ItemStatusDisplayName))<>'') then ris.ItemStatusDisplayName 
                else  '<!REPORTITEMSTATUS|'+CAST(ris.StatusType AS nvarchar)
                end as [Status],
                case 
                when epd.UseStandardEmployeeShort = 1 then e.EmployeeShort 
                when epd.EmployeeShort is null then '<!Charts_No_Involved'
                else epd.EmployeeShort 
                end as EmployeeShort,
                COALESCE([TaskItemAmounts].[Overdue TaskItems], 0) + COALESCE([ReportItemAmounts].[Overdue ReportItems], 0) as [Charts_Overdue_Tasks]
                from
                (select epd.EmployeeProjectDataID, ris.ItemStatusID, count(ri.ReportItemID) as [Overdue ReportItems]
                from InvolvedEntities as ie 
                left join Reportitems as ri on ie.ReportItemID = ri.ReportItemID
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where f.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ri.IsDeleted = 0
                and (ris.StatusType = 7 or ris.StatusType = 3)
                and rc.ProtocolType = 0
                and r.ReportID in (select Reports.ReportID from (select Max(ReportCode) as [maxcode], ReportCollectionID from Reports where IsDeleted = 0 group by ReportCollectionID) as [maxrep] left join Reports     on             [maxrep].[maxcode] = Reports.ReportCode and [maxrep].ReportCollectionID = Reports.ReportCollectionID)
                and ie.DueDateIsToBe is not null
                and ie.DueDateIsToBe < convert(datetime, convert(nvarchar(10), getdate(), 112), 112)
                group by epd.EmployeeProjectDataID, ris.ItemStatusID) as [ReportItemAmounts]
                
                full join 
                (select epd.EmployeeProjectDataID, tis.TaskItemStatusID, count(ti.TaskItemID) as [Overdue TaskItems]
                from TaskItemInvolveds as ie 
                left join taskitems as ti on ie.TaskItemID = ti.TaskItemID
                left join TaskItemStatus as tis on ti.TaskItemStatusID = tis.TaskItemStatusID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where ti.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ti.IsDeleted = 0
                and (tis.Name = 'StatusOpen' or tis.Name = 'StatusInProgress')
                and ti.EndDateTime < convert(datetime, convert(nvarchar(10), getdate(), 112), 112)
                group by epd.EmployeeProjectDataID, tis.TaskItemStatusID) as [TaskItemAmounts]
                on 1 = 0
                
                left join EmployeeProjectDatas as epd on COALESCE([ReportItemAmounts].EmployeeProjectDataID, [TaskItemAmounts].EmployeeProjectDataID) = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                left join ReportItemStatus as ris on [ReportItemAmounts].ItemStatusID = ris.ItemStatusID
                left join TaskItemStatus as tis on [TaskItemAmounts].TaskItemStatusID = tis.TaskItemStatusID;"},
                    // Terminierte überfällige Aufgaben und Maßnahmen je Firma --1:1 Grafik
                    new ChartItem { ChartItemID = 4, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_04"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select 
                case
                when tis.TaskItemStatusID is not null then '<!TASKITEMSTATUS|'+CAST(tis.[Name] AS nvarchar)
                when (ris.ItemStatusID is not null and RTRIM(LTRIM(ris.ItemStatusDisplayName))<>'') then ris.ItemStatusDisplayName 
                else  '<!REPORTITEMSTATUS|'+CAST(ris.StatusType AS nvarchar)
                end as [Status], 
                case 
                when cpd.UseStandardCompanyShort = 1 then c.CompanyShort 
                when cpd.CompanyShort is null then '<!Charts_No_Involved'
                else cpd.CompanyShort 
                end as CompanyShort,
                COALESCE([TaskItemAmounts].[Overdue TaskItems], 0) + COALESCE([ReportItemAmounts].[Overdue ReportItems], 0) as [Charts_Overdue_Tasks] from
                (select [companyreportitems].CompanyProjectDataID, [companyreportitems].ItemStatusID, count([companyreportitems].ReportItemID) as [Overdue ReportItems]
                from 
                (select cpd.CompanyProjectDataID, ri.ReportItemID, ris.ItemStatusID
                from InvolvedEntities as ie 
                left join Reportitems as ri on ie.ReportItemID = ri.ReportItemID
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join CompanyProjectDatas as cpd on epd.CompanyProjectDataID = cpd.CompanyProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where f.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ri.IsDeleted = 0
                and (ris.StatusType = 7 or ris.StatusType = 3)
                and rc.ProtocolType = 0
                and r.ReportID in (select Reports.ReportID from (select Max(ReportCode) as [maxcode], ReportCollectionID from Reports where IsDeleted = 0 group by ReportCollectionID) as [maxrep] left join Reports     on             [maxrep].[maxcode] = Reports.ReportCode and [maxrep].ReportCollectionID = Reports.ReportCollectionID)
                and ie.DueDateIsToBe is not null
                and ie.DueDateIsToBe < convert(datetime, convert(nvarchar(10), getdate(), 112), 112)
                group by cpd.CompanyProjectDataID, ri.ReportItemID, ris.ItemStatusID) as [companyreportitems]
                group by [companyreportitems].CompanyProjectDataID, [companyreportitems].ItemStatusID) as [ReportItemAmounts]
                full join 
                (select [companytaskitems].CompanyProjectDataID, [companytaskitems].TaskItemStatusID, count([companytaskitems].TaskItemID) as [Overdue TaskItems]
                from 
                (select epd.CompanyProjectDataID, tis.TaskItemStatusID, ti.TaskItemID
                from TaskItemInvolveds as ie 
                left join taskitems as ti on ie.TaskItemID = ti.TaskItemID
                left join TaskItemStatus as tis on ti.TaskItemStatusID = tis.TaskItemStatusID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where ti.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ti.IsDeleted = 0
                and (tis.Name = 'StatusOpen' or tis.Name = 'StatusInProgress')
                and ti.EndDateTime < convert(datetime, convert(nvarchar(10), getdate(), 112), 112)
                group by epd.CompanyProjectDataID, ti.TaskItemID, tis.TaskItemStatusID) as [companytaskitems]
                group by [companytaskitems].CompanyProjectDataID, [companytaskitems].TaskItemStatusID) as [TaskItemAmounts]
                on 1 = 0
                left join CompanyProjectDatas as cpd on COALESCE([ReportItemAmounts].CompanyProjectDataID, [TaskItemAmounts].CompanyProjectDataID) = cpd.CompanyProjectDataID
                left join Companies as c on cpd.CompanyID = c.CompanyID
                left join ReportItemStatus as ris on [ReportItemAmounts].ItemStatusID = ris.ItemStatusID
                left join TaskItemStatus as tis on [TaskItemAmounts].TaskItemStatusID = tis.TaskItemStatusID;"},
                    // Terminierte überfällige Aufgaben und Maßnahmen je MA (Frühe Gradmesser = Successorschema)
                    new ChartItem { ChartItemID = 5, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_03a"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select 
                case
                when tis.TaskItemStatusID is not null then '<!TASKITEMSTATUS|'+CAST(tis.[Name] AS nvarchar)
                when (ris.ItemStatusID is not null and RTRIM(LTRIM(ris.ItemStatusDisplayName))<>'') then ris.ItemStatusDisplayName 
                else  '<!REPORTITEMSTATUS|'+CAST(ris.StatusType AS nvarchar)
                end as [Status],
                case 
                when epd.UseStandardEmployeeShort = 1 then e.EmployeeShort 
                when epd.EmployeeShort is null then '<!Charts_No_Involved'
                else epd.EmployeeShort 
                end as EmployeeShort,
                COALESCE([TaskItemAmounts].[Overdue TaskItems], 0) + COALESCE([ReportItemAmounts].[Overdue ReportItems], 0) as [Charts_Overdue_Tasks]
                from
                (select epd.EmployeeProjectDataID, ris.ItemStatusID, count(ri.ReportItemID) as [Overdue ReportItems]
                from InvolvedEntities as ie 
                left join Reportitems as ri on ie.ReportItemID = ri.ReportItemID
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where f.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ri.IsDeleted = 0
                and (ris.StatusType = 7 or ris.StatusType = 3)
                and rc.ProtocolType = 0
                and r.ReportID in (select Reports.ReportID from (select Max(ReportCode) as [maxcode], ReportCollectionID from Reports where IsDeleted = 0 group by ReportCollectionID) as [maxrep] left join Reports     on             [maxrep].[maxcode] = Reports.ReportCode and [maxrep].ReportCollectionID = Reports.ReportCollectionID)
                and ie.DueDateIsToBe is not null
                and r.MeetingDate is not null
                and ie.DueDateIsToBe < r.MeetingDate
                group by epd.EmployeeProjectDataID, ris.ItemStatusID) as [ReportItemAmounts]
                
                full join 
                (select epd.EmployeeProjectDataID, tis.TaskItemStatusID, count(ti.TaskItemID) as [Overdue TaskItems]
                from TaskItemInvolveds as ie 
                left join taskitems as ti on ie.TaskItemID = ti.TaskItemID
                left join TaskItemStatus as tis on ti.TaskItemStatusID = tis.TaskItemStatusID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where ti.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ti.IsDeleted = 0
                and (tis.Name = 'StatusOpen' or tis.Name = 'StatusInProgress')
                and ti.EndDateTime < convert(datetime, convert(nvarchar(10), getdate(), 112), 112)
                group by epd.EmployeeProjectDataID, tis.TaskItemStatusID) as [TaskItemAmounts]
                on 1 = 0
                
                left join EmployeeProjectDatas as epd on COALESCE([ReportItemAmounts].EmployeeProjectDataID, [TaskItemAmounts].EmployeeProjectDataID) = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                left join ReportItemStatus as ris on [ReportItemAmounts].ItemStatusID = ris.ItemStatusID
                left join TaskItemStatus as tis on [TaskItemAmounts].TaskItemStatusID = tis.TaskItemStatusID;"},
                    // Terminierte überfällige Aufgaben und Maßnahmen je Firma (Frühe Gradmesser = Successorschema) -- 1:1 Grafik
                    new ChartItem { ChartItemID = 6, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_04a"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select 
                case
                when tis.TaskItemStatusID is not null then '<!TASKITEMSTATUS|'+CAST(tis.[Name] AS nvarchar)
                when (ris.ItemStatusID is not null and RTRIM(LTRIM(ris.ItemStatusDisplayName))<>'') then ris.ItemStatusDisplayName 
                else  '<!REPORTITEMSTATUS|'+CAST(ris.StatusType AS nvarchar)
                end as [Status], 
                case 
                when cpd.UseStandardCompanyShort = 1 then c.CompanyShort 
                when cpd.CompanyShort is null then '<!Charts_No_Involved'
                else cpd.CompanyShort 
                end as CompanyShort,
                COALESCE([TaskItemAmounts].[Overdue TaskItems], 0) + COALESCE([ReportItemAmounts].[Overdue ReportItems], 0) as [Charts_Overdue_Tasks] from
                (select [companyreportitems].CompanyProjectDataID, [companyreportitems].ItemStatusID, count([companyreportitems].ReportItemID) as [Overdue ReportItems]
                from 
                (select cpd.CompanyProjectDataID, ri.ReportItemID, ris.ItemStatusID
                from InvolvedEntities as ie 
                left join Reportitems as ri on ie.ReportItemID = ri.ReportItemID
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join CompanyProjectDatas as cpd on epd.CompanyProjectDataID = cpd.CompanyProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where f.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ri.IsDeleted = 0
                and (ris.StatusType = 7 or ris.StatusType = 3)
                and rc.ProtocolType = 0
                and r.ReportID in (select Reports.ReportID from (select Max(ReportCode) as [maxcode], ReportCollectionID from Reports where IsDeleted = 0 group by ReportCollectionID) as [maxrep] left join Reports     on             [maxrep].[maxcode] = Reports.ReportCode and [maxrep].ReportCollectionID = Reports.ReportCollectionID)
                and ie.DueDateIsToBe is not null
                and r.MeetingDate is not null
                and ie.DueDateIsToBe < r.MeetingDate
                group by cpd.CompanyProjectDataID, ri.ReportItemID, ris.ItemStatusID) as [companyreportitems]
                group by [companyreportitems].CompanyProjectDataID, [companyreportitems].ItemStatusID) as [ReportItemAmounts]
                full join 
                (select [companytaskitems].CompanyProjectDataID, [companytaskitems].TaskItemStatusID, count([companytaskitems].TaskItemID) as [Overdue TaskItems]
                from 
                (select epd.CompanyProjectDataID, tis.TaskItemStatusID, ti.TaskItemID
                from TaskItemInvolveds as ie 
                left join taskitems as ti on ie.TaskItemID = ti.TaskItemID
                left join TaskItemStatus as tis on ti.TaskItemStatusID = tis.TaskItemStatusID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where ti.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ti.IsDeleted = 0
                and (tis.Name = 'StatusOpen' or tis.Name = 'StatusInProgress')
                and ti.EndDateTime < convert(datetime, convert(nvarchar(10), getdate(), 112), 112)
                group by epd.CompanyProjectDataID, ti.TaskItemID, tis.TaskItemStatusID) as [companytaskitems]
                group by [companytaskitems].CompanyProjectDataID, [companytaskitems].TaskItemStatusID) as [TaskItemAmounts]
                on 1 = 0
                left join CompanyProjectDatas as cpd on COALESCE([ReportItemAmounts].CompanyProjectDataID, [TaskItemAmounts].CompanyProjectDataID) = cpd.CompanyProjectDataID
                left join Companies as c on cpd.CompanyID = c.CompanyID
                left join ReportItemStatus as ris on [ReportItemAmounts].ItemStatusID = ris.ItemStatusID
                left join TaskItemStatus as tis on [TaskItemAmounts].TaskItemStatusID = tis.TaskItemStatusID;"},
                    // Meilensteine - Übersicht über Schlüsselmeilensteine
                    new ChartItem { ChartItemID = 7, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_05"), ChartItemDescription = "", ChartViewType = ChartViewType.Line, ChartItemSQL = @"select p.ProjectLong, r.MeetingDate, count(ri.ReportItemID) as [Charts_Overdue_ReportItems]
                from InvolvedEntities as ie 
                left join Reportitems as ri on ie.ReportItemID = ri.ReportItemID
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join Projects as p on f.ProjectID = p.ProjectID
                where f.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ri.IsDeleted = 0
                and (ris.StatusType = 7 or ris.StatusType = 3)
                and rc.ProtocolType = 0
                and ie.DueDateIsToBe is not null
                and r.MeetingDate is not null
                and ie.DueDateIsToBe < r.MeetingDate
                group by r.MeetingDate, p.ProjectLong;"},
                    // Meilensteine - Übersicht über Schlüsselmeilensteine je Firma --1:1 Grafik
                    new ChartItem { ChartItemID = 8, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_06"), ChartItemDescription = "", ChartViewType = ChartViewType.Bar, ChartItemSQL = @"select p.ProjectLong, 
                case 
                when cpd.UseStandardCompanyShort = 1 then c.CompanyShort 
                when cpd.CompanyShort is null then '<!Charts_No_Involved'
                else cpd.CompanyShort 
                end as CompanyShort,
                [amounts].[Charts_Overdue_ReportItems] from
                (select [companyitems].CompanyProjectDataID, [companyitems].ProjectID, count([companyitems].ReportItemID) as [Charts_Overdue_ReportItems]
                from (select cpd.CompanyProjectDataID, ri.ReportItemID, f.ProjectID
                from InvolvedEntities as ie 
                left join Reportitems as ri on ie.ReportItemID = ri.ReportItemID
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join EmployeeProjectDatas as epd on ie.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join CompanyProjectDatas as cpd on epd.CompanyProjectDataID = cpd.CompanyProjectDataID
                left join Employees as e on epd.EmployeeID = e.EmployeeID
                where f.ProjectID in  ({0})
                and ie.IsDeleted = 0
                and ri.IsDeleted = 0
                and (ris.StatusType = 7 or ris.StatusType = 3)
                and rc.ProtocolType = 0
                and ie.DueDateIsToBe is not null
                and r.MeetingDate is not null
                and ie.DueDateIsToBe < r.MeetingDate
                group by cpd.CompanyProjectDataID, ri.ReportItemID, f.ProjectID) as [companyitems]
                group by [companyitems].CompanyProjectDataID, [companyitems].ProjectID) as [amounts]
                left join CompanyProjectDatas as cpd on [amounts].CompanyProjectDataID = cpd.CompanyProjectDataID
                left join Companies as c on cpd.CompanyID = c.CompanyID
                left join Projects as p on [amounts].ProjectID = p.ProjectID;"},
                    // Übersicht Meilensteine: Übersicht über Schlüsselmeilensteine (mit Haken im Status) --11:1 Grafik
                    new ChartItem { ChartItemID = 9, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_07"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select 
                case when ris.ItemStatusDisplayName is not null and RTRIM(LTRIM(ris.ItemStatusDisplayName))<>''
                then ris.ItemStatusDisplayName 
                else  '<!REPORTITEMSTATUS|'+CAST(ris.StatusType AS nvarchar)
                end as StatusName,
                 p.ProjectLong + ' - '+ rc.CollectionShort, [preselect].[ReportItems]  as [Charts_ReportItems] from
                (select ris.ItemStatusID, rc.ReportCollectionID, count(ri.ReportItemID) as [ReportItems] from 
                Reportitems as ri 
                left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
                left join Reports as r on ri.ReportID = r.ReportID
                left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                where ri.ReportItemID not in (select PredecessorID from ReportItems where IsDeleted = 0 and PredecessorID is not null)
                and ri.IsDeleted = 0
                and f.ProjectID in ({0})
                group by ris.ItemStatusID, rc.ReportCollectionID) as [preselect]
                left join ReportCollections as rc on [preselect].ReportCollectionID = rc.ReportCollectionID
                left join Folders as f on rc.FolderID = f.FolderID
                left join Projects as p on f.ProjectID = p.ProjectID
                left join ReportItemStatus as ris on [preselect].ItemStatusID = ris.ItemStatusID;"},
                    // Übersicht Meilensteine: Aufgaben - Sachverhalte --1:1 Grafik
                    new ChartItem { ChartItemID = 10, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_08"), ChartItemDescription = "", ChartViewType = ChartViewType.Bar, ChartItemSQL = @"select 
                '<!TASKITEMSTATUS|'+CAST(tis.[Name] AS nvarchar) as StatusName,
                p.ProjectLong, [preselect].[TaskItems] as [Charts_TaskItems]
                from
                (select tis.TaskItemStatusID, ti.ProjectID, count(ti.TaskItemID) as [TaskItems] from
                TaskItems as ti
                left join TaskItemStatus as tis on ti.TaskItemStatusID = tis.TaskItemStatusID
                where ti.IsDeleted = 0
                and ti.ProjectID in ({0})
                group by tis.TaskItemStatusID, ti.ProjectID) as [preselect]
                left join Projects as p on[preselect].ProjectID = p.ProjectID
                left join TaskItemStatus as tis on[preselect].TaskItemStatusID = tis.TaskItemStatusID;"},
                    // Frühe Gradmesser (Protokolle mit wenigstens einem Vorgänger) mit Meilenstein-Anzeige --11:1 Grafik
                    new ChartItem { ChartItemID = 11, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_07a"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select 
case when ris.ItemStatusDisplayName is not null and RTRIM(LTRIM(ris.ItemStatusDisplayName))<>''
then ris.ItemStatusDisplayName 
else  '<!REPORTITEMSTATUS|'+CAST(ris.StatusType AS nvarchar)
end as StatusName,
    p.ProjectLong + ' - '+ rc.CollectionShort, [preselect].[ReportItems]  as [Charts_ReportItems] from
(select ris.ItemStatusID, rc.ReportCollectionID, count(ri.ReportItemID) as [ReportItems] from 
Reportitems as ri 
left join ReportItemStatus as ris on ri.ItemStatusID = ris.ItemStatusID
left join Reports as r on ri.ReportID = r.ReportID
left join ReportCollections as rc on r.ReportCollectionID = rc.ReportCollectionID
left join Folders as f on rc.FolderID = f.FolderID
where ri.ReportItemID in 
	(select ReportItemID from ReportItems where IsDeleted = 0 and ReportID in 
		(select r.Reportid from (select MAX(ReportCode) as maxCode, RootID from reports where IsDeleted =0 group by RootID) as lic 
		left join Reports as r on maxCode = r.ReportCode and lic.RootID = r.RootID))
and ri.IsDeleted = 0
and f.ProjectID in ({0})
group by ris.ItemStatusID, rc.ReportCollectionID) as [preselect]
left join ReportCollections as rc on [preselect].ReportCollectionID = rc.ReportCollectionID
left join Folders as f on rc.FolderID = f.FolderID
left join Projects as p on f.ProjectID = p.ProjectID
left join ReportItemStatus as ris on [preselect].ItemStatusID = ris.ItemStatusID;"},
                    // Teilnehmeranwesenheiten je Firma (Zusammenzählung tlw. anwesend/nicht angesehen mit anwesend) --0:1 Grafik
                    new ChartItem { ChartItemID = 13, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_09"), ChartItemDescription = "", ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"select preselect.Present, preselect.EmployeeShort, Count(preselect.Present) as                    [Charts_Participant] from 
                (select 
                case 
                when epd.UseStandardEmployeeShort = 1 then e.EmployeeShort 
                when epd.EmployeeShort is null then '<!Charts_No_Involved'
                else epd.EmployeeShort 
                end as EmployeeShort,
                case 
                when pmi.Present = 1 then '<!Charts_Participant_Present'
                when pmi.PartiallyPresent = 1 then '<!Charts_Participant_Present'
                else '<!Charts_Participant_Not_Present'
                end as Present
                from ParticipantMailingItems pmi 
                left join EmployeeProjectDatas as epd on pmi.EmployeeProjectDataID = epd.EmployeeProjectDataID
                left join Employees as e on e.EmployeeID = epd.EmployeeID
                where epd.ProjectID = {0}) as preselect
                group by preselect.EmployeeShort, preselect.Present
                order by preselect.Present desc;"},
                };

        /// <summary>
        /// The _additional chart item list MIG.
        /// </summary>
        private static readonly List<ChartItem> _additionalChartItemListMIG = new() {
                    // Meilensteine nach Kalenderwoche - Balkendiagramm
                    new ChartItem { ChartItemID = 14, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_10_MIG"), ChartItemDescription = "", NeedsYear = true, ChartViewType = ChartViewType.StackedBar, 
                                                ChartItemSQL = @"update ReportItemAttributeValues set AttributeOptionID = [Value] where Attributeid in (select AttributeID from attributes where attributedatatype in (0, 1, 9)) and IsNumeric([Value]+ '.e0')=1 and [Value] in (select AttributeOptionID from AttributeOptions);
--meilenstein charts
--BF Standort Vorqualifikation
select 'BF Standort Vorqualifikation' as Gruppe, KW, count(ProjectID) as Meilensteine from
(
select MAX(DATEPART(ISOWK, ReportItems.StatusCompletedDate)) as KW, Projects.ProjectID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'Meilenstein' 
and reportitemattributevalues.IsDeleted =0 
and Attributes.IsDeleted=0 
and (
AttributeOptionShort = 'MEG zur Werbung an .. angefragt' 
or AttributeOptionShort = 'RL Touristik'
)
and Projects.ProjectID not in (0)
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, ReportItems.StatusCompletedDate) = {1}
and ReportItemStatus.StatusType = 4
group by Projects.ProjectID
having count(Projects.ProjectID)=2
) as [BF Standort Vorqualifikation]
where KW is not NULL
group by KW
union
--SK Übergabe
select 'SK Übergabe' as Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
select  MAX(DATEPART(ISOWK, TRY_CONVERT(DATETIME, reportitemattributevalues.[Value], 127))) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'SK Übergabe - Startpunkt' 
and reportitemattributevalues.IsDeleted =0 
and Attributes.IsDeleted=0 
and ReportCollections.ReportCollectionID not in (0)
and Projects.ProjectShort not like '%Vorlage%'
and reportitemattributevalues.[Value] is not null
and DATEPART(yyyy, TRY_CONVERT(DATETIME, reportitemattributevalues.[Value], 127)) = {1}
group by ReportCollections.ReportCollectionID
) as [SK Übergabe]
where KW is not NULL
group by KW
union
--BS Grobplanung und Übergabe an VM/FM
select 'BS Grobplanung und Übergabe an VM/FM' as Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
select MAX(DATEPART(ISOWK, ReportItems.StatusCompletedDate)) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'Meilenstein' 
and reportitemattributevalues.IsDeleted =0
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, ReportItems.StatusCompletedDate) = {1}
and Attributes.IsDeleted=0 
and (
AttributeOptionShort = 'STO-Planung_für_Vorvertrag_mit_MNB' 
or AttributeOptionShort = 'STO-Planung_für_den_Förderaufruf'
)
and ReportCollections.ReportCollectionID not in (0)
and ReportItemStatus.StatusType = 4
group by ReportCollections.ReportCollectionID
having count(ReportCollections.ReportCollectionID)>1
) as [BS Grobplanung und Übergabe an VM/FM]
where KW is not NULL
group by KW
union
--BJ Absicherung Sto-Erschließung
select 'BJ Absicherung Sto-Erschließung' as Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
select MAX(DATEPART(ISOWK, ReportItems.StatusCompletedDate)) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'Meilenstein' 
and reportitemattributevalues.IsDeleted =0 
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, ReportItems.StatusCompletedDate) = {1}
and Attributes.IsDeleted=0 
and (
AttributeOptionShort = 'Anfrage_Anbindung_(Strom)' 
or AttributeOptionShort = 'Rückläufe_Anbindung_(Strom)'
or AttributeOptionShort = 'Anfrage_Anbindung_+Preisblatt_(Breitband)'
or AttributeOptionShort = 'Rückläufe_Anbindung_+Preisblatt_(Breitband)'
or AttributeOptionShort = 'Sicherung_der_Zuwegung'
or AttributeOptionShort = 'Genehmigungshemmnisse_eruiert'
or AttributeOptionShort = 'STO-Planung_für_Mietvertrag_mit_ET'
)
and ReportCollections.ReportCollectionID not in (0)
and ReportItemStatus.StatusType = 4
group by ReportCollections.ReportCollectionID
having count(ReportCollections.ReportCollectionID)>6
) as [BJ Absicherung Sto-Erschließung]
where KW is not NULL
group by KW
union
--BH Liegeschaftsakquise- und Prüfung
select 'BH Liegeschaftsakquise- und Prüfung' as Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
select MAX(DATEPART(ISOWK, ReportItems.StatusCompletedDate)) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'Meilenstein' 
and reportitemattributevalues.IsDeleted =0 
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, ReportItems.StatusCompletedDate) = {1}
and Attributes.IsDeleted=0 
and (
AttributeOptionShort = 'Liegenschaft' 
or AttributeOptionShort = 'STO-Begehung_Einladung_versendet'
or AttributeOptionShort = 'Standortbegehung'
or AttributeOptionShort = 'Kandidaten_an_FuPl_zur_Überprüfung_versendet_als_Punkt-Aufgabe'
or AttributeOptionShort = 'RL_FuPl_Eignung'
)
and ReportCollections.ReportCollectionID not in (0)
and ReportItemStatus.StatusType = 4
group by ReportCollections.ReportCollectionID
having count(ReportCollections.ReportCollectionID)>4
) as [BH Liegeschaftsakquise- und Prüfung]
where KW is not NULL
group by KW
union
--VVA an FM (Vorvertragliche Absicherung) 
select 'VVA an FM (Vorvertragliche Absicherung)' as Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
select MAX(DATEPART(ISOWK, ReportItems.StatusCompletedDate)) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'Meilenstein' 
and reportitemattributevalues.IsDeleted =0 
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, ReportItems.StatusCompletedDate) = {1}
and Attributes.IsDeleted=0 
and (
AttributeOptionShort = 'VVA_an_FM_(Vorvertragliche_Absicherung)'
)
and ReportCollections.ReportCollectionID not in (0)
and ReportItemStatus.StatusType = 4
group by ReportCollections.ReportCollectionID
having count(ReportCollections.ReportCollectionID)>0
) as [VVA an FM (Vorvertragliche Absicherung)]
where KW is not NULL
group by KW
union
--Übergabe Blankovertrag durch NA an ET 
select 'Übergabe Blankovertrag durch NA an ET' as Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
select MAX(DATEPART(ISOWK, ReportItems.StatusCompletedDate)) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'Meilenstein' 
and reportitemattributevalues.IsDeleted =0 
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, ReportItems.StatusCompletedDate) = {1}
and Attributes.IsDeleted=0 
and (
AttributeOptionShort = 'Übergabe_Blankovertrag_durch_NA_an_ET_als_Punkt_Aufgabe'
)
and ReportCollections.ReportCollectionID not in (0)
and ReportItemStatus.StatusType = 4
group by ReportCollections.ReportCollectionID
having count(ReportCollections.ReportCollectionID)>0
) as [Übergabe Blankovertrag durch NA an ET]
where KW is not NULL
group by KW
union
--STO-Planung für Mietvertrag mit ET  
select 'STO-Planung für Mietvertrag mit ET' as Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
select MAX(DATEPART(ISOWK, ReportItems.StatusCompletedDate)) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'Meilenstein' 
and reportitemattributevalues.IsDeleted =0 
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, ReportItems.StatusCompletedDate) = {1}
and Attributes.IsDeleted=0 
and (
AttributeOptionShort = 'STO-Planung_für_Mietvertrag_mit_ET'
)
and ReportCollections.ReportCollectionID not in (0)
and ReportItemStatus.StatusType = 4
group by ReportCollections.ReportCollectionID
having count(ReportCollections.ReportCollectionID)>0
) as [STO-Planung für Mietvertrag mit ET]
where KW is not NULL
group by KW
union
--BG Kontaktherstellung
select 'BG Kontaktherstellung' as Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
		select MAX(DATEPART(ISOWK, ReportItems.StatusCompletedDate)) as KW, ReportCollections.ReportCollectionID
		from reportitemattributevalues 
		left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
		left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
		left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
		left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
		left join Reports on ReportItems.ReportID = Reports.ReportID 
		left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
        left join Folders on ReportCollections.FolderID = Folders.FolderID 
        left join Projects on Projects.ProjectID = Folders.ProjectID 
		where AttributeShort = 'Meilenstein' 
		and (
			AttributeOptionShort = 'Suchkreis_an_MNB_Versendet' 
			or AttributeOptionShort = 'RL_Erste_Kontakt_ET/Gemeinde'
		)
		and reportitemattributevalues.IsDeleted =0
		and Attributes.IsDeleted=0 
		and ReportCollections.ReportCollectionID not in (0)
		and ReportCollections.ReportCollectionID in (0)
        and Projects.ProjectShort not like '%Vorlage%'
		and DATEPART(yyyy, ReportItems.StatusCompletedDate) = {1}
		and ReportItemStatus.StatusType = 4
		group by ReportCollections.ReportCollectionID
		having count(ReportCollections.ReportCollectionID)>1
	union
		select MAX(DATEPART(ISOWK, ReportItemAttributeValues.LastModifiedDatePublic)) as KW, ReportCollections.ReportCollectionID
		from reportitemattributevalues 
		left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
		left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
		left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
		left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
		left join Reports on ReportItems.ReportID = Reports.ReportID 
		left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
        left join Folders on ReportCollections.FolderID = Folders.FolderID 
        left join Projects on Projects.ProjectID = Folders.ProjectID 
		where AttributeShort = 'MNB - Bewertung' 
		and AttributeOptionShort = 'Interesse MNB'
		and reportitemattributevalues.ReportItemID in 
		(
			select ReportItemID from reportitemattributevalues
			left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
			left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
			where AttributeShort = 'Meilenstein' 
			and (
				AttributeOptionShort = 'MNB_DT_Rücklauf' 
				or AttributeOptionShort = 'MNB_TEF_Rücklauf'
				or AttributeOptionShort = 'MNB_VF_Rücklauf'
                or AttributeOptionShort = 'Rückläufe_Suchkreis_von_MNB_erhalten'
			)
			and reportitemattributevalues.IsDeleted =0 
			and Attributes.IsDeleted=0 
		)
		and reportitemattributevalues.IsDeleted =0
		and Attributes.IsDeleted=0 
		and ReportCollections.ReportCollectionID not in (0)
		and ReportCollections.ReportCollectionID in (0)
        and Projects.ProjectShort not like '%Vorlage%'
		and DATEPART(yyyy, ReportItemAttributeValues.LastModifiedDatePublic) = {1}
		group by ReportCollections.ReportCollectionID
		having count(ReportCollections.ReportCollectionID)>0
) as [BG Kontaktherstellung]
where KW is not NULL
group by KW
having count(ReportCollectionID)>1"},
                    // Soll/Vorcast vergleich Liniendiagramm
                    new ChartItem { ChartItemID = 15, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_11_MIG"), ChartItemDescription = "", NeedsYear = true, ChartViewType = ChartViewType.Line, ChartItemSQL = @"update ReportItemAttributeValues set AttributeOptionID = [Value] where Attributeid in (select AttributeID from attributes where attributedatatype in (0, 1, 9)) and IsNumeric([Value]+ '.e0')=1 and [Value] in (select AttributeOptionID from AttributeOptions);
--soll/vorcast vergleich charts
select Gruppe, KW, count(ReportCollectionID) as Meilensteine from
(
select 'Soll' as Gruppe, MAX(DATEPART(ISOWK, InvolvedEntities.DueDateIsToBe)) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
left join InvolvedEntities on ReportItems.ReportItemID = InvolvedEntities.ReportItemID
and Attributes.AttributeShort = 'Meilenstein' 
and AttributeOptions.AttributeOptionShort = 'Kandidat_Status'
and Attributes.IsDeleted=0 
and ReportCollections.ReportCollectionID not in (0)
and ReportCollections.CollectionLong like '%Kandidat%'
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, InvolvedEntities.DueDateIsToBe) = {1}
group by ReportCollections.ReportCollectionID
union
select 'Forecast' as Gruppe, MAX(DATEPART(ISOWK, TRY_CONVERT(DATETIME, reportitemattributevalues.[Value], 127))) as KW, ReportCollections.ReportCollectionID
from reportitemattributevalues 
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where AttributeShort = 'Forecast Kandidat' 
and Attributes.IsDeleted=0 
and ReportCollections.ReportCollectionID not in (0)
and ReportCollections.CollectionLong like '%Kandidat%'
and Projects.ProjectShort not like '%Vorlage%'
and DATEPART(yyyy, TRY_CONVERT(DATETIME, reportitemattributevalues.[Value], 127)) = {1}
group by ReportCollections.ReportCollectionID
) as Auswertung
where KW is not NULL
group by KW, Gruppe"},
                    // Bundesland/Suchkreis Status Balkendiagramm ohne Kalenderwoche für aktuelles Jahr
                    new ChartItem { ChartItemID = 16, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_12_MIG"), ChartItemDescription = "", NeedsYear = false, ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"update ReportItemAttributeValues set AttributeOptionID = [Value] where Attributeid in (select AttributeID from attributes where attributedatatype in (0, 1, 9)) and IsNumeric([Value]+ '.e0')=1 and [Value] in (select AttributeOptionID from AttributeOptions);
--Länderstatus vs. Anzahl Suchkreise
select Bundesland as Bundesland, [Status] as Status, count(ReportCollectionID) as Anzahl from
(select 
MAX((case when AttributeShort = 'Bundesland' then AttributeOptions.AttributeOptionShort else null end)) as Bundesland, 
MAX((case when AttributeShort = 'Meilenstein' then ReportItems.StatusText else null end)) as [Status], 
ReportCollections.ReportCollectionID
from ReportItemAttributeValues
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where 
ReportItems.IsDeleted =0
and ReportCollections.IsDeleted =0
and ReportCollections.CollectionLong like 'Suchkreis Übersichtsbericht%' 
and ReportCollections.CollectionLong not like '%Kandidat%'
and Projects.ProjectLong not like '%Vorlage%'
and ((AttributeShort = 'Meilenstein' and AttributeOptionShort = 'Suchkreis_Status') or (AttributeShort = 'Bundesland'))
group by ReportCollections.ReportCollectionID) as collections
group by Bundesland, [Status]
UNION
select Bundesland, [Suchkreise Aktiv], count(ReportCollectionID) from
(select 
MAX((case when AttributeShort = 'Bundesland' then AttributeOptions.AttributeOptionShort else null end)) as Bundesland, 
MAX((case when AttributeShort = 'MNB - Bewertung' then AttributeOptions.AttributeOptionShort else null end)) as [Suchkreise Aktiv],  
ReportCollections.ReportCollectionID
from ReportItemAttributeValues
left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
left join ReportItems on reportitemattributevalues.ReportItemID = ReportItems.ReportItemID 
left join Reports on ReportItems.ReportID = Reports.ReportID 
left join ReportCollections on ReportCollections.ReportCollectionID = Reports.ReportCollectionID 
left join Folders on ReportCollections.FolderID = Folders.FolderID 
left join Projects on Projects.ProjectID = Folders.ProjectID 
where 
ReportItems.IsDeleted =0
and ReportCollections.IsDeleted =0
and ReportCollections.CollectionLong like 'Suchkreis Übersichtsbericht%' 
and ReportCollections.CollectionLong not like '%Kandidat%'
and Projects.ProjectLong not like '%Vorlage%'
and ((AttributeShort = 'Bundesland') or (AttributeShort = 'MNB - Bewertung' and reportitemattributevalues.ReportItemID in (
	select ReportItemID from ReportItemAttributeValues
	left join Attributes on reportitemattributevalues.AttributeID = Attributes.AttributeID 
	left join AttributeOptions on reportitemattributevalues.AttributeOptionID = AttributeOptions.AttributeOptionID 
	where AttributeShort = 'Meilenstein' and AttributeOptionShort = 'Rückläufe_Suchkreis_von_MNB_erhalten'
)))
group by ReportCollections.ReportCollectionID) as collections
group by Bundesland, [Suchkreise Aktiv]"},
                    // Suchkreis Status per Kalenderwoche Balkendiagramm
                    new ChartItem { ChartItemID = 17, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_13_MIG"), ChartItemDescription = "", NeedsYear = true, ChartViewType = ChartViewType.StackedBar, ChartItemSQL = @"update ReportItemAttributeValues set AttributeOptionID = [Value] where Attributeid in (select AttributeID from attributes where attributedatatype in (0, 1, 9)) and IsNumeric([Value]+ '.e0')=1 and [Value] in (select AttributeOptionID from AttributeOptions);
--status vom suchkreis je kalenderwoche
select [Status], KW, count(KW) as Anzahl from
((select 'aktiv' as [Status], (case when StatusHistories.StatusHistoryID is not null then (DATEPART(ISOWK, StatusHistories.ChangeDate)) else (DATEPART(ISOWK, ReportItems.CreationDate)) end) as KW
from ReportItems 
left join StatusHistories  on StatusHistories.ReportItemID = ReportItems.ReportItemID left join ReportItemStatus on StatusHistories.ChangedToID = ReportItemStatus.ItemStatusID
where ReportItems.ReportItemID in (select ReportItemID from reportitems where reportitemid in 
	(select reportitemid from ReportItemAttributeValues where attributeid in 
		(select Attributeid from Attributes where AttributeShort = 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeOptionShort = 'Suchkreis_Status')))
and ReportItems.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
	(select reportid from reports where reportcollectionid in 
		(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
			(select FolderID from folders where ProjectID in 
				(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
and ((StatusHistories.StatusHistoryID is not null and StatusHistories.ChangedToID in (select ItemStatusID from ReportItemStatus where StatusType = 7 and ItemStatusName like 'offen%')
	or (StatusHistories.StatusHistoryID is null and ReportItems.ItemStatusID in (select ItemStatusID from ReportItemStatus where StatusType = 7 and ItemStatusName like 'offen%'))))
and ((StatusHistories.StatusHistoryID is not null and DATEPART(yyyy, StatusHistories.ChangeDate) = {1}) 
 or (StatusHistories.StatusHistoryID is null and DATEPART(yyyy, ReportItems.CreationDate) = {1}))
group by StatusHistories.ChangeDate, ReportItems.CreationDate, ReportItems.ReportItemID, StatusHistories.StatusHistoryID)
union all
(select 'aktiv' as [Status], DATEPART(ISOWK, ReportItems.CreationDate) as KW from StatusHistories as h
left join ReportItemStatus on h.ChangedFromID = ReportItemStatus.ItemStatusID
left join ReportItems on h.ReportItemID = ReportItems.ReportItemID
where h.ReportItemID in (select ReportItemID from reportitems where reportitemid in 
	(select reportitemid from ReportItemAttributeValues where attributeid in 
		(select Attributeid from Attributes where AttributeShort = 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeOptionShort = 'Suchkreis_Status')))
and h.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
	(select reportid from reports where reportcollectionid in 
		(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
			(select FolderID from folders where ProjectID in 
				(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
and h.ChangedFromID in (select ItemStatusID from ReportItemStatus where StatusType = 7 and ItemStatusName like 'offen%')
and not exists (select * from StatusHistories where ReportItemID = h.ReportItemID and ChangeDate < h.ChangeDate)
and DATEPART(yyyy, ReportItems.CreationDate) = {1}
group by ReportItems.CreationDate)
union all
(select 'geparkt' as [Status], (case when StatusHistories.StatusHistoryID is not null then (DATEPART(ISOWK, StatusHistories.ChangeDate)) else (DATEPART(ISOWK, ReportItems.CreationDate)) end) as KW
from ReportItems 
left join StatusHistories  on StatusHistories.ReportItemID = ReportItems.ReportItemID left join ReportItemStatus on StatusHistories.ChangedToID = ReportItemStatus.ItemStatusID
where ReportItems.ReportItemID in (select ReportItemID from reportitems where reportitemid in 
	(select reportitemid from ReportItemAttributeValues where attributeid in 
		(select Attributeid from Attributes where AttributeShort = 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeOptionShort = 'Suchkreis_Status')))
and ReportItems.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
	(select reportid from reports where reportcollectionid in 
		(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
			(select FolderID from folders where ProjectID in 
				(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
and ((StatusHistories.StatusHistoryID is not null and StatusHistories.ChangedToID in (select ItemStatusID from ReportItemStatus where StatusType = 7 and ItemStatusName like 'Geparkt')
or (StatusHistories.StatusHistoryID is null and ReportItems.ItemStatusID in (select ItemStatusID from ReportItemStatus where StatusType = 7 and ItemStatusName like 'Geparkt'))))
and ((StatusHistories.StatusHistoryID is not null and DATEPART(yyyy, StatusHistories.ChangeDate) = {1}) 
 or (StatusHistories.StatusHistoryID is null and DATEPART(yyyy, ReportItems.CreationDate) = {1}))
group by StatusHistories.ChangeDate, ReportItems.CreationDate, ReportItems.ReportItemID, StatusHistories.StatusHistoryID)
union all
(select 'geparkt' as [Status], DATEPART(ISOWK, min(h.ChangeDate)) as KW from StatusHistories as h
left join ReportItemStatus on h.ChangedFromID = ReportItemStatus.ItemStatusID
left join ReportItems on h.ReportItemID = ReportItems.ReportItemID
where h.ReportItemID in (select ReportItemID from reportitems where reportitemid in 
	(select reportitemid from ReportItemAttributeValues where attributeid in 
		(select Attributeid from Attributes where AttributeShort = 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeOptionShort = 'Suchkreis_Status')))
and h.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
	(select reportid from reports where reportcollectionid in 
		(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
			(select FolderID from folders where ProjectID in 
				(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
and h.ChangedFromID in (select ItemStatusID from ReportItemStatus where StatusType = 7 and ItemStatusName like 'Geparkt')
and not exists (select * from StatusHistories where ReportItemID = h.ReportItemID and ChangeDate < h.ChangeDate)
and DATEPART(yyyy, h.ChangeDate) = {1}
group by ReportItems.CreationDate)
union all
(select 'abbruch' as [Status], (case when StatusHistories.StatusHistoryID is not null then (DATEPART(ISOWK, StatusHistories.ChangeDate)) else (DATEPART(ISOWK, ReportItems.CreationDate)) end) as KW
from ReportItems 
left join StatusHistories  on StatusHistories.ReportItemID = ReportItems.ReportItemID left join ReportItemStatus on StatusHistories.ChangedToID = ReportItemStatus.ItemStatusID
where ReportItems.ReportItemID in (select ReportItemID from reportitems where reportitemid in 
	(select reportitemid from ReportItemAttributeValues where attributeid in 
		(select Attributeid from Attributes where AttributeShort = 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeOptionShort = 'Suchkreis_Status')))
and ReportItems.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
	(select reportid from reports where reportcollectionid in 
		(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
			(select FolderID from folders where ProjectID in 
				(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
and ((StatusHistories.StatusHistoryID is not null and StatusHistories.ChangedToID in (select ItemStatusID from ReportItemStatus where StatusType = 6 and (ItemStatusName like 'Abruch' or ItemStatusName like 'Abbruch'))
or (StatusHistories.StatusHistoryID is null and ReportItems.ItemStatusID in (select ItemStatusID from ReportItemStatus where StatusType = 6 and (ItemStatusName like 'Abruch' or ItemStatusName like 'Abbruch')))))
and ((StatusHistories.StatusHistoryID is not null and DATEPART(yyyy, StatusHistories.ChangeDate) = {1}) 
 or (StatusHistories.StatusHistoryID is null and DATEPART(yyyy, ReportItems.CreationDate) = {1}))
group by StatusHistories.ChangeDate, ReportItems.CreationDate, ReportItems.ReportItemID, StatusHistories.StatusHistoryID)
union all
(select 'abbruch' as [Status], DATEPART(ISOWK, min(h.ChangeDate)) as KW from StatusHistories as h
left join ReportItemStatus on h.ChangedFromID = ReportItemStatus.ItemStatusID
left join ReportItems on h.ReportItemID = ReportItems.ReportItemID
where h.ReportItemID in (select ReportItemID from reportitems where reportitemid in 
	(select reportitemid from ReportItemAttributeValues where attributeid in 
		(select Attributeid from Attributes where AttributeShort = 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeOptionShort = 'Suchkreis_Status')))
and h.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
	(select reportid from reports where reportcollectionid in 
		(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
			(select FolderID from folders where ProjectID in 
				(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
and h.ChangedFromID in (select ItemStatusID from ReportItemStatus where StatusType = 6 and (ItemStatusName like 'Abruch' or ItemStatusName like 'Abbruch'))
and not exists (select * from StatusHistories where ReportItemID = h.ReportItemID and ChangeDate < h.ChangeDate)
and DATEPART(yyyy, h.ChangeDate) = {1}
group by ReportItems.CreationDate)
union all
(select 'fertig' as [Status], (case when StatusHistories.StatusHistoryID is not null then (DATEPART(ISOWK, StatusHistories.ChangeDate)) else (DATEPART(ISOWK, ReportItems.CreationDate)) end) as KW
from ReportItems 
left join StatusHistories  on StatusHistories.ReportItemID = ReportItems.ReportItemID left join ReportItemStatus on StatusHistories.ChangedToID = ReportItemStatus.ItemStatusID
where ReportItems.ReportItemID in (select ReportItemID from reportitems where reportitemid in 
	(select reportitemid from ReportItemAttributeValues where attributeid in 
		(select Attributeid from Attributes where AttributeShort = 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeOptionShort = 'Suchkreis_Status')))
and ReportItems.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
	(select reportid from reports where reportcollectionid in 
		(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
			(select FolderID from folders where ProjectID in 
				(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
and ((StatusHistories.StatusHistoryID is not null and StatusHistories.ChangedToID in (select ItemStatusID from ReportItemStatus where StatusType = 4)
	or (StatusHistories.StatusHistoryID is null and ReportItems.ItemStatusID in (select ItemStatusID from ReportItemStatus where StatusType = 4))))
and ((StatusHistories.StatusHistoryID is not null and DATEPART(yyyy, StatusHistories.ChangeDate) = {1}) 
	or (StatusHistories.StatusHistoryID is null and DATEPART(yyyy, ReportItems.CreationDate) = {1}))
group by StatusHistories.ChangeDate, ReportItems.CreationDate, ReportItems.ReportItemID, StatusHistories.StatusHistoryID)
union all
(select 'fertig' as [Status], DATEPART(ISOWK, min(h.ChangeDate)) as KW from StatusHistories as h
left join ReportItemStatus on h.ChangedFromID = ReportItemStatus.ItemStatusID
left join ReportItems on h.ReportItemID = ReportItems.ReportItemID
where h.ReportItemID in (select ReportItemID from reportitems where reportitemid in 
	(select reportitemid from ReportItemAttributeValues where attributeid in 
		(select Attributeid from Attributes where AttributeShort = 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeOptionShort = 'Suchkreis_Status')))
and h.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
	(select reportid from reports where reportcollectionid in 
		(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
			(select FolderID from folders where ProjectID in 
				(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
and h.ChangedFromID in (select ItemStatusID from ReportItemStatus where StatusType = 4)
and not exists (select * from StatusHistories where ReportItemID = h.ReportItemID and ChangeDate < h.ChangeDate)
and DATEPART(yyyy, h.ChangeDate) = {1}
group by ReportItems.CreationDate)
) as [inner]
group by [Status], KW"},
                    // Suchkreis Aktivitäten Einzellinie je Woche
                    new ChartItem { ChartItemID = 18, ChartItemShort = ProLocalization.resMan.GetString("Chart_Name_Case_14_MIG"), ChartItemDescription = "", NeedsYear = true, ChartViewType = ChartViewType.FullStackedLine, ChartItemSQL = @"update ReportItemAttributeValues set AttributeOptionID = [Value] where Attributeid in (select AttributeID from attributes where attributedatatype in (0, 1, 9)) and IsNumeric([Value]+ '.e0')=1 and [Value] in (select AttributeOptionID from AttributeOptions);
DECLARE @Out TABLE (Gruppe nvarchar(50), KW int, Anzahl int );
DECLARE @cnt INT = 1;
WHILE @cnt <= DATEPART(ISOWK, '{1}-12-28') and ({1} < DATEPART(yyyy, GetDate()) or @cnt <= DATEPART(ISOWK, GetDate()))
BEGIN
	--Interesse Suchkreis
	INSERT INTO @Out
	select 'Interesse Suchkreis', @cnt, count(distinct ReportItemID) from ReportItemAttributeValues 
	left join (
	select AttributeValueID, max(ChangeDate) as ChangeDate from AttributeValueHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by AttributeValueID
	) as avh
	on ReportItemAttributeValues.ReportItemAttributeValueID = avh.AttributeValueID
	left join AttributeValueHistories on ReportItemAttributeValues.ReportItemAttributeValueID = AttributeValueHistories.AttributeValueID and avh.ChangeDate = AttributeValueHistories.ChangeDate 
	where AttributeId in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung')
	and ReportItemID in (select ReportItemID from ReportItemAttributeValues where 
		AttributeId in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionShort like 'Rückläufe_Suchkreis_von_MNB_erhalten')
	and IsDeleted =0
	and (DATEPART(yyyy, CreationDate) < {1} or DATEPART(ISOWK, CreationDate) <= @cnt)
	and DATEPART(yyyy, CreationDate) <= {1})
	and ReportItemID not in (select ReportItemID from ReportItems where reportid in 
		(select reportid from reports where reportcollectionid in 
			(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
				(select FolderID from folders where ProjectID in 
					(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))

	and( 
		(AttributeValueHistories.AttributeValueHistoryID is null
		 and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Interesse MNB'))
         and not exists (select * from AttributeValueHistories as h where ReportItemAttributeValues.ReportItemAttributeValueID = h.AttributeValueID)
		or (AttributeValueHistories.AttributeValueHistoryID is null
		 and exists (select * from AttributeValueHistories as h right join (
		 select AttributeValueID, max(ChangeDate) as ChangeDate from AttributeValueHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by AttributeValueID
		 ) as hi on h.AttributeValueID = hi.AttributeValueID and h.ChangeDate = hi.ChangeDate 
		 where ReportItemAttributeValues.ReportItemAttributeValueID = h.AttributeValueID 
		 and h.ChangedFromID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Interesse MNB') and DATEPART(ISOWK, h.ChangeDate) >= @cnt and DATEPART(yyyy, h.ChangeDate) >= {1})
		)
		or (AttributeValueHistories.AttributeValueHistoryID is not null
		 and AttributeValueHistories.ChangedToID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Interesse MNB')
	));
	--Kein Interesse Suchkreis 
	INSERT INTO @Out
	select 'Kein Interesse Suchkreis', @cnt, count(distinct ReportItemID) from ReportItemAttributeValues 
	left join (
	select AttributeValueID, max(ChangeDate) as ChangeDate from AttributeValueHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by AttributeValueID
	) as avh
	on ReportItemAttributeValues.ReportItemAttributeValueID = avh.AttributeValueID
	left join AttributeValueHistories on ReportItemAttributeValues.ReportItemAttributeValueID = AttributeValueHistories.AttributeValueID and avh.ChangeDate = AttributeValueHistories.ChangeDate 
	where AttributeId in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung')
	and ReportItemID in (select ReportItemID from ReportItemAttributeValues where 
		AttributeId in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionShort like 'Rückläufe_Suchkreis_von_MNB_erhalten')
	and IsDeleted =0
	and (DATEPART(yyyy, CreationDate) < {1} or DATEPART(ISOWK, CreationDate) <= @cnt)
	and DATEPART(yyyy, CreationDate) <= {1})
	and ReportItemID not in (select ReportItemID from ReportItems where reportid in 
		(select reportid from reports where reportcollectionid in 
			(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
				(select FolderID from folders where ProjectID in 
					(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))

	and( 
		(AttributeValueHistories.AttributeValueHistoryID is null
		 and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Kein Interesse MNB'))
         and not exists (select * from AttributeValueHistories as h where ReportItemAttributeValues.ReportItemAttributeValueID = h.AttributeValueID)
		or (AttributeValueHistories.AttributeValueHistoryID is null
		 and exists (select * from AttributeValueHistories as h right join (
		 select AttributeValueID, max(ChangeDate) as ChangeDate from AttributeValueHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by AttributeValueID
		 ) as hi on h.AttributeValueID = hi.AttributeValueID and h.ChangeDate = hi.ChangeDate 
		 where ReportItemAttributeValues.ReportItemAttributeValueID = h.AttributeValueID 
		 and h.ChangedFromID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Kein Interesse MNB') and DATEPART(ISOWK, h.ChangeDate) >= @cnt and DATEPART(yyyy, h.ChangeDate) >= {1})
		)
		or (AttributeValueHistories.AttributeValueHistoryID is not null
		 and AttributeValueHistories.ChangedToID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Kein Interesse MNB')
	));
	--Abfrage Suchkreis
	INSERT INTO @Out
	select 'Abfrage Suchkreis', @cnt, count(distinct ReportItemID) from ReportItemAttributeValues 
	left join (
	select AttributeValueID, max(ChangeDate) as ChangeDate from AttributeValueHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by AttributeValueID
	) as avh
	on ReportItemAttributeValues.ReportItemAttributeValueID = avh.AttributeValueID
	left join AttributeValueHistories on ReportItemAttributeValues.ReportItemAttributeValueID = AttributeValueHistories.AttributeValueID and avh.ChangeDate = AttributeValueHistories.ChangeDate 
	where AttributeId in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung')
	and ReportItemID in (select ReportItemID from ReportItemAttributeValues where 
		AttributeId in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionShort like 'Rückläufe_Suchkreis_von_MNB_erhalten')
	and IsDeleted =0
	and (DATEPART(yyyy, CreationDate) < {1} or DATEPART(ISOWK, CreationDate) <= @cnt)
	and DATEPART(yyyy, CreationDate) <= {1})
	and ReportItemID not in (select ReportItemID from ReportItems where reportid in 
		(select reportid from reports where reportcollectionid in 
			(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
				(select FolderID from folders where ProjectID in 
					(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))

	and( 
		(AttributeValueHistories.AttributeValueHistoryID is null
		 and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Abstimmung MNB'))
         and not exists (select * from AttributeValueHistories as h where ReportItemAttributeValues.ReportItemAttributeValueID = h.AttributeValueID)
		or (AttributeValueHistories.AttributeValueHistoryID is null
		 and exists (select * from AttributeValueHistories as h right join (
		 select AttributeValueID, max(ChangeDate) as ChangeDate from AttributeValueHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by AttributeValueID
		 ) as hi on h.AttributeValueID = hi.AttributeValueID and h.ChangeDate = hi.ChangeDate 
		 where ReportItemAttributeValues.ReportItemAttributeValueID = h.AttributeValueID 
		 and h.ChangedFromID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Abstimmung MNB') and DATEPART(ISOWK, h.ChangeDate) >= @cnt and DATEPART(yyyy, h.ChangeDate) >= {1})
		)
		or (AttributeValueHistories.AttributeValueHistoryID is not null
		 and AttributeValueHistories.ChangedToID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB - Bewertung') 
		 and AttributeOptionShort like 'Abstimmung MNB')
	));
	--Vorbereitung der Suchkreise
	INSERT INTO @Out
	select 'Vorbereitung der Suchkreise', @cnt, count(ReportID) from
(select distinct ReportItems.ReportID from ReportItemAttributeValues 
	left join ReportItems on ReportItemAttributeValues.ReportItemID = ReportItems.ReportItemID
	left join (
	select AttributeValueID, max(ChangeDate) as ChangeDate from AttributeValueHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by AttributeValueID
	) as avh
	on ReportItemAttributeValues.ReportItemAttributeValueID = avh.AttributeValueID
	left join AttributeValueHistories on ReportItemAttributeValues.ReportItemAttributeValueID = AttributeValueHistories.AttributeValueID and avh.ChangeDate = AttributeValueHistories.ChangeDate 
	where AttributeId in (select AttributeID from Attributes where AttributeShort like 'MNB Status ')
	and ReportItemAttributeValues.ReportItemID in (select ReportItemID from ReportItemAttributeValues where 
		AttributeId in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionShort like 'MNB_Status')
	and IsDeleted =0
	and (DATEPART(yyyy, CreationDate) < {1} or DATEPART(ISOWK, CreationDate) <= @cnt)
	and DATEPART(yyyy, CreationDate) <= {1})
	and ReportItemAttributeValues.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
		(select reportid from reports where reportcollectionid in 
			(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
				(select FolderID from folders where ProjectID in 
					(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))

	and( 
		(AttributeValueHistories.AttributeValueHistoryID is null
		 and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB Status ') 
		 and AttributeOptionShort like 'Frei zur Bewertung'))
         and not exists (select * from AttributeValueHistories as h where ReportItemAttributeValues.ReportItemAttributeValueID = h.AttributeValueID)
		or (AttributeValueHistories.AttributeValueHistoryID is null
		 and exists (select * from AttributeValueHistories as h right join (
		 select AttributeValueID, max(ChangeDate) as ChangeDate from AttributeValueHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by AttributeValueID
		 ) as hi on h.AttributeValueID = hi.AttributeValueID and h.ChangeDate = hi.ChangeDate 
		 where ReportItemAttributeValues.ReportItemAttributeValueID = h.AttributeValueID 
		 and h.ChangedFromID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB Status ') 
		 and AttributeOptionShort like 'Frei zur Bewertung') and DATEPART(ISOWK, h.ChangeDate) >= @cnt and DATEPART(yyyy, h.ChangeDate) >= {1})
		)
		or (AttributeValueHistories.AttributeValueHistoryID is not null
		 and AttributeValueHistories.ChangedToID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB Status ') 
		 and AttributeOptionShort like 'Frei zur Bewertung')
	))
	union all
	select distinct ReportItems.ReportID from ReportItemAttributeValues 
		left join ReportItems on ReportItemAttributeValues.ReportItemID = ReportItems.ReportItemID
		left join ReportItemStatus on ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID
		left join StatusHistories on ReportItems.ReportItemID = StatusHistories.ReportItemID
	where 
		ReportItemAttributeValues.AttributeId in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') 
		and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'Meilenstein') and AttributeOptionShort like 'Suchkreis_an_MNB_Versendet')
		and ReportItems.IsDeleted =0
		and ReportItemAttributeValues.IsDeleted =0
		and (DATEPART(yyyy, ReportItems.CreationDate) < {1} or DATEPART(ISOWK, ReportItems.CreationDate) <= @cnt)
		and DATEPART(yyyy, ReportItems.CreationDate) <= {1}
		and ReportItemAttributeValues.ReportItemID not in (select ReportItemID from ReportItems where reportid in 
			(select reportid from reports where reportcollectionid in 
				(select reportcollectionid from reportcollections where CollectionLong like '%Kandidat%' or FolderID in 
					(select FolderID from folders where ProjectID in 
						(select ProjectID from Projects where ProjectShort like '%Vorlage%')))))
		and( 
			(StatusHistories.StatusHistoryID is null
				and AttributeOptionID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB Status ') 
				and AttributeOptionShort like 'Frei zur Bewertung'))
				and not exists (select * from StatusHistories as h where ReportItems.ReportItemID = h.ReportItemID)
			or (StatusHistories.StatusHistoryID is null
				and exists (select * from StatusHistories as h right join (
				select ReportItemID, max(ChangeDate) as ChangeDate from StatusHistories where (DATEPART(yyyy, ChangeDate) < {1} or DATEPART(ISOWK, ChangeDate) <= @cnt) and DATEPART(yyyy, ChangeDate) <= {1} group by ReportItemID
				) as hi on h.ReportItemID = hi.ReportItemID and h.ChangeDate = hi.ChangeDate 
				where StatusHistories.ReportItemID = h.ReportItemID 
				and h.ChangedFromID in (select AttributeOptionID from AttributeOptions where AttributeID in (select AttributeID from Attributes where AttributeShort like 'MNB Status ') 
				and AttributeOptionShort like 'Frei zur Bewertung') and DATEPART(ISOWK, h.ChangeDate) >= @cnt and DATEPART(yyyy, h.ChangeDate) >= {1})
			)
			or (StatusHistories.StatusHistoryID is not null
				and StatusHistories.ChangedToID in (select ItemStatusID from ReportItemStatus where StatusType =4)
	))
	group by ReportID
	having COUNT(ReportID) = 2
	) as i;
	--Erstellung Suchkreise 
	INSERT INTO @Out
	select 'Erstellung Suchkreise', @cnt, count(*) from Projects as p where not exists (select * from Projects where ProjectShort like p.ProjectShort+'\__%' ESCAPE '\' and DATEPART(yyyy, CreationDate) = {1} AND DATEPART(ISOWK, CreationDate)<=@cnt)
	and ProjectShort like '____\____' ESCAPE '\'
	and ProjectLong not like '%Vorlage%'
	and DATEPART(yyyy, CreationDate) = {1}
	and DATEPART(ISOWK, CreationDate)<=@cnt;
SET @cnt = @cnt + 1;
END
SELECT * FROM @Out ORDER BY KW;"}
        };
    }
}
