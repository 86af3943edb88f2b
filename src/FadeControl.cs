/*
 * Drives the Image on this object from a ScreenFader. StartFade stores the colour and passes the
 * goal and duration on, Update advances the fader each frame and shows the image only while it
 * reports a fade, and IsDone polls for the target.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

public class FadeControl : MonoBehaviour
{
    private ScreenFader _screenFader;
    private Image _fadeImage;
    private Color _fadeColor = Color.black;

    /// <summary>
    /// A new fader is created on every enable, so OnEnable must have run before StartFade is
    /// called.
    /// </summary>
    public void OnEnable()
    {
        _screenFader = new ScreenFader();
        _fadeImage = GetComponent<Image>();
    }

    void Update()
    {
        _screenFader.Update(Time.deltaTime);
        _fadeImage.enabled = _screenFader.ShowFade;
        if (_screenFader.ShowFade)
        {
            _fadeImage.color = new Color(_fadeColor.r, _fadeColor.g, _fadeColor.b, Util.Curves.SmootherStep(_screenFader.FadeAmount));
        }
    }

    public void StartFade(ScreenFader.FadeGoal target, float time, Color color)
    {
        _fadeColor = color;
        _screenFader.SetFade(target, time);
    }

    public bool IsDone()
    {
        return _screenFader.HasReachedTarget;
    }
}
