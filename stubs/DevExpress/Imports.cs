// Stand-in for DevExpress namespaces that are only imported (not available here): only what Gartetix.GartetixX.Data calls.
// Each namespace needs one type to exist for a `using` to compile; nothing from them is used.
namespace DevExpress.Export.Xl { internal static class NamespaceMarker { } }
namespace DevExpress.Office.Utils { internal static class NamespaceMarker { } }
namespace DevExpress.XtraTab { internal static class NamespaceMarker { } }
namespace DevExpress.XtraTreeList { internal static class NamespaceMarker { } }
