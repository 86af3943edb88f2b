/*
 * Which conversation option is chosen by default, or none at all.
 */
namespace Director.Manuscript.Actions
{
    public enum DefaultConversationOption
    {
        None, Right, TopRight, BottomRight
    }
}
