namespace Director.Manuscript
{
    /// <summary>
    /// Marks a node that other nodes' outputs can lead into.
    /// </summary>
    public interface IActionInput
    {
    }
}
