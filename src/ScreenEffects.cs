/*
 * Animates post-processing on a private copy of the camera's profile: timed fades of brightness,
 * saturation and focus distance for loading, pause and restart, plus injury effects scaled by the
 * player's health. Each fade is a state. Its enter handlers record start and target values and
 * reset progress. Its update handlers advance a smoothed factor, apply the blends and clear the
 * state when done. Settings structs are edited as copies and must be assigned back to the profile
 * to show. States tick in LateUpdate with unscaled time, so fades run while time is suspended, and
 * GameController starts them and watches their exits.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using CydaLin;
using CydaLin.FSM;


namespace Z
{
	public class ScreenEffects : BaseStateMachine
	{
		[SerializeField] float _fadeDuration = 1f;
		[SerializeField] float _pauseBrightness = 0.3f;
		[SerializeField] float _pauseSaturation = 0.3f;
		[SerializeField] float _pauseFocusDistance = 0.5f;
		[SerializeField] AnimationCurve _focusDistanceCurve;
		[SerializeField] float _injuredContrast = 1.5f;
		[SerializeField] AnimationCurve _injuredEffectCurve;
		[SerializeField] float _injuredLensDirt = 2f;
		[SerializeField] Color _injuredVignetteColor = new Color(0.5f, 0f, 0f);
		[SerializeField] float _injuredVignetteRoundness = 0.95f;

		PostProcessingProfile _profile;

		/// <summary>
		/// Working copies of the profile's settings; edits only take effect once assigned back.
		/// </summary>
		ColorGradingModel.Settings _colorGradingSettings;
		DepthOfFieldModel.Settings _depthOfFieldSettings;
		BloomModel.Settings _bloomSettings;
		ChromaticAberrationModel.Settings _chromaticAberrationSettings;
		VignetteModel.Settings _vignetteSettings;

		float _fadeFromBrightness;
		float _fadeToBrightness;
		float _fadeFromSaturation;
		float _fadeToSaturation;
		float _fadeFromFocusDistance;
		float _fadeToFocusDistance;
		/// <summary>
		/// Set for the fade back from pause, so the curve is mirrored and the return retraces the
		/// pause blend in reverse.
		/// </summary>
		bool _inverseFocusDistanceCurve;
		/// <summary>
		/// Linear progress from 0 to 1 over _fadeDuration; _fadeFactor is its SmoothStep.
		/// </summary>
		float _fadeProgress;
		float _fadeFactor;

		/// <summary>
		/// Contrast and roundness at full health, the base the injury blend starts from.
		/// </summary>
		float _originalContrast;
		float _originalRoundness;

		public readonly SerializableState blackToNormalState = new SerializableState();
		public readonly SerializableState normalToPauseState = new SerializableState();
		public readonly SerializableState pauseToNormalState = new SerializableState();
		public readonly SerializableState normalToBlackState = new SerializableState();

		static ScreenEffects _instance;
		public static ScreenEffects instance
		{
			get
			{
				return _instance;
			}
		}

		//-----------------------------------------------------------------------

		float brightness
		{
			set
			{
				// Sets the diagonal gains of the channel mixer: 0 gives black and 1 leaves colors
				// unchanged. Callers still write the settings to the profile.
				_colorGradingSettings.channelMixer.red.x = value;
				_colorGradingSettings.channelMixer.green.y = value;
				_colorGradingSettings.channelMixer.blue.z = value;
			}
		}

		//-----------------------------------------------------------------------

		void Awake()
		{
			_instance = this;

			PostProcessingBehaviour behaviour = GetComponent<PostProcessingBehaviour>();
			// Instantiating the profile keeps edits off the shared asset.
			_profile = Object.Instantiate(behaviour.profile);
			behaviour.profile = _profile;

			_colorGradingSettings = _profile.colorGrading.settings;
			_depthOfFieldSettings = _profile.depthOfField.settings;
			_chromaticAberrationSettings = _profile.chromaticAberration.settings;
			_bloomSettings = _profile.bloom.settings;
			_vignetteSettings = _profile.vignette.settings;

			_originalContrast = _colorGradingSettings.basic.contrast;
			_originalRoundness = _vignetteSettings.roundness;

			Girl.instance.health.onGainHealth += OnGirlHealthChange;
			Girl.instance.health.onLoseHealth += OnGirlHealthChange;

			// Handler order matters: targets are read before StartFade, and each update advances
			// progress, applies the blends, then ends the fade.
			blackToNormalState.onEnter += () => { PrepareFadeColorGrading(1f, 1f); };
			blackToNormalState.onEnter += StartFade;
			blackToNormalState.onUpdate += BeginFadeUpdate;
			blackToNormalState.onUpdate += FadeColorGradingUpdate;
			blackToNormalState.onUpdate += EndFadeUpdate;

			normalToPauseState.onEnter += () => { PrepareFadeColorGrading(_pauseBrightness, _pauseSaturation); };
			normalToPauseState.onEnter += () => { PrepareFadeDepthOfField(_pauseFocusDistance, false); };
			normalToPauseState.onEnter += StartFade;
			normalToPauseState.onUpdate += BeginFadeUpdate;
			normalToPauseState.onUpdate += FadeColorGradingUpdate;
			normalToPauseState.onUpdate += FadeDepthOfFieldUpdate;
			normalToPauseState.onUpdate += EndFadeUpdate;

			pauseToNormalState.onEnter += () => { PrepareFadeColorGrading(1f, 1f); };
			// The argument is read before PrepareFadeDepthOfField overwrites the field, so focus
			// returns to its value from before the pause.
			pauseToNormalState.onEnter += () => { PrepareFadeDepthOfField(_fadeFromFocusDistance, true); };
			pauseToNormalState.onEnter += StartFade;
			pauseToNormalState.onUpdate += BeginFadeUpdate;
			pauseToNormalState.onUpdate += FadeColorGradingUpdate;
			pauseToNormalState.onUpdate += FadeDepthOfFieldUpdate;
			pauseToNormalState.onUpdate += EndFadeUpdate;

			normalToBlackState.onEnter += () => { PrepareFadeColorGrading(0f, 1f); };
			normalToBlackState.onEnter += StartFade;
			normalToBlackState.onUpdate += BeginFadeUpdate;
			normalToBlackState.onUpdate += FadeColorGradingUpdate;
			normalToBlackState.onUpdate += EndFadeUpdate;

			if (GameController.instance)
			{
				// With a GameController present the screen starts black, ready for
				// blackToNormalState to fade in.
				brightness = 0f;
			}

			_profile.colorGrading.settings = _colorGradingSettings;
		}

		void PrepareFadeColorGrading(float toBrightness, float toSaturation)
		{
			// Reads the current red gain as the present brightness, so a fade starts wherever the
			// previous one stopped.
			_fadeFromBrightness = _colorGradingSettings.channelMixer.red.x;
			_fadeToBrightness = toBrightness;
			_fadeFromSaturation = _colorGradingSettings.basic.saturation;
			_fadeToSaturation = toSaturation;
		}

		void PrepareFadeDepthOfField(float toFocusDistance, bool inverseFocusDistanceCurve)
		{
			_fadeFromFocusDistance = _depthOfFieldSettings.focusDistance;
			_fadeToFocusDistance = toFocusDistance;
			_inverseFocusDistanceCurve = inverseFocusDistanceCurve;
		}

		void StartFade()
		{
			_fadeProgress = 0f;
		}

		void BeginFadeUpdate(float deltaTime)
		{
			// Example: with _fadeDuration 1, a 0.25 s frame moves progress from 0.5 to 0.75,
			// giving a factor of 0.84375. The clamp lands progress exactly on 1, which
			// EndFadeUpdate tests for.
			_fadeProgress = Mathf.Clamp01(_fadeProgress + deltaTime / _fadeDuration);
			_fadeFactor = Mathf.SmoothStep(0f, 1f, _fadeProgress);
		}

		void FadeColorGradingUpdate(float deltaTime)
		{
			brightness = Mathf.Lerp(_fadeFromBrightness, _fadeToBrightness, _fadeFactor);
			_colorGradingSettings.basic.saturation = Mathf.Lerp(_fadeFromSaturation, _fadeToSaturation, _fadeFactor);
			_profile.colorGrading.settings = _colorGradingSettings;
		}

		void FadeDepthOfFieldUpdate(float deltaTime)
		{
			float f;
			if (_inverseFocusDistanceCurve)
			{
				// At factor 0.25 this reads 1 - curve(0.75); lerping back from the pause distance
				// by that amount gives the distance the forward fade had at 0.75.
				f = 1f - _focusDistanceCurve.Evaluate(1f - _fadeFactor);
			}
			else
			{
				f = _focusDistanceCurve.Evaluate(_fadeFactor);
			}
			_depthOfFieldSettings.focusDistance = Mathf.Lerp(_fadeFromFocusDistance, _fadeToFocusDistance, f);
			_profile.depthOfField.settings = _depthOfFieldSettings;
		}

		void EndFadeUpdate(float deltaTime)
		{
			if (_fadeProgress == 1f)
			{
				currentState = null;
			}
		}
		//-----------------------------------------------------------------------

		void LateUpdate()
		{
			OnUpdate(Time.unscaledDeltaTime);
		}

		void OnGirlHealthChange(Health health)
		{
			// The blend weight comes from missing health through the curve, and each effect below
			// moves from its full-health value toward its injured value by this weight. Example:
			// original contrast 1, injured contrast 1.5 and weight 0.4 give 1.2.
			float weight = _injuredEffectCurve.Evaluate(1f - health.percentage);

			_colorGradingSettings.basic.contrast = (_injuredContrast - _originalContrast) * weight + _originalContrast;
			_profile.colorGrading.settings = _colorGradingSettings;

			// Aberration intensity is the weight itself, and lens dirt scales with it.
			_chromaticAberrationSettings.intensity = weight;
			_profile.chromaticAberration.settings = _chromaticAberrationSettings;

			_bloomSettings.lensDirt.intensity = _injuredLensDirt * weight;
			_profile.bloom.settings = _bloomSettings;

			_vignetteSettings.color = Color.Lerp(Color.black, _injuredVignetteColor, weight);
			_vignetteSettings.roundness = (_injuredVignetteRoundness - _originalRoundness) * weight + _originalRoundness;
			_profile.vignette.settings = _vignetteSettings;
		}
		//-----------------------------------------------------------------------
	}
}
