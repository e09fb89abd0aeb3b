/*
 * Schema migration that creates the StorePaymentReturnInvoices table on upgrade and drops it on
 * downgrade. The other half of this partial class supplies its migration id and target model to
 * Entity Framework.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class migration_3 : DbMigration
    {
        public override void Up()
        {
            // Only Id is an identity primary key, and no foreign keys or indexes are declared.
            // Strings and dates without nullable: false become nullable columns. Decimals keep two
            // places, so a rate of 3.6725 is stored with two decimals.
            CreateTable("dbo.StorePaymentReturnInvoices", c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    invoice_no = c.Int(nullable: false),
                    storepaymentreturnId = c.Int(nullable: false),
                    po_no = c.String(),
                    invoice_ref = c.String(),
                    ref_date = c.DateTime(),
                    PLoaction = c.String(),
                    invDate = c.DateTime(),
                    VAType = c.Int(nullable: false),
                    VATP = c.Decimal(nullable: false, precision: 18, scale: 2),
                    CurrencyId = c.Int(nullable: false),
                    ExchangeRates = c.Decimal(nullable: false, precision: 18, scale: 2),
                    InvoiceType = c.String(),
                    InvNote = c.String(),
                    cdate = c.DateTime(),
                    iuser = c.Int(nullable: false),
                    isactive = c.Boolean(nullable: false),
                    TaxInszEmratesId = c.Int(nullable: false),
                    InvoiceTypeName = c.String(),
                    InvNotes = c.String(),
                    EligibleForVAT = c.Boolean(nullable: false),
                })
                .PrimaryKey(t => t.Id);
        }

        public override void Down()
        {
            // Up creates nothing but this table, so dropping it undoes Up completely, along with
            // every row it holds.
            DropTable("dbo.StorePaymentReturnInvoices");
        }
    }
}
