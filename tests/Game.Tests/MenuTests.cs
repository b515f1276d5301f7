// Menus, localization, live UI, hints and input, driven as a player drives them: typed keys, an
// InControl pad, the event system's submit and move, trigger overlaps.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using CydaLin;
using CydaLin.Tween;
using InControl;
using Play;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestHost;
using Z;
using DeviceType = Z.DeviceType;

namespace Game.Tests
{
	public class MenuTests : SceneTest
	{
		/// <summary>
		/// Puts the system language back to English after each test, because the folder test
		/// switches it to Chinese Simplified and a later test would otherwise resolve an unknown
		/// language to Chinese.
		/// </summary>
		public override void Dispose()
		{
			Application.systemLanguage = SystemLanguage.English;
			base.Dispose();
		}

		/// <summary>
		/// Writes a field by name through BootScene.Set and hands the target back, so a component
		/// can be created and configured in one expression, as in Set(AddComponent&lt;T&gt;(),
		/// "_index", index).
		/// </summary>
		static T Set<T>(T target, string field, object value)
		{
			BootScene.Set(target, field, value);
			return target;
		}

		/// <summary>
		/// The cast is an unboxing or reference cast, so asking for the wrong type throws
		/// InvalidCastException rather than returning a default.
		/// </summary>
		static T Get<T>(object target, string field)
		{
			return (T)BootScene.Get(target, field);
		}

		// A UI object under a parent; under an inactive parent it wakes when the parent does.
		static T Ui<T>(string name, Component parent) where T : Component
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			// Passing false keeps the new object's local layout values instead of recomputing them
			// to hold its world position under the parent.
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		// ---------------------------------------------------------------- J11 localization, live UI

		static readonly Font Latin = new Font("Latin"), Hei = new Font("Hei");

		// The localization object and the input controller, as the boot scene holds them.
		static GameObject LocalizationRoot()
		{
			GameObject root = new GameObject("Canvas", typeof(RectTransform));
			// The root stays inactive while its components are added and their fields are written,
			// so they do not wake before the fonts are in place; a test activates it when the
			// setup is finished.
			root.SetActive(false);
			// The font order matters: the English entries come out in Latin and the Chinese ones
			// in Hei.
			Set(root.AddComponent<Localization>(), "_fonts", new[] { Latin, Hei });
			root.AddComponent<InputController>();
			return root;
		}

		static T Live<T>(string name, Component parent, string field, object value) where T : LiveUIElement
		{
			T e = Ui<T>(name, parent);
			// Whatever Graphic the element carries goes into _text when it is a Text and into
			// _image otherwise; then the named field is set and the element is returned.
			Set(e, e.GetComponent<Text>() ? "_text" : "_image", e.GetComponent<Graphic>());
			return Set(e, field, value);
		}

		static Sprite[] Icons(int width)
		{
			// Three sprites with no texture, width, width + 10 and width + 20 wide and 32 high.
			// Icons(64) gives 64, 74 and 84, and the PlayStation pad later picks the third one
			// (84). Icons(40) gives a third width of 60.
			return new[] { Sprite.Create(null, new Rect(0, 0, width, 32), Vector2.zero), Sprite.Create(null, new Rect(0, 0, width + 10, 32), Vector2.zero), Sprite.Create(null, new Rect(0, 0, width + 20, 32), Vector2.zero) };
		}

		[Fact]
		public void LanguageAndDeviceChangesRefreshTheLiveUi()
		{
			GameObject root = LocalizationRoot();
			LiveLineController line = Ui<LiveLineController>("JumpHint", root.transform);
			Sprite[] icons = Icons(64);
			LiveImage icon = Live<LiveImage>("Icon", line, "_images", icons);
			LiveText caption = Live<LiveText>("Caption", line, "_textName", "Guides.Jump");
			caption.target.horizontalOverflow = HorizontalWrapMode.Overflow;
			LiveUIController panel = Ui<LiveUIController>("Panel", root.transform);
			LiveImageSwap swap = Live<LiveImageSwap>("Swap", panel, "_images", Icons(40));
			LiveCommonText back = Live<LiveCommonText>("Back", panel, "_curTextType", LiveCommonText.CommonTextType.Back);
			// Reset is sent to both controllers while the root is still inactive, before the first
			// language is applied.
			EngineHost.SendReset(line);
			EngineHost.SendReset(panel);
			root.SetActive(true);

			Localization.language = Language.EN_US;
			Assert.Equal(("Jump", Latin, 28), (caption.target.text, caption.target.font, caption.target.fontSize));
			Assert.Equal("Back", back.GetComponent<Text>().text);
			// The row is as wide as the icon plus a 12-unit gap plus the caption: 64 + 12 + 56 =
			// 132.
			Assert.Equal(64 + 12 + 56, line.rectTransform.sizeDelta.x);
			// centred (the default alignment): the row starts half its width to the left
			Assert.Equal((-66f, 64 + 12 - 66f), (icon.rectTransform.anchoredPosition.x, caption.rectTransform.anchoredPosition.x));

			// Index 1 is the second language loaded, Chinese Simplified; the choice also reaches
			// the saved options.
			Localization.languageIndex = 1;
			Assert.Equal(("跳跃", Hei, Language.ZH_CN), (caption.target.text, caption.target.font, OptionsData.instance.language));
			Assert.Equal("返回", back.GetComponent<Text>().text);
			// The Chinese caption is narrower, so the row shrinks to 64 + 12 + 28 = 104.
			Assert.Equal(64 + 12 + 28, line.rectTransform.sizeDelta.x);

			InputDevice pad = new InputDevice("Pad", InputDeviceStyle.PlayStation4);
			InputManager.AttachDevice(pad);
			pad.SetControl(InputControlType.Action1, 1f);
			// One pressed button and one frame make the pad the active device. Its PlayStation
			// style picks the third sprite of each set (84 and 60 wide), and the row grows to 84 +
			// 12 + 28 = 124.
			EngineHost.Step();
			Assert.Equal(DeviceType.PlayStationController, InputController.activeDeviceType);
			Assert.Same(icons[2], icon.GetComponent<Image>().sprite);
			Assert.Equal((84f, 60f), (icon.rectTransform.sizeDelta.x, swap.rectTransform.sizeDelta.x));
			Assert.Equal(84 + 12 + 28, line.rectTransform.sizeDelta.x);
		}

		[Fact]
		public void StyleOnlyEntryRestylesAndMissingKeyThrows()
		{
			GameObject root = LocalizationRoot();
			LiveText number = Live<LiveText>("Number", root.transform, "_textName", null);
			root.SetActive(true);
			// Unknown is resolved through the system language, as the folder test shows for
			// Chinese.
			Localization.language = Language.Unknown;
			number.target.text = "1.5";
			// This key only carries a style: the text keeps "1.5" while the font and size (Latin,
			// 36) change.
			number.textName = "OptionsNumStyle";
			Assert.Equal(("1.5", Latin, 36), (number.target.text, number.target.font, number.target.fontSize));
			// A key with no entry throws KeyNotFoundException, and the next assert checks that the
			// text is left as it was.
			Assert.Throws<KeyNotFoundException>(() => number.textName = "Options.Brightness");
			Assert.Equal("1.5", number.target.text);
		}

		[Fact]
		public void FolderWithoutDescriptionIsSkipped()
		{
			string folder = Application.streamingAssetsPath + "/Localization/FR_FR";
			Directory.CreateDirectory(folder);
			// The folder holds a menu file but no description.txt, so the loader must skip it. The
			// language count stays at 2, and asking for FR_FR falls back to EN_US.
			File.WriteAllText(folder + "/Menu.txt", "MainMenu.Resume Reprendre\n");
			try
			{
				LocalizationRoot().SetActive(true);
			}
			finally
			{
				// The folder is deleted in finally, so a failed activation leaves nothing behind
				// for other tests.
				Directory.Delete(folder, true);
			}
			Assert.Equal(2, Localization.languageCount);
			Assert.Equal(("English", "简体中文"), (Localization.GetLanguageInfo(0).name, Localization.GetLanguageInfo(1).name));
			Application.systemLanguage = SystemLanguage.ChineseSimplified;
			// Unknown takes the system language, which is now Chinese Simplified, so ZH_CN comes
			// back.
			Localization.language = Language.Unknown;
			Assert.Equal(Language.ZH_CN, Localization.language);
			Localization.language = Language.FR_FR;
			Assert.Equal(Language.EN_US, Localization.language);
		}

		[Fact]
		public void LineSpacingReadsTheSameWhereTheDecimalSeparatorIsAComma()
		{
			string folder = Application.streamingAssetsPath + "/Localization/FR_FR";
			Directory.CreateDirectory(folder);
			// The description lines are the display name, the style name, the font index and the
			// line spacing.
			File.WriteAllText(folder + "/description.txt", "Français\nDefault\nFontIndex 0\nLineSpacing 1.5\n");
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German culture writes decimals with a comma, so 1.5 only comes back as 1.5 if the
			// loader parses it independently of the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				LocalizationRoot().SetActive(true);
			}
			finally
			{
				// Culture is restored before any assertion, so a failure cannot leak de-DE into
				// other tests.
				CultureInfo.CurrentCulture = culture;
				Directory.Delete(folder, true);
			}
			Assert.Equal(("Français", 1.5f), (Localization.GetLanguageInfo(1).name, Localization.GetLanguageInfo(1).defaultStyle.lineSpacing));
		}

		// ---------------------------------------------------------------- J15 input

		[Fact]
		public void KeyboardMouseAndPadDriveTheActions()
		{
			new GameObject("Input").AddComponent<InputController>();
			// The legacy input manager is checked alongside InputController to show that both read
			// the same keys.
			X.Player.InputManager legacy = new GameObject("Legacy").AddComponent<X.Player.InputManager>();
			List<DeviceType> changes = new List<DeviceType>();
			// Records every change of active device, in order, for the final comparison.
			InputController.onActiveDeviceChanged += changes.Add;

			EngineHost.SetKey(KeyCode.Space, true);
			EngineHost.SetKey(KeyCode.LeftControl, true);
			EngineHost.MoveMouse(new Vector2(30f, -10f));
			EngineHost.Step();
			Assert.True(InputController.jump && legacy.jump && legacy.walk);
			// A mouse move of (30, -10) becomes a camera rotation of (3, -1), a tenth of the raw
			// delta.
			Assert.Equal(new Vector2(3f, -1f), InputController.cameraRotate);
			EngineHost.Step();
			// Space is still held, yet jump is false on the second frame: jump is only true on the
			// frame the key goes down.
			Assert.False(InputController.jump || legacy.jump);
			Assert.Equal(new[] { DeviceType.KeyboardAndMouse }, changes);

			InputDevice xbox = new InputDevice("Xbox", InputDeviceStyle.XboxOne);
			InputManager.AttachDevice(xbox);
			// The dead zones are applied when the device is attached: 0.2 at the bottom of the
			// left stick, 0.9 at the top of the right stick and 0.2 at the bottom of the trigger.
			Assert.Equal((0.2f, 0.9f, 0.2f), (xbox.LeftStick.LowerDeadZone, xbox.RightStick.UpperDeadZone, xbox.RightTrigger.LowerDeadZone));
			xbox.SetControl(InputControlType.LeftStickRight, 0.15f);
			EngineHost.Step();
			// 0.15 is under the 0.2 lower dead zone, so no movement gets through.
			Assert.Equal(Vector2.zero, InputController.move);
			xbox.SetControl(InputControlType.LeftStickRight, 0.95f);
			xbox.SetControl(InputControlType.RightStickUp, 1f);
			InputController.InvertRightStickAxis(false, true);
			EngineHost.Step();
			// 0.95 passes the dead zone as a full (1, 0). The right stick's Y is inverted, so
			// pushing up gives (0, -1).
			Assert.Equal((new Vector2(1f, 0f), new Vector2(0f, -1f)), (InputController.move, InputController.cameraRotate));
			Assert.Equal(DeviceType.XboxController, InputController.activeDeviceType);

			InputController.vibrateEnabled = true;
			// With vibration on, the requested strength goes to the left motor; with it off, both
			// motors are set to 0 even for a request of 1.
			InputController.Vibrate(0.5f, 1f);
			Assert.Equal(0.5f, xbox.LeftMotor);
			InputController.vibrateEnabled = false;
			InputController.Vibrate(1f, 1f);
			Assert.Equal((0f, 0f), (xbox.LeftMotor, xbox.RightMotor));

			InputDevice ps = new InputDevice("PS", InputDeviceStyle.PlayStation4);
			InputManager.AttachDevice(ps);
			ps.SetControl(InputControlType.Action2, 1f);
			EngineHost.Step();
			// Action2 on the PlayStation pad maps to crouch.
			Assert.True(InputController.crouch);
			EngineHost.SetKey(KeyCode.E, true);
			EngineHost.Step();
			// Pressing E hands control back to keyboard and mouse, which gives four changes in
			// order.
			Assert.Equal(new[] { DeviceType.KeyboardAndMouse, DeviceType.XboxController, DeviceType.PlayStationController, DeviceType.KeyboardAndMouse }, changes);
		}

		// ---------------------------------------------------------------- the boot scene

		BootScene.Refs _r;

		void Boot()
		{
			_r = BootScene.Build();
			// Waits until the game is in its playing state and no state is running on the screen
			// effects.
			Assert.True(Until(() => _r.game.currentState == _r.game.playingState && _r.screenEffects.currentState == null));
		}

		// Escape, wait for the menu to take input, then submit the main menu item at that index.
		void Open(int item)
		{
			Press(KeyCode.Escape);
			Assert.True(Until(() => _r.ui.interactable));
			// A frame is allowed to pass after the menu becomes interactable before focus is
			// moved.
			EngineHost.Step();
			Press(KeyCode.DownArrow, item);
			Press(KeyCode.Return);
		}

		Text Ui(string field)
		{
			// Looks up a UI field by name and returns the Text on its object.
			return Get<Component>(_r.ui, field).GetComponent<Text>();
		}

		string Value(int row)
		{
			// The shown value of an option row, as opposed to its label.
			return Get<LiveText>(_r.optionRows[row], "_optionsText").target.text;
		}

		void Pointer<T>(Component target, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
		{
			// Runs the handler on the target with a new pointer event from the scene's event
			// system, then steps a frame so the menu can respond.
			ExecuteEvents.Execute(target.gameObject, new PointerEventData(_r.eventSystem), handler);
			EngineHost.Step();
		}

		string[] OptionsFile()
		{
			// Pending writes are drained first, so the file on disk reflects the last apply.
			Drain();
			return File.ReadAllLines(Path.Combine(_dir, "Options"));
		}

		// ---------------------------------------------------------------- J10 options

		[Fact]
		public void OptionsRowsReachTheGameAndTheFile()
		{
			Boot();
			// Item 3 of the main menu is Options. Row 0 is language, then come invert X, invert Y,
			// mouse sensitivity, controller sensitivity and vibration.
			Open(3);
			Assert.Same(_r.options, _r.ui.currentState);
			Assert.Same(_r.optionRows[0].gameObject, _r.ui.lastFocus);
			Press(KeyCode.RightArrow);
			// Changing a row only changes what it shows; the language is still English until the
			// change is applied.
			Assert.Equal(("简体中文", Language.EN_US), (Value(0), Localization.language));
			Press(KeyCode.Return);
			// Return applies the change: the language switches, and the bar and row labels come
			// back in Chinese.
			Assert.Equal((Language.ZH_CN, "应用"), (Localization.language, Ui("_okText").text));
			Assert.Equal("鼠标灵敏度", _r.optionRows[3].GetComponent<Text>().text);

			Press(KeyCode.DownArrow);
			Press(KeyCode.RightArrow);
			Press(KeyCode.DownArrow);
			Press(KeyCode.DownArrow);
			Press(KeyCode.RightArrow, 2);
			Press(KeyCode.DownArrow);
			Press(KeyCode.LeftArrow, 2);
			Press(KeyCode.DownArrow);
			Press(KeyCode.LeftArrow);
			// Invert Y (row 2) is left alone, which is why the file records it as False.
			Assert.Equal(("1.5", "0.5", "关"), (Value(3), Value(4), Value(5)));
			// The change is still pending, so the stored option is unchanged before Return.
			Assert.False(OptionsData.instance.invertXAxis);
			Press(KeyCode.Return);
			// One invert X setting flips both the pad and the mouse camera actions.
			Assert.True(InputController.actions.controllerCameraRotate.InvertXAxis && InputController.actions.mouseCameraRotate.InvertXAxis);
			Assert.False(InputController.actions.controllerCameraRotate.InvertYAxis || InputController.vibrateEnabled);
			Assert.Equal((1.5f, 0.5f), (Get<float>(_r.cameraController, "_mouseSensitivity"), Get<float>(_r.cameraController, "_controllerSensitivity")));

			Press(KeyCode.Escape);
			Assert.Same(_r.mainMenu, _r.ui.currentState);
			// The file stores each option as a "> Name" line followed by its value, in this order.
			Assert.Equal(new[] { "> Version", "demo0", "> Language", "ZH_CN", "> Invert X Axis", "True", "> Invert Y Axis", "False",
				"> Controller Vibration", "False", "> Controller Sensitivity", "0.5", "> Mouse Sensitivity", "1.5" }, OptionsFile());
		}

		[Fact]
		public void ImmediateRowAppliesAtOnceWaitingRowOnlyOnApply()
		{
			Boot();
			// Makes the vibration row apply each change as it happens instead of waiting for
			// Apply.
			Set(_r.optionRows[5], "_execImmediately", true);
			Open(3);
			Press(KeyCode.DownArrow, 5);
			Press(KeyCode.LeftArrow);
			Assert.False(InputController.vibrateEnabled || OptionsData.instance.controllerVibration);
			// The immediate change leaves nothing to apply, so OK stays disabled.
			Assert.False(_r.ui.okButtonInteractable);
			Press(KeyCode.UpArrow);
			Press(KeyCode.RightArrow);
			// Changing controller sensitivity leaves a pending change, which enables OK.
			Assert.True(_r.ui.okButtonInteractable);
			// Escaping without Apply drops the pending sensitivity change, while the vibration
			// change has already been saved.
			Press(KeyCode.Escape);
			Assert.Equal((1f, 1f), (OptionsData.instance.controllerSensitivity, Get<float>(_r.cameraController, "_controllerSensitivity")));
			// Index 9 of the file is the vibration value and index 11 the controller sensitivity.
			Assert.Equal(("False", "1"), (OptionsFile()[9], OptionsFile()[11]));
		}

		// ---------------------------------------------------------------- J12 contact

		[Fact]
		public void ContactScreenOpensTheMailDraftAndBothPages()
		{
			Boot();
			Open(4);
			Assert.Same(_r.contact, _r.ui.currentState);
			TextWriter console = Console.Out;
			StringWriter opened = new StringWriter();
			// Console output is captured because the test host reports every opened address as an
			// "OpenURL: " line.
			Console.SetOut(opened);
			try
			{
				Press(KeyCode.Return);
				Press(KeyCode.DownArrow);
				Press(KeyCode.Return);
				Press(KeyCode.DownArrow);
				Press(KeyCode.Return);
			}
			finally
			{
				Console.SetOut(console);
			}
			// The three items open a mail draft and then two web pages, in menu order.
			string[] urls = Array.FindAll(opened.ToString().Split('\n'), line => line.StartsWith("OpenURL: "));
			Assert.Equal(3, urls.Length);
			Assert.StartsWith("OpenURL: mailto:", urls[0]);
			Assert.StartsWith("OpenURL: http://board.", urls[1]);
			Assert.StartsWith("OpenURL: http://tieba.", urls[2]);
			Press(KeyCode.Escape);
			Assert.Same(_r.mainMenu, _r.ui.currentState);
		}

		// ---------------------------------------------------------------- J13 menu frame

		[Fact]
		public void MenuFrameRunsTheStackFocusAndBar()
		{
			Boot();
			Press(KeyCode.Escape);
			Assert.True(Until(() => _r.ui.interactable));
			EngineHost.Step();
			Button[] items = _r.mainMenuButtons;
			Assert.Equal((_r.mainMenu, items[0].gameObject), (_r.ui.currentState as MainMenuState, _r.ui.lastFocus));
			Assert.Equal(("OK", "Back"), (Ui("_okText").text, Ui("_backText").text));

			// Hovering with the pointer moves focus and puts the focus flag under the hovered
			// item.
			Pointer(items[4], ExecuteEvents.pointerEnterHandler);
			Assert.Same(items[4].gameObject, _r.ui.lastFocus);
			Assert.Same(items[4].transform, Get<Image>(_r.ui, "_focusFlag").transform.parent);
			_r.eventSystem.SetSelectedGameObject(null);
			EngineHost.Step();
			// Once the selection is cleared, a frame is enough for the menu to select the last
			// focused item again.
			Assert.Same(items[4].gameObject, _r.eventSystem.currentSelectedGameObject);
			// Clicking the OK text submits the focused item, which is item 4 (the contact screen).
			Pointer(Ui("_okText"), ExecuteEvents.pointerClickHandler);
			Assert.Same(_r.contact, _r.ui.currentState);
			Pointer(Ui("_backText"), ExecuteEvents.pointerClickHandler);
			// Back returns to the main menu with focus reset to its first item.
			Assert.Equal((_r.mainMenu, items[0].gameObject), (_r.ui.currentState as MainMenuState, _r.ui.lastFocus));

			Press(KeyCode.DownArrow, 3);
			Press(KeyCode.Return);
			Button ok = Ui("_okText").GetComponent<Button>();
			// Nothing has changed yet, so Apply is shown in the button's disabled color.
			Assert.Equal(("Apply", ok.colors.disabledColor), (Ui("_okText").text, Ui("_okText").color));
			Press(KeyCode.DownArrow, 3);
			EngineHost.SetKey(KeyCode.RightArrow, true);
			// Holding right repeats the change: after 30 frames the value reads 1.2 and Apply
			// takes its normal color; after 35 more frames it reads 2.0.
			EngineHost.Step(30);
			Assert.Equal(("1.2", ok.colors.normalColor), (Value(3), Ui("_okText").color));
			EngineHost.Step(35);
			EngineHost.SetKey(KeyCode.RightArrow, false);
			Assert.Equal("2.0", Value(3));
			Press(KeyCode.Escape);
			Assert.Same(_r.mainMenu, _r.ui.currentState);

			EngineHost.SetScreenSize(2560, 1440);
			EngineHost.Step();
			EngineHost.SetScreenSize(1920, 1080);
			// The screen was 1440 pixels high during the last step, so the scale is 1440 / 1080
			// against the 1920×1080 reference. Going back to 1920×1080 without another step leaves
			// it at that value.
			Assert.Equal((new Vector2(1920f, 1080f), 1440f / 1080f), (_r.ui.GetComponent<CanvasScaler>().referenceResolution, _r.ui.scale));
		}

		// ---------------------------------------------------------------- J14 hints

		// A hint area of a level: a trigger box around a point, its guide waiting for an entry.
		static T Area<T>(Vector3 center, int index) where T : TriggerGuide
		{
			BoxCollider box = new GameObject(typeof(T).Name, typeof(BoxCollider)).GetComponent<BoxCollider>();
			// The box sits on the BiontTrigger layer and is 0.8 × 2 × 0.8. The guide starts
			// disabled with the given index, which selects the matching hint tweener.
			box.isTrigger = true;
			box.gameObject.layer = Layers.BiontTrigger;
			box.size = new Vector3(0.8f, 2f, 0.8f);
			box.transform.position = center;
			T guide = Set(box.gameObject.AddComponent<T>(), "_index", index);
			guide.enabled = false;
			return guide;
		}

		[Fact]
		public void HintsFollowPlayTheTargetTheAreasAndTheThrow()
		{
			Boot();
			Tweener layer = Get<Tweener>(_r.guides, "_tweener");
			Tweener prompt = Get<Tweener>(_r.guides, "_interactiveTweener");
			Tweener marker = Get<Tweener>(_r.guides, "_throwTarget");
			Tweener[] hints = Get<Tweener[]>(_r.guides, "_triggerGuideTweeners");
			Assert.True(layer.isForward && Until(() => layer.normalizedTime == 1f));
			// One unit above the girl, so the trigger boxes enclose her.
			Vector3 at = _r.girl.transform.position + Vector3.up;

			// the Jump hint's area around her, and the area that ends it further on
			TriggerGuide jump = Area<TriggerGuide>(at, 1);
			GameObject finish = new GameObject("FinishArea", typeof(BoxCollider));
			finish.layer = Layers.BiontTrigger;
			finish.transform.SetParent(jump.transform, false);
			// The finishing area starts 20 units down the hint area's z axis, out of her reach,
			// and is only moved onto her later.
			finish.transform.localPosition = new Vector3(0f, 0f, 20f);
			finish.GetComponent<BoxCollider>().isTrigger = true;
			finish.AddComponent<TriggerGuideFinish>();
			Assert.True(Until(() => hints[1].normalizedTime == 1f));
			Assert.True(hints[1].gameObject.activeSelf && hints[1].isForward);
			Press(KeyCode.Escape);
			// Opening the menu plays the layer and the hint backwards; closing it brings them
			// forward again.
			Assert.False(layer.isForward || hints[1].isForward);
			Assert.True(Until(() => _r.ui.interactable));
			Press(KeyCode.Escape);
			Assert.True(Until(() => _r.game.currentState == _r.game.playingState && hints[1].normalizedTime == 1f));
			// the finishing area reaches her: the hint goes and stays away
			finish.transform.position = at;
			Assert.True(Until(() => !hints[1].gameObject.activeSelf));
			// Once the finishing area has reached her, the guide is disabled, so the hint cannot
			// come back.
			Assert.False(jump.enabled);

			// a cube before her: the prompt stands over it
			GameObject cube = new GameObject("Cuby", typeof(Rigidbody), typeof(BoxCollider), typeof(Gravity), typeof(Health));
			// The cube is assembled while inactive and activated once, after all its components
			// are present.
			cube.SetActive(false);
			cube.layer = Layers.RobotBody;
			// The point 0.7 ahead of her and 0.25 up, in her local space.
			cube.transform.position = _r.girl.transform.TransformPoint(0f, 0.25f, 0.7f);
			cube.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
			cube.AddComponent<BodyNode>().health = cube.GetComponent<Health>();
			Set(cube.AddComponent<InteractiveCuby>(), "_point", cube.transform);
			cube.AddComponent<Cuby>();
			cube.SetActive(true);
			Assert.True(Until(() => prompt.normalizedTime == 1f));
			Vector3 screen = Camera.main.WorldToScreenPoint(cube.transform.position) + new Vector3(0f, 40f, 0f);
			// The prompt sits 40 screen pixels above the cube, divided by the UI scale to give
			// canvas units.
			Assert.Equal((Vector2)(screen / _r.ui.scale), prompt.rectTransform.anchoredPosition);

			// the throw hints' areas: prepare while she holds the cube, throw while she aims; E
			// (with the clip's events) picks it up, right mouse aims, E throws
			Area<PrepareThrowGuide>(at, 5);
			Area<ThrowGuide>(at, 6);
			EngineHost.Step(2);
			// Two frames inside the prepare area without the cube do not show its hint.
			Assert.False(hints[5].gameObject.activeSelf);
			Press(KeyCode.E);
			// Picking up relies on the animation event, so the test sends it by hand.
			_r.animator.gameObject.SendMessage("TakeObject");
			EngineHost.Step();
			Assert.True(_r.girl.isHoldingCuby);
			Assert.False(prompt.isForward);
			Assert.True(hints[5].gameObject.activeSelf && hints[5].isForward);
			_r.animator.gameObject.SendMessage("InteractAnimationEnd");
			EngineHost.SetMouseButton(1, true);
			Assert.True(Until(() => hints[6].isForward && marker.isForward, 60));
			// Aiming switches from the prepare hint to the throw hint and shows the target marker.
			Assert.False(hints[5].isForward);
			Press(KeyCode.E);
			EngineHost.SetMouseButton(1, false);
			Assert.True(Until(() => !hints[6].gameObject.activeSelf, 60));
			// Releasing the joint ends the hold, and with it the marker and both throw hints.
			_r.animator.gameObject.SendMessage("ThrowRobotBreakJoint");
			EngineHost.Step();
			Assert.False(_r.girl.isHoldingCuby || marker.isForward);
			Assert.False(hints[5].gameObject.activeSelf || hints[6].gameObject.activeSelf);
		}
	}
}
