/*
 * Shows a placeholder frame that animates its opacity between 0.2 and 1 while CTSkeletonEnabled is
 * true, and hides and disables itself otherwise. The flag's change handler copies it into
 * IsVisible and IsEnabled. When the flag turns false the handler aborts the named animation, and
 * when it turns true the handler starts a looping one if none is running. The constructor and
 * OnDisappearing return the view to the hidden, stopped state.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class CTSkeletonView : CTFrame
    {
        public static readonly BindableProperty CTSkeletonEnabledProperty = BindableProperty.Create(nameof(CTSkeletonEnabled),
                                                                                                      typeof(bool),
                                                                                                      typeof(CTSkeletonView),
                                                                                                      false, BindingMode.OneWay, propertyChanged: HandleCTSkeletonEnabledPropertyChanged);

        /// <summary>
        /// Shared key for starting, checking and aborting the animation; all three must use the
        /// same name.
        /// </summary>
        private const string AnimationName = "FadeInOut";

        public CTSkeletonView()
        {
            DefaultSkeletonState();
        }

        /// <summary>
        /// Gets or sets the skeleton enabled.
        /// </summary>
        /// <value>The CT skeleton enabled.</value>
        public bool CTSkeletonEnabled
        {
            get { return (bool)GetValue(CTSkeletonEnabledProperty); }
            set { SetValue(CTSkeletonEnabledProperty, value); }
        }

        public virtual void OnDisappearing()
        {
            DefaultSkeletonState();
        }

        /// <summary>
        /// The visibility and enabled state are also set directly here, because when the flag is
        /// already false its change handler does not run. The loop keeps aborting until nothing
        /// under the name is running.
        /// </summary>
        private void DefaultSkeletonState()
        {
            CTSkeletonEnabled = false;
            IsVisible = false;
            IsEnabled = false;
            while (this.AnimationIsRunning(AnimationName))
            {
                this.AbortAnimation(AnimationName);
            }
        }

        private static void HandleCTSkeletonEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            var value = (bool)newValue;
            var targetView = (CTSkeletonView)bindable;

            if (targetView != null)
            {
                targetView.IsEnabled = value;
                targetView.IsVisible = value;
                targetView.CTSkeletonEnabled = value;

                if (value == false)
                {
                    while (targetView.AnimationIsRunning(CTSkeletonView.AnimationName))
                    {
                        targetView.AbortAnimation(CTSkeletonView.AnimationName);
                    }
                    return;
                }

                // Prevents a second loop from stacking on top of one that is already running.
                if (targetView.AnimationIsRunning(CTSkeletonView.AnimationName))
                {
                    return;
                }

                var parentAnimation = new Animation();

                parentAnimation.WithConcurrent(t => targetView.Opacity = t, 0.2, 1, Easing.Linear, 0.0, 1.0);
                parentAnimation.WithConcurrent(t => targetView.Opacity = t, 1, 0.2, Easing.Linear, 0.0, 1.0);
                // One cycle lasts 2000 ms with a 30 ms step. Repeat always returns true, so the
                // animation loops until a false flag or DefaultSkeletonState aborts it.
                targetView.Animate(CTSkeletonView.AnimationName, parentAnimation, length: 2000, rate: 30, easing: Easing.Linear, repeat: () => true);
            }
        }
    }
}
