/*
 * Holds the serializable settings for one UI tween: groups for color, alpha and image fill, each
 * with an enable flag and start and end values, the alpha and fill groups also holding entry and
 * exit curves, plus timing, play direction and what happens when the tween ends. GuiTweenerData
 * gathers these groups and tracks a forward or backward play state, which TurnEndEvent flips when
 * the style is PingPong. Callbacks are deferred: TurnEndEvent and FinalEndEvent only store a
 * UnityEvent and raise a flag, and CheckAndCallEvent, called repeatedly, invokes it on its second
 * call after being armed. FinalEndEvent also raises the static OnDisableOrDestroy event for the
 * Disable and Destroy end types.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SysaTix.Core.GuiTweener
{
    [System.Serializable]
    public class ColorProperties
    {
        [HideInInspector] public Color StartColor = Color.white;
        [HideInInspector] public Color EndColor = Color.white;
        /// <summary>
        /// The flags are private but serialized, so their values persist with the asset and are
        /// read and written only through the methods below.
        /// </summary>
        [SerializeField] [HideInInspector] bool colorEnabled;
        [SerializeField] [HideInInspector] bool includeChildren;

        public void SetEnable(bool enabled)
        {
            colorEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return colorEnabled;
        }

        public void SetStartColor(Color StartColor)
        {
            this.StartColor = StartColor;
        }

        public void SetEndColor(Color EndColor)
        {
            this.EndColor = EndColor;
        }

        public void SetIncludeChildren(bool enabled)
        {
            includeChildren = enabled;
        }

        public bool IsIncludeChildren()
        {
            return includeChildren;
        }
    }

    [System.Serializable]
    public class AlphaProperties
    {
        /// <summary>
        /// Off by default, so the alpha start and end values and curves have no effect until
        /// SetEnable(true) is called.
        /// </summary>
        [SerializeField] [HideInInspector] bool alphaEnabled;

        [HideInInspector] public AnimationCurve TweenCurveEnterAlpha;
        [HideInInspector] public AnimationCurve TweenCurveExitAlpha;

        [HideInInspector] public float StartAlpha;
        [HideInInspector] public float EndAlpha;

        [SerializeField] [HideInInspector] bool includeChildren;

        public void SetEnable(bool enabled)
        {
            alphaEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return alphaEnabled;
        }

        public void SetStartAlpha(float StartAlpha)
        {
            this.StartAlpha = StartAlpha;
        }

        public void SetEndAlpha(float EndAlpha)
        {
            this.EndAlpha = EndAlpha;
        }

        /// <summary>
        /// Both curves are replaced together, so passing null for one clears it even when only the
        /// other is meant to change.
        /// </summary>
        public void SetAnimationsCurve(AnimationCurve EntryTween, AnimationCurve ExitTween)
        {
            TweenCurveEnterAlpha = EntryTween;
            TweenCurveExitAlpha = ExitTween;
        }

        public void SetIncludeChildren(bool enabled)
        {
            includeChildren = enabled;
        }

        public bool IsIncludeChildren()
        {
            return includeChildren;
        }
    }

    [System.Serializable]
    public class ImageFillProperties
    {
        [SerializeField] [HideInInspector] bool imageFillEnabled;
        [HideInInspector] public AnimationCurve TweenCurveEnterFill;
        [HideInInspector] public AnimationCurve TweenCurveExitFill;
        [HideInInspector] public float StartFill;
        [HideInInspector] public float EndFill;

        /// <summary>
        /// Defaults to true, unlike the other flags in these groups, which start false.
        /// </summary>
        [SerializeField] [HideInInspector] bool clockwise = true;

        public void SetEnable(bool enabled)
        {
            imageFillEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return imageFillEnabled;
        }

        public void SetStartFill(float StartFill)
        {
            this.StartFill = StartFill;
        }

        public void SetEndFill(float EndFill)
        {
            this.EndFill = EndFill;
        }

        public void SetAnimationsCurve(AnimationCurve EntryTween, AnimationCurve ExitTween)
        {
            TweenCurveEnterFill = EntryTween;
            TweenCurveExitFill = ExitTween;
        }

        public void SetClockwise(bool enabled)
        {
            clockwise = enabled;
        }

        public bool IsClockwise()
        {
            return clockwise;
        }
    }

    [System.Serializable]
    public class GuiTweenerData : ITweenProxy
    {
        /// <summary>
        /// The bool is true for a Disable ending and false for a Destroy ending, as FinalEndEvent
        /// passes it.
        /// </summary>
        public delegate void DisableOrDestroy(bool disable, GuiTweenerData part);

        public bool UnscaledTimeTween;
        public PlayTweenStyle TweenStyle;

        //Position ,Scale ,Rotation ,Size ,Alpha ,FillAmount, Color
        [HideInInspector] public PositionProperties PositionProperties = new PositionProperties();
        [HideInInspector] public ScaleProperties ScaleProperties = new ScaleProperties();
        [HideInInspector] public SizeProperties SizeProperties = new SizeProperties();
        [HideInInspector] public RotationProperties RotationProperties = new RotationProperties();
        [HideInInspector] public ColorProperties ColorProperties = new ColorProperties();
        [HideInInspector] public AlphaProperties AlphaProperties = new AlphaProperties();
        [HideInInspector] public ImageFillProperties ImageFillProperties = new ImageFillProperties();

        /// <summary>
        /// Not serialized, so every loaded instance starts BACKWARD and IsPlayForward returns false
        /// until SetPlayStatus(true) or a PingPong turn changes it.
        /// </summary>
        PlayTweenState PlayState = PlayTweenState.BACKWARD;
        public EndTweenType TerminateType = EndTweenType.Nothing;

        [SerializeField] [HideInInspector] float tweenDuration = 1f;
        [SerializeField] [HideInInspector] float tweenDelay;

        public UnityEvent TurnEndEvents = new UnityEvent();
        public UnityEvent FinalEndEvents = new UnityEvent();
        UnityEvent CallBackEvent;
        bool AddNextEvent;
        bool CallOnThisFrame;

        /// <summary>
        /// Static, so one subscriber hears every instance's ending and must use the passed instance
        /// to tell them apart.
        /// </summary>
        public static event DisableOrDestroy OnDisableOrDestroy;

        /// <summary>
        /// The passed events replace the field-initialized ones, so they should not be null:
        /// CallEvents invokes the stored event without a check.
        /// </summary>
        public GuiTweenerData(bool UnscaledTimeTween,
            PlayTweenStyle Style,
            EndTweenType EndState,
            UnityEvent turnEndEvents,
            UnityEvent finalEndEvents)
        {
            this.UnscaledTimeTween = UnscaledTimeTween;
            this.TweenStyle = Style;
            TerminateType = EndState;
            TurnEndEvents = turnEndEvents;
            FinalEndEvents = finalEndEvents;
        }

        public void SetTweenDelay(float delay)
        {
            tweenDelay = delay;
        }

        public float GetTweenDelay()
        {
            return tweenDelay;
        }

        /// <summary>
        /// Non-positive durations are clamped, e.g. 0 or -2 become 0.01 while 0.5 is kept.
        /// </summary>
        public void SetTweenDuration(float duration)
        {
            if (duration > 0)
                tweenDuration = duration;
            else
                tweenDuration = .01f;
        }

        public float GetTweenDuration()
        {
            return tweenDuration;
        }

        /// <summary>
        /// Only the stored callback is deferred; the disable or destroy notification is sent
        /// immediately, before FinalEndEvents runs.
        /// </summary>
        public void FinalEndEvent()
        {
            AddCallBackEvent(FinalEndEvents);

            if (TerminateType == EndTweenType.Disable && OnDisableOrDestroy != null)
                OnDisableOrDestroy(true, this);
            else if (TerminateType == EndTweenType.Destroy && OnDisableOrDestroy != null)
                OnDisableOrDestroy(false, this);
        }

        public void TurnEndEvent()
        {
            AddCallBackEvent(TurnEndEvents);

            // With PingPong each turn reverses direction, e.g. FORWARD becomes BACKWARD; other
            // styles keep their state.
            if (this.TweenStyle == PlayTweenStyle.PingPong)
                PlayState = PlayState == PlayTweenState.FORWARD
                    ? PlayTweenState.BACKWARD
                    : PlayTweenState.FORWARD;
        }

        /// <summary>
        /// With CallOnThisFrame false after arming, the first call only sets it true and the second
        /// invokes the event and sets it back to false, so each armed event fires one call later.
        /// </summary>
        public void CheckAndCallEvent()
        {
            if (AddNextEvent)
            {
                if (CallOnThisFrame) CallEvents();
                CallOnThisFrame = !CallOnThisFrame;
            }
        }

        /// <summary>
        /// Any state other than BACKWARD counts as forward.
        /// </summary>
        public bool IsPlayForward()
        {
            return PlayState != PlayTweenState.BACKWARD;
        }

        public void SetPlayStatus(bool isForward)
        {
            if (isForward)
                PlayState = PlayTweenState.FORWARD;
            else
                PlayState = PlayTweenState.BACKWARD;
        }

        /// <summary>
        /// Only one pending event is kept: if TurnEndEvent and then FinalEndEvent arm events before
        /// they fire, only FinalEndEvents runs.
        /// </summary>
        void AddCallBackEvent(UnityEvent CallbackEvent)
        {
            CallBackEvent = CallbackEvent;
            AddNextEvent = true;
        }

        void CallEvents()
        {
            // The flag is cleared before invoking, so a listener that arms a new event keeps it
            // pending.
            AddNextEvent = false;
            CallBackEvent.Invoke();
        }
    }
}
