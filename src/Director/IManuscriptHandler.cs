/*
 * Contract for running a manuscript: per-frame update, start by scene, default node, run node.
 */
namespace Director
{
    public interface IManuscriptHandler
    {
        void Update();
        string StartSceneName(string startSceneName);
        string StartManuscript(string startSceneName);
        string GetDefaultStartNode { get; }
        void RunNode(Manuscript.ManuscriptNode newNode);
    }
}
