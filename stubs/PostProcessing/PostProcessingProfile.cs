// Stand-in for Unity's post-processing stack v1 (UnityEngine.PostProcessing; the package cannot be had here): the profile asset and the behaviour that holds it. Plain data, nothing is rendered.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject
	{
		public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
		public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
		public BloomModel bloom = new BloomModel();
		public ColorGradingModel colorGrading = new ColorGradingModel();
		public VignetteModel vignette = new VignetteModel();
	}

	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}
}
