/*
 * Tests GuiTween fading an Image's alpha from 0 to 1, with engine time stepped by hand so alpha,
 * activation and end events can be read at exact moments. FadingPanel builds a fresh panel for
 * each test, and the tests play it forward, backward or as a ping-pong.
 */
using SysaTix.Core.GuiTweener;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SysaTix.Tests
{
    /// <summary>GuiTween, which every panel of the screens opens and closes with.</summary>
    public class TweenTests
    {
        /// <summary>
        /// The engine is reset first so each test starts from a clean engine; the panel starts
        /// inactive so the test can see the forward play activating it.
        /// </summary>
        private static (GuiTween tween, Image image) FadingPanel(PlayTweenStyle style)
        {
            Engine.Reset();
            var go = new GameObject("panel");
            Image image = go.AddComponent<Image>();
            GuiTween tween = go.AddComponent<GuiTween>();
            tween.tweenerData.TweenStyle = style;
            tween.tweenerData.TerminateType = EndTweenType.Disable;
            tween.tweenerData.AlphaProperties.SetEnable(true);
            tween.tweenerData.AlphaProperties.SetStartAlpha(0f);
            tween.tweenerData.AlphaProperties.SetEndAlpha(1f);
            go.SetActive(false);
            return (tween, image);
        }

        [Fact]
        public void ForwardShowsBackwardHidesAndEachEndIsAnnouncedAFrameLater()
        {
            var (tween, image) = FadingPanel(PlayTweenStyle.Once);
            int ends = 0;
            tween.tweenerData.FinalEndEvents.AddListener(() => ends++);

            tween.PlayForwardAnimation();
            Assert.True(tween.gameObject.activeSelf);
            // Alpha 0.5 after 0.5 s and 1 after 1 s fit a one-second linear fade.
            Engine.Step(0.5f);
            Assert.Equal(0.5f, image.color.a, 3);
            Engine.Step(0.5f);
            // Alpha is already 1, but the final end is counted only after the next 0.1 s step.
            Assert.Equal((1f, 0), (image.color.a, ends));
            Engine.Step(0.1f);
            Assert.Equal(1, ends);

            tween.PlayBackwardAnimation();
            // Backward starts from 1, so 0.25 s brings alpha down to 0.75.
            Engine.Step(0.25f);
            Assert.Equal(0.75f, image.color.a, 3);
            Engine.Step(0.75f);
            Engine.Step(0.1f);
            Assert.Equal((0f, 2), (image.color.a, ends));
            Engine.Step(0.1f);
            Engine.Step(0.1f);
            // With TerminateType Disable, the panel turns inactive only after two more steps
            // beyond the second end.
            Assert.False(tween.gameObject.activeSelf);
        }

        [Fact]
        public void PingPongTurnsAtEachEndInsteadOfStopping()
        {
            var (tween, image) = FadingPanel(PlayTweenStyle.PingPong);
            int turns = 0, ends = 0;
            tween.tweenerData.TurnEndEvents.AddListener(() => turns++);
            tween.tweenerData.FinalEndEvents.AddListener(() => ends++);

            tween.PlayForwardAnimation();
            Engine.Step(1f);
            // After reaching 1 at one second, a further 0.25 s runs back to 0.75; one turn is
            // counted, no final end, and the panel stays active.
            Engine.Step(0.25f);
            Assert.Equal((1, 0), (turns, ends));
            Assert.Equal(0.75f, image.color.a, 3);
            Assert.True(tween.gameObject.activeSelf);
        }
    }
}
