using DevExpress.XtraEditors;

namespace Gartetix.GartetixX.Data
{
    public partial class AttributeCollectionEditorForm : XtraForm
    {
    }
}
