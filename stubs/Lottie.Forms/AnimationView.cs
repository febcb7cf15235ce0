// Stand-in for Lottie.Forms (Com.Airbnb.Xamarin.Forms.Lottie): the view that plays a Lottie
// animation. With no renderer it plays nothing; it keeps the animation it is given and how, and the
// host prints the animation's name.
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>Where the animation named by Animation is read from.</summary>
    public enum AnimationSource
    {
        AssetOrBundle,
        Url,
        Json,
        EmbeddedResource
    }

    /// <summary>What the animation does when it reaches its end.</summary>
    public enum RepeatMode
    {
        Restart,
        Reverse
    }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView));

        /// <summary>The animation: a file name among the app's assets, for AssetOrBundle.</summary>
        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public AnimationSource AnimationSource { get; set; }

        public RepeatMode RepeatMode { get; set; }
    }
}
