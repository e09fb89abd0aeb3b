
/*
 * Tracks unsaved edits to one report collection setting. Each property setter stores the new
 * value, raises its own ChangeTo_ flag and marks the whole record as changed, so a caller can tell
 * which values were edited and whether anything was. Setting ReportCollectionSettingChanged to
 * false is the one step that clears every ChangeTo_ flag; stored values stay as they are. Values
 * loaded through the setters therefore count as edits until that reset is done.
 */
namespace Gartetix.GartetixX.Data.UnsavedChanges;

/// <summary>
/// Each stored value pairs with a public ChangeTo_ flag that is false at construction and becomes
/// true the first time the matching setter runs.
/// </summary>
public class UnsavedChanges_ReportCollectionSetting
{
    /// <summary>
    /// Becomes true on any property write below and goes back to false only when false is assigned
    /// through ReportCollectionSettingChanged.
    /// </summary>
    private bool _reportCollectionSettingChanged;

    /// <summary>
    /// The ChangeTo_ flags are public fields, so callers can also set or clear one directly; doing
    /// so does not touch the overall changed state.
    /// </summary>
    public bool ChangeTo_PrintReportStatusLabel_Draft = false;
    private bool _printReportStatusLabel_Draft;

    public bool ChangeTo_PrintReportStatusLabel_DraftGerman = false;
    private bool _printReportStatusLabel_DraftGerman;

    public bool ChangeTo_PrintReportStatusLabel_Concept = false;
    private bool _printReportStatusLabel_Concept;

    public bool ChangeTo_PrintReportStatusLabel_Clearance = false;
    private bool _printReportStatusLabel_Clearance;

    public bool ChangeTo_PrintReportStatusLabel_WorkingBasis = false;
    private bool _printReportStatusLabel_WorkingBasis;

    public bool ChangeTo_PrintReportStatusLabel_Rework = false;
    private bool _printReportStatusLabel_Rework;

    public bool ChangeTo_PrintReportStatusLabel_Sent = false;
    private bool _printReportStatusLabel_Sent;

    public bool ChangeTo_PrintReportStatusLabel_ComplementAndAdjustment = false;
    private bool _printReportStatusLabel_ComplementAndAdjustment;

    public bool ChangeTo_PrintReportStatusLabel_Revision1 = false;
    private bool _printReportStatusLabel_Revision1;

    public bool ChangeTo_PrintReportStatusLabel_Revision2 = false;
    private bool _printReportStatusLabel_Revision2;

    public bool ChangeTo_PrintReportStatusLabel_Revision = false;
    private bool _printReportStatusLabel_Revision;

    public bool ChangeTo_PrintReportStatusLabel_Final = false;
    private bool _printReportStatusLabel_Final;

    /// <summary>
    /// Flag for the ItemSortingForReports property, whose name is plural while this flag and its
    /// backing field are singular.
    /// </summary>
    public bool ChangeTo_ItemSortingForReport = false;
    private ItemSortingForReport _itemSortingForReport;
    /// <summary>
    /// Plain auto-property with no tracking: assigning it raises no flag and leaves the changed
    /// state as it is.
    /// </summary>
    public int ReportCollectionSettingID { get; set; }

    public bool
        ReportCollectionSettingChanged

    {
        get => _reportCollectionSettingChanged;
        set
        {
            // Only a false assignment clears the per-field flags; assigning true leaves them as
            // they are, which marks the record changed without naming any field.
            if (!value)
            {
                ChangeTo_PrintReportStatusLabel_Draft = false;
                ChangeTo_PrintReportStatusLabel_DraftGerman = false;
                ChangeTo_PrintReportStatusLabel_Concept = false;
                ChangeTo_PrintReportStatusLabel_Clearance = false;
                ChangeTo_PrintReportStatusLabel_WorkingBasis = false;
                ChangeTo_PrintReportStatusLabel_Rework = false;
                ChangeTo_PrintReportStatusLabel_Sent = false;
                ChangeTo_PrintReportStatusLabel_ComplementAndAdjustment = false;
                ChangeTo_PrintReportStatusLabel_Revision = false;
                ChangeTo_PrintReportStatusLabel_Revision1 = false;
                ChangeTo_PrintReportStatusLabel_Revision2 = false;
                ChangeTo_PrintReportStatusLabel_Final = false;
                ChangeTo_ItemSortingForReport = false;
            }

            // Stored after the flags are cleared, so a false assignment leaves the record with no
            // field marked and the overall flag off.
            _reportCollectionSettingChanged = value;
        }
    }

    public bool
        PrintReportStatusLabel_Draft

    {
        get => _printReportStatusLabel_Draft;
        set
        {
            // No comparison with the old value: if Draft is already true and true is assigned
            // again, ChangeTo_PrintReportStatusLabel_Draft and ReportCollectionSettingChanged both
            // become true anyway.
            ChangeTo_PrintReportStatusLabel_Draft = true;
            _printReportStatusLabel_Draft = value;
            // Goes through the property setter with true, so the other ChangeTo_ flags are kept
            // rather than cleared.
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_DraftGerman

    {
        get => _printReportStatusLabel_DraftGerman;
        set
        {
            // Same flag, store and mark sequence as the Draft setter.
            ChangeTo_PrintReportStatusLabel_DraftGerman = true;
            _printReportStatusLabel_DraftGerman = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_Concept

    {
        get => _printReportStatusLabel_Concept;
        set
        {
            // Marks only the Concept flag; other status labels keep their flags.
            ChangeTo_PrintReportStatusLabel_Concept = true;
            _printReportStatusLabel_Concept = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_Clearance

    {
        get => _printReportStatusLabel_Clearance;
        set
        {
            ChangeTo_PrintReportStatusLabel_Clearance = true;
            _printReportStatusLabel_Clearance = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_WorkingBasis

    {
        get => _printReportStatusLabel_WorkingBasis;
        set
        {
            ChangeTo_PrintReportStatusLabel_WorkingBasis = true;
            _printReportStatusLabel_WorkingBasis = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_Rework

    {
        get => _printReportStatusLabel_Rework;
        set
        {
            // Marks Rework alone, with the record marked changed as in the other setters.
            ChangeTo_PrintReportStatusLabel_Rework = true;
            _printReportStatusLabel_Rework = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_Sent

    {
        get => _printReportStatusLabel_Sent;
        set
        {
            ChangeTo_PrintReportStatusLabel_Sent = true;
            _printReportStatusLabel_Sent = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_ComplementAndAdjustment

    {
        get => _printReportStatusLabel_ComplementAndAdjustment;
        set
        {
            ChangeTo_PrintReportStatusLabel_ComplementAndAdjustment = true;
            _printReportStatusLabel_ComplementAndAdjustment = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_Revision1

    {
        get => _printReportStatusLabel_Revision1;
        set
        {
            // Revision1, Revision2 and Revision each have their own flag, so editing one leaves
            // the other two unmarked.
            ChangeTo_PrintReportStatusLabel_Revision1 = true;
            _printReportStatusLabel_Revision1 = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_Revision2

    {
        get => _printReportStatusLabel_Revision2;
        set
        {
            ChangeTo_PrintReportStatusLabel_Revision2 = true;
            _printReportStatusLabel_Revision2 = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_Revision

    {
        get => _printReportStatusLabel_Revision;
        set
        {
            ChangeTo_PrintReportStatusLabel_Revision = true;
            _printReportStatusLabel_Revision = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public bool
        PrintReportStatusLabel_Final

    {
        get => _printReportStatusLabel_Final;
        set
        {
            // Final follows the same pattern; clearing it again requires a false assignment to
            // ReportCollectionSettingChanged.
            ChangeTo_PrintReportStatusLabel_Final = true;
            _printReportStatusLabel_Final = value;
            ReportCollectionSettingChanged = true;
        }
    }

    public ItemSortingForReport
        ItemSortingForReports

    {
        get => _itemSortingForReport;
        set
        {
            // Sets the singular ChangeTo_ItemSortingForReport flag; the new sorting value is
            // stored as given, with no comparison to the old one.
            ChangeTo_ItemSortingForReport = true;
            _itemSortingForReport = value;
            ReportCollectionSettingChanged = true;
        }
    }
}
