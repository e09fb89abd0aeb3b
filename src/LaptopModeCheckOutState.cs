
/*
 * Checkout states 0 to 3 with keyed descriptions; NoCheckout is 0 and therefore the default of an
 * unset field.
 */
namespace Gartetix.GartetixX.Data;

public enum LaptopModeCheckOutState
{
    [LocalEnumDescription("NoCheckout")]
    NoCheckout = 0,
    [LocalEnumDescription("PartialCheckout")]
    PartialCheckout = 1,
    [LocalEnumDescription("CompleteCheckout")]
    CompleteCheckout = 2,
    [LocalEnumDescription("NotMigrated")]    
    NotMigrated=3
}
