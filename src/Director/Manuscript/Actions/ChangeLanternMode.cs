/*
 * The three ways a lantern action can change the lantern's state.
 */
namespace Director.Manuscript.Actions
{
    public enum ChangeLanternMode {
        Pickup,
        Drop,
        SoftPickup 
    }
}
