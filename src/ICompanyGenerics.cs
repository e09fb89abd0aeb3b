/*
 * Contract for basic company fields: names, address and post box parts, homepage, UID, an image, a
 * disabled flag, and creation and last-change times. Every member is a read-write property, so an
 * implementer must accept setting each one.
 */
using System;

namespace Gartetix.GartetixX.Data
{
    public interface ICompanyGenerics
    {
        string CompanyShort { get; set; }
        string CompanyLong { get; set; }
        string CompanyAddress { get; set; }
        string CompanyCountry { get; set; }
        string CompanyCity { get; set; }
        string CompanyPostBoxPostalCode { get; set; }
        string CompanyPostBoxNumber { get; set; }
        string CompanyPostalCode { get; set; }
        string CompanyState { get; set; }
        string CompanyHomepage { get; set; }
        string CompanyUID { get; set; }
        BinaryImage CompanyImage { get; set; }
        bool CompanyIsDisabled { get; set; }
        DateTime LastModifiedDate { get; set; }
        DateTime CreationDate { get; set; }
    }
}
