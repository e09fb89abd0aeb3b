/*
 * Kinds of report-related data entities, numbered implicitly from ReportCollection 0 to Company
 * 13, so member order fixes each value.
 */
using System;

namespace Gartetix.GartetixX.Data
{
    public enum DataTypeEntity
    {
        ReportCollection,
        Report,
        ReportItem,
        Chapter,
        ProjectPartner,
        InvolvedEmployees,
        ReportItemImage,
        ReportCollectionImage,
        ReportDocument,
        Attribute,
        TextBlockTemplate,
        AttributeOption,
        ReportTextBlock,
        Company
    }
}
