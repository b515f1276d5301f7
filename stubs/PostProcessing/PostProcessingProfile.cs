// Stand-in for Unity's post-processing stack v1 (UnityEngine.PostProcessing; the package cannot be had here): the profile asset, the behaviour that holds it, and the model base. Plain data, nothing is rendered.
using System;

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

	[Serializable]
	public abstract class PostProcessingModel
	{
		[SerializeField] bool m_Enabled;

		public bool enabled
		{
			get => m_Enabled;
			set => m_Enabled = value;
		}
	}
}
