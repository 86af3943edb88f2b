/*
 * Stores game settings in PlayerPrefs and applies them to audio, display and rendering. Each
 * setting is a static CachedField on OptionsManager whose constructor adds it to one of four
 * static lists by type. OnEnable sets the shared instance and calls Init on every listed field,
 * which reads the stored value or its default, clamps it, and runs the field's callback when asked
 * to at startup. Writing Value later clamps, stores and runs the callback again. Save writes
 * PlayerPrefs and Rewired's user data to disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fabric;
using Rewired;
using Sound;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;

namespace Game.Options
{
    /// <summary>
    /// Base class for a setting cached in memory and kept in PlayerPrefs under _fieldName.
    /// Subclasses supply reading, writing and clamping. The callback receives the value, whether
    /// the call comes from Init, and whether the key was absent from PlayerPrefs at Init.
    /// </summary>
    public abstract class CachedFieldBase<T>
    {
        public enum FieldType
        {
            Int,
            Float,
            Bool,
            String
        }

        /// <summary>
        /// Records which of the four kinds this field is; lookups in OptionsManager use the
        /// separate typed lists instead.
        /// </summary>
        public FieldType Type;

        protected string _fieldName;
        
        /// <summary>
        /// Category used by GetFloatField, GetIntField and GetBoolField; several fields share
        /// Options.Hidden.
        /// </summary>
        public OptionsManager.Options Option;

        private Action<T, bool, bool> _callback; 
        private T _cachedValue;

        /// <summary>
        /// When false, Init only loads the value, and the callback first runs on a later write of
        /// Value.
        /// </summary>
        private bool _runCallbackOnInit;
        
        private bool _initlized;

        public abstract T ReadFromStore(T defaultValue);
            
        public abstract void WriteToStore(T value);

        public abstract T CleanedValue(T inputValue);
        
        protected CachedFieldBase(FieldType type, OptionsManager.Options option, string fieldName, T defaultValue, Action<T, bool, bool> callback, bool runCallbackOnStartup)
        {
            Option = option;
            _runCallbackOnInit = runCallbackOnStartup;
            Type = type;
            DefaultValue = defaultValue;
            _fieldName = fieldName;
            _callback = callback;
        }
        
        public T DefaultValue { get; protected set; }

        public T Value
        {
            get
            {
                return _cachedValue;
            }
            // Clamps first, then stores the clamped value and passes it to the callback with both
            // flags false, so a callback that writes Value runs again with newValue false.
            set
            {
                _cachedValue = CleanedValue(value);
                WriteToStore(_cachedValue);
                if (_callback != null)
                {
                    _callback(_cachedValue, false, false);
                }
            }
        }

        /// <summary>
        /// Called by OptionsManager.OnEnable after the instance is set, which lets callbacks that
        /// use the instance's mixer run here.
        /// </summary>
        public void Init()
        {
            if (_initlized) return;
            
            // This check comes before the read because ReadFromStore returns the default when the
            // key is missing; isNewValue is true on a first launch or for a newly added setting.
            bool isNewValue = !PlayerPrefs.HasKey(_fieldName);
            // A stored value outside the range is clamped on load but not written back here.
            _cachedValue = CleanedValue(ReadFromStore(DefaultValue));
            if (_runCallbackOnInit && _callback != null)
            {
                _callback(_cachedValue, true, isNewValue);
            }
        }
    }

    /// <summary>
    /// Text setting, stored as is with no clamping.
    /// </summary>
    public class CachedStringField : CachedFieldBase<string>
    {

        public CachedStringField(string fieldName, OptionsManager.Options option, string defaultValue,
            Action<string, bool, bool> callback = null, bool runCallbackOnStartup = false) : base(FieldType.String, option, fieldName, defaultValue, callback, runCallbackOnStartup)
        {
            OptionsManager.StringFields.Add(this);
        }

        public override string ReadFromStore(string defaultValue)
        {
            return PlayerPrefs.GetString(_fieldName, defaultValue);
        }

        public override void WriteToStore(string value)
        {
            PlayerPrefs.SetString(_fieldName, value);
        }

        public override string CleanedValue(string inputValue)
        {
            return inputValue;
        }
    }

    /// <summary>
    /// Boolean setting, stored in PlayerPrefs as the int 1 or 0.
    /// </summary>
    public class CachedBoolField : CachedFieldBase<bool>
    {

        public CachedBoolField(string fieldName, OptionsManager.Options option, bool defaultValue,
            Action<bool, bool, bool> callback = null, bool runCallbackOnStartup = false) : base(FieldType.Bool, option, fieldName, defaultValue, callback, runCallbackOnStartup)
        {
            OptionsManager.BoolFields.Add(this);
        }

        public override bool ReadFromStore(bool defaultValue)
        {
            // Only a stored 1 reads as true; any other int reads as false.
            return PlayerPrefs.GetInt(_fieldName, defaultValue?1:0) == 1;
        }

        public override void WriteToStore(bool value)
        {
            PlayerPrefs.SetInt(_fieldName, value?1:0);
        }

        public override bool CleanedValue(bool inputValue)
        {
            return inputValue;
        }
    }

    /// <summary>
    /// Whole-number setting with a range.
    /// </summary>
    public class CachedIntField : CachedFieldBaseMinMax<int>
    {

        public CachedIntField(string fieldName, OptionsManager.Options option, int defaultValue, int minValue, int maxValue,
            Action<int, bool, bool> callback = null, bool runCallbackOnStartup = false) : base(FieldType.Int, option, fieldName, defaultValue, minValue, maxValue, callback, runCallbackOnStartup)
        {
            OptionsManager.IntFields.Add(this);
        }

        public override int ReadFromStore(int defaultValue)
        {
            return PlayerPrefs.GetInt(_fieldName, defaultValue);
        }

        public override void WriteToStore(int value)
        {
            PlayerPrefs.SetInt(_fieldName, value);
        }

        public override int CleanedValue(int inputValue)
        {
            // Clamps to between 0 and Max; for ViewDistance (Max 2), 5 becomes 2 and -1 becomes 0.
            return Mathf.Max(0, Mathf.Min(Max, inputValue));
        }
    }

    /// <summary>
    /// Decimal setting with a range.
    /// </summary>
    public class CachedFloatField : CachedFieldBaseMinMax<float>
    {

        public CachedFloatField(string fieldName, OptionsManager.Options option, float defaultValue, float minValue, float maxValue,
            Action<float, bool, bool> callback = null, bool runCallbackOnStartup = false) : base(FieldType.Float, option, fieldName, defaultValue, minValue, maxValue, callback, runCallbackOnStartup)
        {
            OptionsManager.FloatFields.Add(this);
        }

        public override float ReadFromStore(float defaultValue)
        {
            return PlayerPrefs.GetFloat(_fieldName, defaultValue);
        }

        public override void WriteToStore(float value)
        {
            PlayerPrefs.SetFloat(_fieldName, value);
        }

        public override float CleanedValue(float inputValue)
        {
            // Clamps to between Min and Max; for Brightness (-0.5 to 0.5), 0.8 becomes 0.5.
            return Mathf.Max(Min, Mathf.Min(Max, inputValue));
        }
    }

    /// <summary>
    /// Adds the bounds that the int and float fields clamp against.
    /// </summary>
    public abstract class CachedFieldBaseMinMax<T> : CachedFieldBase<T>
    {
        protected CachedFieldBaseMinMax(FieldType type, OptionsManager.Options option, string fieldName, T defaultValue, T minValue,
            T maxValue, Action<T, bool, bool> callback, bool runCallbackOnStartup) : base(type, option, fieldName, defaultValue,
            callback, runCallbackOnStartup)
        {
            Min = minValue;
            Max = maxValue;
        }

        public T Min { get; private set; }

        public T Max { get; private set; }
    }

    public class OptionsManager : MonoBehaviour
    {
        public enum Options
        {
            MasterVolume,
            DialogVolume,
            MusicVolume,
            SfxVolume,
            Fullscreen,
            Brightness,
            MouseSensitivity,
            SmoothMouseOverTime,
            SmoothMovementOverTime,
            UseHeadBobbing,
            Hidden,
            Deprecated_TextureSize,
            UseHighResTextures,
            UseHighResShadows,
            ViewDistance,
            AntiAliasing,
            AmbientOcclusion,
            VSync,
            InvertMouse
        }
        
        /// <summary>
        /// Seconds a full fade of the sound effects mixer takes in each direction.
        /// </summary>
        private const float FadeInSoundEffectsTime = 10f;
        private const float FadeOutSoundEffectsTime = 2f;


        public AudioMixer MasterVolumeMixer;

        /// <summary>
        /// Set in OnEnable and cleared in OnDisable; the static fades, resolution changes,
        /// SaveStatic and the audio callbacks all go through it.
        /// </summary>
        private static OptionsManager _instance;

        private static List<CachedFloatField> _staticFloatFields;

        /// <summary>
        /// The lists are created on first access rather than by initializers, so the static field
        /// initializers below can add to them whatever their declaration order.
        /// </summary>
        public static List<CachedFloatField> FloatFields {
            get {
                if (_staticFloatFields == null) _staticFloatFields = new List<CachedFloatField>();
                return _staticFloatFields;
            }
        }

        private static List<CachedIntField> _staticIntFields;

        public static List<CachedIntField> IntFields {
            get
            {
                if (_staticIntFields == null) _staticIntFields = new List<CachedIntField>();
                return _staticIntFields;
            }
        }
        
        private static List<CachedBoolField> _staticBoolFields;

        public static List<CachedBoolField> BoolFields {
            get {
                if (_staticBoolFields == null) _staticBoolFields = new List<CachedBoolField>();
                return _staticBoolFields;
            }
        }
        
        private static List<CachedStringField> _staticStringFields;

        public static List<CachedStringField> StringFields {
            get {
                if (_staticStringFields == null) _staticStringFields = new List<CachedStringField>();
                return _staticStringFields;
            }
        }

        private void OnEnable()
        {
            Type t = typeof(OptionsManager);

            // Reading each non-public static field through reflection makes the type's static
            // initializers run, so every CachedField below has registered itself before the lists
            // are walked.
            foreach(var field in t.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.CreateInstance)) {
                var value = field.GetValue(null);
            }

            // The instance must be set before Init, because startup callbacks reach the mixer
            // through it.
            _instance = this;
            foreach (var field in FloatFields)
            {
                field.Init();
            }
            foreach (var field in IntFields)
            {
                field.Init();
            }
            foreach (var field in BoolFields)
            {
                field.Init();
            }
            foreach (var field in StringFields)
            {
                field.Init();
            }
            // First-launch display setup is skipped in the editor.
            if (!Application.isEditor)
            {
                ApplyValues();
            }
        }

        // Start is called before the first frame update
        private void Start()
        {
            // Each time this component starts, sound effects rise from silence over
            // FadeInSoundEffectsTime.
            StartCoroutine(FadeInSoundEffectsAnimation());
        }

        public static void FadeOutSfx()
        {
            // StopAllCoroutines ends any fade in progress, and any resolution coroutine running on
            // the instance, before the new fade starts.
            _instance.StopAllCoroutines();
            _instance.StartCoroutine(_instance.FadeOutSoundEffectsAnimation());
        }
        
        public static void FadeInSfx()
        {
            _instance.StopAllCoroutines();
            _instance.StartCoroutine(_instance.FadeInSoundEffectsAnimation());
        }

        private IEnumerator FadeInSoundEffectsAnimation()
        {
            float startTime = Time.time;
            float dt = 0;
            // dt is the fraction of the fade that has elapsed; with SfxVolume 1, after 5 of 10
            // seconds the mixer gets 20·log10(0.5), about -6 dB. The set after the loop lands
            // exactly on the stored volume.
            while (dt < 1)
            {
                float currentVolume = ConvertLinearToDecibel(Mathf.Lerp(0, SfxVolumeMixerVolume.Value, dt));
                _instance.MasterVolumeMixer.SetFloat("SoundEffectsVolume", currentVolume);
                yield return null;
                dt = (Time.time - startTime) / FadeInSoundEffectsTime;
            }
            _instance.MasterVolumeMixer.SetFloat("SoundEffectsVolume", ConvertLinearToDecibel(SfxVolumeMixerVolume.Value));
        }
        
        private IEnumerator FadeOutSoundEffectsAnimation()
        {
            float startTime = Time.time;
            float dt = 0;
            while (dt < 1)
            {
                float currentVolume = ConvertLinearToDecibel(Mathf.Lerp(SfxVolumeMixerVolume.Value, 0, dt));
                _instance.MasterVolumeMixer.SetFloat("SoundEffectsVolume", currentVolume);
                yield return null;
                dt = (Time.time - startTime) / FadeOutSoundEffectsTime;
            }
            // Ends at -80 dB, the value ConvertLinearToDecibel gives for 0.
            _instance.MasterVolumeMixer.SetFloat("SoundEffectsVolume", ConvertLinearToDecibel(0));
        }
        
        private void OnDisable()
        {
            if (_instance == this) _instance = null;
        }

        /// <summary>
        /// Writes PlayerPrefs and Rewired's input user data to disk.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.Save();
            ReInput.userDataStore.Save();
        }

        private void ApplyValues()
        {
            // IsFirstLaunch defaults to true, so this runs while the stored flag is missing or
            // true. It sets the resolution to the main display's native size, keeps the current
            // fullscreen state, and saves.
            if (IsFirstLaunch.Value)
            {
                IsFirstLaunch.Value = false;
                SetScreenResolution(new Resolution { width = Display.main.systemWidth, height = Display.main.systemHeight }, Screen.fullScreen);
                Save();
            }
        }

        public static CachedFloatField GetFloatField(Options option)
        {
            // Returns the first registered field with that option, or null when none matches.
            return FloatFields.FirstOrDefault(p => p.Option == option);
        }

        public static CachedIntField GetIntField(Options option)
        {
            return IntFields.FirstOrDefault(p => p.Option == option);
        }

        public static CachedBoolField GetBoolField(Options option)
        {
            return BoolFields.FirstOrDefault(p => p.Option == option);
        }

        public static float ConvertLinearToDecibel(float linear)
        {
            // Below 0.001 the result is clamped to -80 dB; otherwise it is 20·log10, so 0.5 gives
            // about -6.02 and 1 gives 0.
            if (linear < 0.001f)
            {
                return -80f;
            }
            else return 20 * Mathf.Log10(linear);
        }

        public static float ConvertDecibelToLinear(float db)
        {
            // Inverse of ConvertLinearToDecibel: below -79 dB it returns 0, otherwise 10^(db/20),
            // so -6 gives about 0.50.
            if (db < -79f)
            {
                return 0f;
            }
            return Mathf.Pow(10, db / 20);
        }
        
        /// <summary>
        /// The four volumes are stored linearly from 0 to 1 and sent to the named mixer parameter
        /// in decibels, including once at startup.
        /// </summary>
        public static CachedFloatField MasterVolume = new CachedFloatField(
            "MasterVolume", Options.MasterVolume,
            1.0f, 0.0f, 1.0f, (volume, onInit, newValue) =>
            {
                _instance.MasterVolumeMixer.SetFloat("MasterVolume", ConvertLinearToDecibel(volume));
            }, true);

        public static CachedFloatField DialogVolume = new CachedFloatField(
            "DialogueVolume", Options.DialogVolume,
            1.0f, 0.0f, 1.0f, (volume, onInit, newValue) => 
                {
                    _instance.MasterVolumeMixer.SetFloat("DialogueVolume", ConvertLinearToDecibel(volume));
                }, true); 

        public static CachedFloatField MasterMusicVolume = new CachedFloatField(
            "MusicVolume", Options.MusicVolume,
            1.0f, 0.0f, 1.0f, (volume, onInit, newValue) => 
                {
                    _instance.MasterVolumeMixer.SetFloat("MasterMusicVolume", ConvertLinearToDecibel(volume));
                }, true
        );
        
        /// <summary>
        /// The sound effect fades read this field as their target and starting level.
        /// </summary>
        public static CachedFloatField SfxVolumeMixerVolume = new CachedFloatField(
            "SfxVolume", Options.SfxVolume,
            1.0f, 0.0f, 1.0f, (volume, onInit, newValue) => 
                {
                    _instance.MasterVolumeMixer.SetFloat("SoundEffectsVolume", ConvertLinearToDecibel(volume));
                }, true); 
        
        /// <summary>
        /// Monitor index stored by TargetDisplayHack, or 0 when it was never set.
        /// </summary>
        public static int CurrentDisplay { get => PlayerPrefs.GetInt("UnitySelectMonitor", 0); }

        public static void SetDisplay(int index, bool setCurrentScreenRes = false)
        {
            // Ignored in the editor or for an index past the last display. StartCoroutine runs
            // TargetDisplayHack up to its first yield at once, so it records the cursor lock state
            // before the next line unlocks it.
            if (index < Display.displays.Length && !Application.isEditor)
            {
                _instance.StartCoroutine(TargetDisplayHack(index, setCurrentScreenRes));
                Cursor.lockState = CursorLockMode.None;
            }
        }

        /// <summary>
        /// Moves the game to another monitor: it stores the monitor index, drops to 800×600, waits
        /// 0.2 seconds, applies the target display's native size, and restores the cursor lock one
        /// frame later.
        /// </summary>
        static IEnumerator TargetDisplayHack(int targetDisplay, bool setCurrentScreenRes)
        {
            var previousConfined = Cursor.lockState;
            if (targetDisplay < 0 || targetDisplay >= Display.displays.Length)
                yield break;
            var screenWidth = Display.displays[targetDisplay].systemWidth;
            var screenHeight = Display.displays[targetDisplay].systemHeight;
            PlayerPrefs.SetInt("UnitySelectMonitor", targetDisplay);
            Screen.SetResolution(800, 600, Screen.fullScreen);
            yield return new WaitForSeconds(0.2f);
            var newRes = new Resolution
            {
                width = screenWidth,
                height = screenHeight,
                refreshRate = Screen.currentResolution.refreshRate
            };
            
            // Unless setCurrentScreenRes is set, the refresh rate comes from the supported
            // resolutions matching the display's rendering size, sorted ascending, taking the
            // first. With no match FirstOrDefault yields 0 and 60 is used instead.
            if (!setCurrentScreenRes)
            {
                var currentDisplay = Display.displays[targetDisplay];
                screenWidth = currentDisplay.renderingWidth;
                screenHeight = currentDisplay.renderingHeight;
                int maxRefreshRate = Screen.resolutions.Where(p => p.width == screenWidth && p.height == screenHeight).OrderBy(p => p.refreshRate).Select(p => p.refreshRate).FirstOrDefault();
                newRes = new Resolution
                {
                    width = currentDisplay.systemWidth,
                    height = currentDisplay.systemHeight,
                    refreshRate = maxRefreshRate == 0? 60: maxRefreshRate,
                };
            }
            SetScreenResolution(newRes, Screen.fullScreen);
            yield return null;
            Cursor.lockState = previousConfined;
            Canvas.ForceUpdateCanvases();
        }

        public static void SetScreenResolution(Resolution res, bool fullscreen)
        {
            _instance.StartCoroutine(SetScreenResolutionOverFrames(res, fullscreen));
        }

        /// <summary>
        /// Screen.width and Screen.height are read one frame after SetResolution, so the cached
        /// fields record the size actually applied.
        /// </summary>
        static IEnumerator SetScreenResolutionOverFrames(Resolution res, bool fullscreen)
        {
            Screen.SetResolution(res.width, res.height, fullscreen);
            yield return null;
            ScreenWidth.Value = Screen.width;
            ScreenHeight.Value = Screen.height;
            // Storing Fullscreen also runs its callback, which sets Screen.fullScreen to the same
            // value.
            Fullscreen.Value = Screen.fullScreen;
        }

        public static bool RequireReboot()
        {
            // Always returns false.
            bool result = false;
            return result;
        }
        
        public static void SaveStatic()
        {
            _instance.Save();
        }

        /// <summary>
        /// Fields without a callback only store and load their value; nothing in this class applies
        /// them.
        /// </summary>
        private static CachedBoolField IsFirstLaunch = new CachedBoolField(
            "IsFirstLaunch", Options.Hidden, true);
        
        /// <summary>
        /// Defaults to 0 until SetScreenResolutionOverFrames stores a size.
        /// </summary>
        public static CachedIntField ScreenWidth = new CachedIntField(
            "Screenmanager Resolution Width", Options.Hidden, 0, 0, 100000);

        public static CachedIntField ScreenHeight = new CachedIntField(
            "Screenmanager Resolution Height", Options.Hidden, 0, 0, 100000);
        
        public static CachedBoolField Fullscreen = new CachedBoolField(
            "Screenmanager Is Fullscreen mode", Options.Fullscreen, true,
            (showFullscreen, onInit, newValue) => { Screen.fullScreen = showFullscreen; }, true);

        /// <summary>
        /// Ranges from -0.5 to 0.5 with a default of 0, and is passed straight to
        /// ColorGradingComponent.BrightnessBooster.
        /// </summary>
        public static CachedFloatField Brightness = new CachedFloatField(
            "Brightness", Options.Brightness, 0, -.5f, .5f,
            (value, onInit, newValue) => { ColorGradingComponent.BrightnessBooster = value; },
            true);

        /// <summary>
        /// true gives vSyncCount 1 and false gives 0.
        /// </summary>
        public static CachedBoolField VSync = new CachedBoolField(
            "VSync", Options.VSync, true,
            (vsyncOn, onInit, newValue) => { QualitySettings.vSyncCount = vsyncOn ? 1 : 0; }, true);
        
        public static CachedBoolField UseHighResTextures = new CachedBoolField(
            "UseHighResTextures", Options.UseHighResTextures, false,
            (value, onInit, newValue) =>
            {
                // When the key was absent at Init, the setting is chosen from graphics memory,
                // turning on with more than 1024. Writing Value runs this callback again with
                // newValue false, which sets masterTextureLimit to 0 for full-size textures or 1
                // for half size.
                if (newValue)
                {
                    UseHighResTextures.Value = SystemInfo.graphicsMemorySize > 1024;
                }
                else
                {
                    QualitySettings.masterTextureLimit = value ? 0 : 1;
                }
            }, true);
        
        public static CachedBoolField UseHighResShadows = new CachedBoolField(
            "UseHighResShadows", Options.UseHighResShadows, false,
            (value, onInit, newValue) =>
            {
                // On a new key the setting starts off; the assignment updates both the store and
                // the local value, so the lines below apply it at once.
                if (newValue)
                {
                    value = UseHighResShadows.Value = false;
                }
                QualitySettings.shadowResolution = value ? ShadowResolution.High : ShadowResolution.Medium;
                UniStormWeatherSystem_C.ShowMoonLight = value;
            }, true);
        
        public static CachedIntField ViewDistance = new CachedIntField(
            "ViewDistance", Options.ViewDistance, 1, 0, 2,
            (value, onInit, newValue) =>
            {
                if (newValue)
                {
                    // A new key picks level 1 with more than 1024 of graphics memory and 0
                    // otherwise; the Value write reruns the callback, so level 1 sets lodBias to
                    // 2.
                    ViewDistance.Value = SystemInfo.graphicsMemorySize > 1024? 1 : 0;
                }
                else
                {
                    // Levels 0, 1 and 2 map to lodBias 1, 2 and 2.1; CleanedValue keeps the value
                    // within 0 to 2, so the index stays in range.
                    float[] bias = {1, 2, 2.1f};
                    QualitySettings.lodBias = bias[value];
                }
            }, true);
        
        public static CachedBoolField AntiAliasing = new CachedBoolField(
            "AntiAliasing", Options.AntiAliasing, false,
            (value, onInit, newValue) =>
            {
                // One switch turns both the TAA and FXAA components on or off.
                TaaComponent.Allow = value;
                FxaaComponent.Allow = value;
            }, true);

        public static CachedBoolField AmbientOcclusion = new CachedBoolField(
            "AmbientOcclusion", Options.AmbientOcclusion, true,
            (value, onInit, newValue) => { AmbientOcclusionComponent.Allow = value; }, true);

        /// <summary>
        /// Ranges from 0 to 100 with a default of 0.
        /// </summary>
        public static CachedIntField UnlockedChapter = new CachedIntField(
            "UnlockedChapter", Options.Hidden, 0, 0, 100);
        
        /// <summary>
        /// These settings are only stored and loaded here; nothing in this class applies them.
        /// </summary>
        public static CachedBoolField UseHeadbob = new CachedBoolField("UseHeadbob", Options.UseHeadBobbing, true);
        public static CachedFloatField MouseSensitity = new CachedFloatField("MouseSensitity",Options.MouseSensitivity, 1f, .01f, 2f);
        public static CachedFloatField SmoothMouseOverTime = new CachedFloatField("MouseSmoothing", Options.SmoothMouseOverTime, 0f, 0f, 1f);
        public static CachedFloatField SmoothMovementOverTime = new CachedFloatField("MovementSmoothing", Options.SmoothMovementOverTime, 0f, 0f, 1f);
        public static CachedBoolField FirstLaunch = new CachedBoolField("FirstLaunch", Options.Hidden, true);
        public static CachedBoolField InvertMouse = new CachedBoolField("InvertMouse", Options.InvertMouse, false);
    }
}
