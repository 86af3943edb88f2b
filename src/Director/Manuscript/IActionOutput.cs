/*
 * Contract for an action that exposes the names of its outputs.
 */
namespace Director.Manuscript
{
    public interface IActionOutput
    {
        string[] OutputNames { get; }
    }
    
}
