// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
// Globale Usings und Aliasse: Namen, unter denen der Code vorhandene Typen anspricht.

// RightsManager.cs (und weitere) verwenden Path/File/Directory ohne "using System.IO;".
global using System.IO;

// LinqManagers.Attribute (u. a. Entities.Attributes) ist die Entität Gartetix.GartetixX.Data.Attribute.
global using LinqManagers = Gartetix.GartetixX.Data;

// GartetixXmodel.ReportItem (XController_Load.cs) ist Gartetix.GartetixX.Data.ReportItem.
global using GartetixXmodel = Gartetix.GartetixX.Data;
