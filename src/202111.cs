using System;
using System.Data.Entity.Migrations;

namespace Gartetix.GartetixX.Data;

using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.History;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Annotations;
using System.Resources;
using System.Linq.Expressions;

[GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
public sealed class migration_10 : DbMigration, IMigrationMetadata
{
    
    public override void Up()
    {
        CreateTable(
            "dbo.SearchValues",
            c => new
                {
                    Guid = c.Guid(nullable: false),
                    IntValue = c.Int(nullable: false),
                    StringValue = c.String(nullable: false, maxLength: 128),
                    StampValue = c.DateTime(nullable: false),
                })
            .PrimaryKey(t => new { t.Guid, t.IntValue, t.StringValue });
        
        AddColumn("dbo.WorkLogs", "ItemId", c => c.Int());
        AlterColumn("dbo.Projects", "HeaderText", c => c.String());
        AlterColumn("dbo.Projects", "FooterText", c => c.String());
        AlterColumn("dbo.Reports", "IndividualTextOneText", c => c.String());
        AlterColumn("dbo.Reports", "IndividualTextTwoText", c => c.String());
        AlterColumn("dbo.Reports", "IndividualTextEndText", c => c.String());
        AlterColumn("dbo.ReportCollections", "HeaderText", c => c.String());
        AlterColumn("dbo.ReportCollections", "FooterText", c => c.String());
        AlterColumn("dbo.ReportItems", "ReportItemContentText", c => c.String());
        AlterColumn("dbo.ReportItems", "ReportItemComment", c => c.String());
        AlterColumn("dbo.ReportItems", "ReportItemFreeText", c => c.String());
        AlterColumn("dbo.TextBlockTemplates", "ContentText", c => c.String());
    }
    
    public override void Down()
    {
        AlterColumn("dbo.TextBlockTemplates", "ContentText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.ReportItems", "ReportItemFreeText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.ReportItems", "ReportItemComment", c => c.String(maxLength: 4000));
        AlterColumn("dbo.ReportItems", "ReportItemContentText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.ReportCollections", "FooterText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.ReportCollections", "HeaderText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.Reports", "IndividualTextEndText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.Reports", "IndividualTextTwoText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.Reports", "IndividualTextOneText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.Projects", "FooterText", c => c.String(maxLength: 4000));
        AlterColumn("dbo.Projects", "HeaderText", c => c.String(maxLength: 4000));
        DropColumn("dbo.WorkLogs", "ItemId");
        DropTable("dbo.SearchValues");
    }
    
    string IMigrationMetadata.Id => "201705042101572_migration_10";

    string IMigrationMetadata.Source => null;

    string IMigrationMetadata.Target => Resources.GetString("Target");
    
    private readonly ResourceManager Resources = new ResourceManager(typeof(migration_10));
}
