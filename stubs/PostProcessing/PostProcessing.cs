// Stand-in for Unity's Post Processing Stack v1 (UnityEngine.PostProcessing): the behaviour keeps its profile; the
// components' static switches (additions of this game's copy) keep what the options set. Nothing is rendered.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public sealed class ColorGradingComponent
    {
        public static float BrightnessBooster;
    }

    public sealed class TaaComponent
    {
        public static bool Allow = true;
    }

    public sealed class FxaaComponent
    {
        public static bool Allow = true;
    }

    public sealed class AmbientOcclusionComponent
    {
        public static bool Allow = true;
    }
}
