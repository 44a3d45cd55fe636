/*
 * Defines the play direction, style and end-action enums, and the serializable groups GuiTween
 * reads for position, scale, size and rotation. Each group pairs start and end values with enter
 * and exit curves. It also holds a private enabled flag that Apply checks before touching that
 * property. The fields are hidden from the default Inspector.
 */
using UnityEngine;

namespace SysaTix.Core.GuiTweener
{
    /// <summary>
    /// Declares no members.
    /// </summary>
    public interface ITweenProxy
    {
    }

    public enum PlayTweenState
    {
        FORWARD,
        BACKWARD,
    }

    /// <summary>
    /// GuiTween.EndPlay turns at the ends only for PingPong; any other style stops the play.
    /// </summary>
    public enum PlayTweenStyle
    {
        Once,
        PingPong,
    }

    public enum EndTweenType
    {
        Nothing,
        Disable,
        Destroy,
    }

    [System.Serializable]
    public class PositionProperties
    {
        /// <summary>
        /// Serialized even though it is private, so it persists with the scene; only SetEnable
        /// changes it.
        /// </summary>
        [SerializeField] [HideInInspector] bool positionEnabled;
        [HideInInspector] public AnimationCurve TweenCurveEnterPos;
        [HideInInspector] public AnimationCurve TweenCurveExitPos;
        [HideInInspector] public Vector3 StartPos;
        [HideInInspector] public Vector3 EndPos;

        public void SetEnable(bool enabled)
        {
            positionEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return positionEnabled;
        }
    }

    [System.Serializable]
    public class ScaleProperties
    {
        [SerializeField] [HideInInspector] bool scaleEnabled;
        [HideInInspector] public AnimationCurve TweenCurveEnterScale;
        [HideInInspector] public AnimationCurve TweenCurveExitScale;
        /// <summary>
        /// Scale starts at one, unlike the zero defaults of the other groups, so an enabled but
        /// unedited scale leaves the object at unit size.
        /// </summary>
        [HideInInspector] public Vector3 StartScale = Vector3.one;
        [HideInInspector] public Vector3 EndScale = Vector3.one;

        public void SetEnable(bool enabled)
        {
            scaleEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return scaleEnabled;
        }
    }

    [System.Serializable]
    public class SizeProperties
    {
        [SerializeField] [HideInInspector] bool sizeEnabled;
        [HideInInspector] public AnimationCurve TweenCurveEnterSize;
        [HideInInspector] public AnimationCurve TweenCurveExitSize;
        /// <summary>
        /// Vector2 because GuiTween writes it to RectTransform.sizeDelta, and does so only when the
        /// object has a RectTransform.
        /// </summary>
        [HideInInspector] public Vector2 StartSize;
        [HideInInspector] public Vector2 EndSize;

        public void SetEnable(bool enabled)
        {
            sizeEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return sizeEnabled;
        }
    }

    [System.Serializable]
    public class RotationProperties
    {
        [SerializeField] [HideInInspector] bool rotationEnabled;
        [HideInInspector] public AnimationCurve TweenCurveEnterRot;
        [HideInInspector] public AnimationCurve TweenCurveExitRot;
        /// <summary>
        /// Angles in degrees, written to localEulerAngles and interpolated per component, so going
        /// from 0 to 350 turns 350 degrees, not −10.
        /// </summary>
        [HideInInspector] public Vector3 StartRot;
        [HideInInspector] public Vector3 EndRot;

        public void SetEnable(bool enabled)
        {
            rotationEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return rotationEnabled;
        }
    }
}
