/*
 * Seven options, 0 to 6, for how a template control is placed or printed; DockOnRightOfField is
 * the default.
 */
namespace Gartetix.GartetixX.Data;
public enum Gartetix7TemplateControlDependencyType
{
    DockOnRightOfField = 0,
    DockOnPageTop = 1,
    DockOnPageBottom = 2,
    DockOnPageLeft = 3,
    DockOnPageRight = 4,
    AutomaticWidth = 5,
    NotPrintIfEmpty = 6
}
