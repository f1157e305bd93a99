// Stand-in for Rg.Plugins.Popup's animations (package Rg.Plugins.Popup): the animation classes keep the
// properties the app sets (positions, durations, easings, background fade); nothing is drawn here, so
// appearing and disappearing complete at once.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);

        void Disposing(View content, PopupPage page);

        Task Appearing(View content, PopupPage page);

        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    public abstract class BaseAnimation : IPopupAnimation
    {
        const uint DefaultDuration = 200;

        public uint DurationIn { get; set; } = DefaultDuration;

        public uint DurationOut { get; set; } = DefaultDuration;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public virtual void Preparing(View content, PopupPage page)
        {
        }

        public virtual void Disposing(View content, PopupPage page)
        {
        }

        public virtual Task Appearing(View content, PopupPage page) => Task.CompletedTask;

        public virtual Task Disappearing(View content, PopupPage page) => Task.CompletedTask;
    }

    public abstract class FadeBackgroundAnimation : BaseAnimation
    {
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class FadeAnimation : BaseAnimation
    {
        public bool HasBackgroundAnimation { get; set; } = true;
    }

    public class MoveAnimation : FadeBackgroundAnimation
    {
        public MoveAnimation()
        {
            DurationIn = DurationOut = 300;
            EasingIn = Easing.SinOut;
            EasingOut = Easing.SinIn;
            PositionIn = MoveAnimationOptions.Bottom;
            PositionOut = MoveAnimationOptions.Bottom;
        }

        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }
    }

    /// <summary>
    /// The package's ScaleAnimation also has ScaleIn and ScaleOut properties, which this stub
    /// lacks.
    /// </summary>
    public class ScaleAnimation : FadeAnimation
    {
        public ScaleAnimation()
        {
            DurationIn = DurationOut = 300;
            EasingIn = Easing.SinOut;
            EasingOut = Easing.SinIn;
            PositionIn = MoveAnimationOptions.Center;
            PositionOut = MoveAnimationOptions.Center;
        }

        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }
    }
}
