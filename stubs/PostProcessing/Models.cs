// Stand-in for Unity's post-processing stack v1 models (UnityEngine.PostProcessing): each keeps a settings struct; `settings` hands out a copy that takes effect only when assigned back. Only the fields the game uses, with v1's defaults.
using System;

namespace UnityEngine.PostProcessing
{
	/// <summary>
	/// Settings are all these models hold; v1's models also inherit an enabled flag from
	/// PostProcessingModel, which none of them has here.
	/// </summary>
	[Serializable]
	public class DepthOfFieldModel
	{
		[Serializable]
		public struct Settings
		{
			public float focusDistance;
			public float aperture;
			public float focalLength;

			public static Settings defaultSettings => new Settings { focusDistance = 10f, aperture = 5.6f, focalLength = 50f };
		}

		[SerializeField] Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get => m_Settings;
			set => m_Settings = value;
		}
	}

	[Serializable]
	public class ChromaticAberrationModel
	{
		[Serializable]
		public struct Settings
		{
			public float intensity;

			public static Settings defaultSettings => new Settings { intensity = 0.1f };
		}

		[SerializeField] Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get => m_Settings;
			set => m_Settings = value;
		}
	}

	[Serializable]
	public class BloomModel
	{
		[Serializable]
		public struct LensDirtSettings
		{
			public float intensity;
		}

		[Serializable]
		public struct Settings
		{
			public LensDirtSettings lensDirt;

			public static Settings defaultSettings => new Settings { lensDirt = new LensDirtSettings { intensity = 3f } };
		}

		[SerializeField] Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get => m_Settings;
			set => m_Settings = value;
		}
	}

	[Serializable]
	public class ColorGradingModel
	{
		[Serializable]
		public struct BasicSettings
		{
			public float saturation;
			public float contrast;
		}

		[Serializable]
		public struct ChannelMixerSettings
		{
			public Vector3 red;
			public Vector3 green;
			public Vector3 blue;
		}

		[Serializable]
		public struct Settings
		{
			public BasicSettings basic;
			public ChannelMixerSettings channelMixer;

			public static Settings defaultSettings => new Settings
			{
				basic = new BasicSettings { saturation = 1f, contrast = 1f },
				channelMixer = new ChannelMixerSettings { red = new Vector3(1f, 0f, 0f), green = new Vector3(0f, 1f, 0f), blue = new Vector3(0f, 0f, 1f) },
			};
		}

		[SerializeField] Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get => m_Settings;
			set => m_Settings = value;
		}
	}

	[Serializable]
	public class VignetteModel
	{
		[Serializable]
		public struct Settings
		{
			public Color color;
			public float roundness;

			public static Settings defaultSettings => new Settings { color = new Color(0f, 0f, 0f, 1f), roundness = 1f };
		}

		[SerializeField] Settings m_Settings = Settings.defaultSettings;

		public Settings settings
		{
			get => m_Settings;
			set => m_Settings = value;
		}
	}
}
