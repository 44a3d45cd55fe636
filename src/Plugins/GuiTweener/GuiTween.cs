/*
 * Play resets the clock and shows the start pose at once. Each Update then turns elapsed time into
 * a 0..1 progress, and Apply writes every enabled property through the direction's curves. At the
 * end, EndPlay either turns a ping-pong or stops. End events from TurnEndEvent and FinalEndEvent
 * come out through CheckAndCallEvent, which Update calls every frame. The static
 * OnDisableOrDestroy event reaches every instance; each one acts only on its own data after a
 * backward play, counting frames down before disabling or destroying its object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SysaTix.Core.GuiTweener
{
    /// <summary>
    /// Plays its GuiTweenerData on its own object over the frames' time: forward from the start to the end values
    /// (enter curves), backward from the end to the start values (exit curves). A PingPong style turns at each end;
    /// otherwise the play ends there, its events are raised one frame later, and after a backward play the object
    /// is disabled or destroyed as the data's TerminateType says.
    /// </summary>
    public class GuiTween : MonoBehaviour
    {
        /// <summary>
        /// Public so Unity serializes it and the Inspector edits it; OnDisableOrDestroy compares
        /// this instance by reference.
        /// </summary>
        public GuiTweenerData tweenerData = new GuiTweenerData(false, PlayTweenStyle.Once, EndTweenType.Nothing, new UnityEvent(), new UnityEvent());

        /// <summary>
        /// Seconds since Play, with the delay included; a PingPong turn resets it to the delay.
        /// </summary>
        private float elapsedTime;
        private bool isPlaying;
        /// <summary>
        /// Updates left before the object is disabled or destroyed; 0 means nothing is pending, and
        /// Play sets it back to 0 to cancel a pending one.
        /// </summary>
        private int terminateFrames;
        private bool terminateDisable;

        #region Monobehaviour Callbacks

        /// <summary>
        /// Every instance listens to the static event; OnDestroy removes the handler so that a
        /// destroyed component is not called through it.
        /// </summary>
        private void Awake()
        {
            GuiTweenerData.OnDisableOrDestroy += OnDisableOrDestroy;
        }

        private void OnDestroy()
        {
            GuiTweenerData.OnDisableOrDestroy -= OnDisableOrDestroy;
        }

        private void Update()
        {
            if (isPlaying)
            {
                elapsedTime += Time.deltaTime;
                // The delay is part of elapsedTime, so progress stays negative while waiting: with
                // delay 0.5 and duration 2, an elapsed time of 1.5 gives 0.5.
                float progress = (elapsedTime - tweenerData.GetTweenDelay()) / tweenerData.GetTweenDuration();
                if (0f <= progress)
                    Apply(Mathf.Clamp(progress, 0f, 1f));
                // Clamping puts the last frame exactly on the end values before EndPlay, even when
                // deltaTime overshoots.
                if (1f <= progress)
                    EndPlay();
            }

            // Runs every frame, even when nothing is playing, so end events from the previous
            // frame's EndPlay still come out.
            tweenerData.CheckAndCallEvent();

            // Pre-decrement from 2: the first Update takes it to 1, and the second takes it to 0
            // and acts, after that Update's CheckAndCallEvent.
            if (0 < terminateFrames && --terminateFrames == 0)
            {
                if (terminateDisable)
                    gameObject.SetActive(false);
                else
                    Destroy(gameObject);
            }
        }

        #endregion

        #region Public Methods

        public void PlayForwardAnimation()
        {
            Play(true);
        }

        public void PlayBackwardAnimation()
        {
            Play(false);
        }

        #endregion

        #region Private Methods

        private void Play(bool isForward)
        {
            // Activating first lets a disabled object, such as one hidden after a backward play,
            // play again.
            gameObject.SetActive(true);
            tweenerData.SetPlayStatus(isForward);
            elapsedTime = 0f;
            terminateFrames = 0;
            isPlaying = true;
            // Shows the start pose at once, since Update applies nothing while the delay runs.
            Apply(0f);
        }

        private void EndPlay()
        {
            if (tweenerData.TweenStyle == PlayTweenStyle.PingPong)
            {
                tweenerData.TurnEndEvent();
                // Setting elapsedTime to the delay restarts progress at 0 without waiting out the
                // delay again.
                elapsedTime = tweenerData.GetTweenDelay();
                return;
            }

            isPlaying = false;
            tweenerData.FinalEndEvent();
        }

        /// <summary>
        /// The event is static and reaches every GuiTween, so the handler filters by reference to
        /// its own data and ignores forward plays.
        /// </summary>
        private void OnDisableOrDestroy(bool disable, GuiTweenerData part)
        {
            // the object goes once the end events are out (they are called on the next frame)
            if (part != tweenerData || tweenerData.IsPlayForward())
                return;

            terminateDisable = disable;
            terminateFrames = 2;
        }

        /// <summary>
        /// Sets every enabled property at time t (0..1) of the current play.
        /// </summary>
        private void Apply(float t)
        {
            // Every property reads the same t but maps it through its own curves; the values go
            // straight onto this object and its Graphics.
            bool isForward = tweenerData.IsPlayForward();
            // Null for a plain Transform; in that case position goes to localPosition and size is
            // skipped.
            RectTransform rectTransform = transform as RectTransform;

            PositionProperties position = tweenerData.PositionProperties;
            if (position.IsEnabled())
            {
                Vector3 value = Mix(position.StartPos, position.EndPos, Progress(isForward, t, position.TweenCurveEnterPos, position.TweenCurveExitPos));
                if (rectTransform != null)
                    rectTransform.anchoredPosition = value;
                else
                    transform.localPosition = value;
            }

            ScaleProperties scale = tweenerData.ScaleProperties;
            if (scale.IsEnabled())
                transform.localScale = Mix(scale.StartScale, scale.EndScale, Progress(isForward, t, scale.TweenCurveEnterScale, scale.TweenCurveExitScale));

            RotationProperties rotation = tweenerData.RotationProperties;
            if (rotation.IsEnabled())
                transform.localEulerAngles = Mix(rotation.StartRot, rotation.EndRot, Progress(isForward, t, rotation.TweenCurveEnterRot, rotation.TweenCurveExitRot));

            SizeProperties size = tweenerData.SizeProperties;
            if (size.IsEnabled() && rectTransform != null)
                rectTransform.sizeDelta = Mix(size.StartSize, size.EndSize, Progress(isForward, t, size.TweenCurveEnterSize, size.TweenCurveExitSize));

            ColorProperties color = tweenerData.ColorProperties;
            if (color.IsEnabled())
            {
                // Colour has no curves here, so it moves linearly with t.
                float p = Progress(isForward, t, null, null);
                foreach (Graphic graphic in GetGraphics(color.IsIncludeChildren()))
                {
                    Color value = Mix(color.StartColor, color.EndColor, p);
                    // Keeps the graphic's own alpha, leaving alpha to the alpha block that runs
                    // after this one.
                    value.a = graphic.color.a;
                    graphic.color = value;
                }
            }

            AlphaProperties alpha = tweenerData.AlphaProperties;
            if (alpha.IsEnabled())
            {
                float p = Progress(isForward, t, alpha.TweenCurveEnterAlpha, alpha.TweenCurveExitAlpha);
                foreach (Graphic graphic in GetGraphics(alpha.IsIncludeChildren()))
                {
                    Color value = graphic.color;
                    // Only alpha changes; the rgb values from the colour block, or the graphic's
                    // own, stay as they are.
                    value.a = alpha.StartAlpha + (alpha.EndAlpha - alpha.StartAlpha) * p;
                    graphic.color = value;
                }
            }
        }

        private Graphic[] GetGraphics(bool includeChildren)
        {
            // GetComponentsInChildren also returns Graphics on this object itself.
            return includeChildren ? GetComponentsInChildren<Graphic>() : GetComponents<Graphic>();
        }

        /// <summary>
        /// Share of the way from the start value (0) to the end value (1).
        /// </summary>
        private static float Progress(bool isForward, float t, AnimationCurve enter, AnimationCurve exit)
        {
            // A null curve, or one without keys, falls back to linear t.
            if (isForward)
                return (enter != null && 0 < enter.length) ? enter.Evaluate(t) : t;

            // Backward play runs the exit curve and flips it, so t = 0 gives the end value and t =
            // 1 the start; a linear t of 0.25 gives 0.75.
            return 1f - ((exit != null && 0 < exit.length) ? exit.Evaluate(t) : t);
        }

        private static Vector3 Mix(Vector3 a, Vector3 b, float p)
        {
            return a + (b - a) * p;
        }

        private static Color Mix(Color a, Color b, float p)
        {
            // Interpolates all four channels, though the colour path overwrites alpha afterwards.
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }

        #endregion
    }
}
