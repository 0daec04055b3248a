/*
 * A two-option selector where tapping a side sets one bindable bool and repaints both capsules to
 * show that choice. The property defaults to true and binds two-way, so a page can read or drive
 * it, and outside changes repaint through the change callback.
 */
namespace GalraTia
{
    public partial class ToggleSelector : ContentView
    {
        public static readonly BindableProperty IsLocalSelectedProperty =
            BindableProperty.Create(nameof(IsLocalSelected), typeof(bool), typeof(ToggleSelector), true, BindingMode.TwoWay, propertyChanged: OnSelectionChanged);

        public bool IsLocalSelected
        {
            get => (bool)GetValue(IsLocalSelectedProperty);
            set => SetValue(IsLocalSelectedProperty, value);
        }

        public ToggleSelector()
        {
            InitializeComponent();
            // Paints the starting state, because the change callback does not fire for the default
            // value.
            UpdateCapsuleVisual();
        }

        private void OnLocalTapped(object sender, TappedEventArgs e)
        {
            // The callback repaints only when the value changes, so this call also covers tapping
            // the side already selected.
            IsLocalSelected = true;
            UpdateCapsuleVisual();
        }

        private void OnCloudTapped(object sender, TappedEventArgs e)
        {
            IsLocalSelected = false;
            UpdateCapsuleVisual();
        }

        private static void OnSelectionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ToggleSelector)?.UpdateCapsuleVisual();
        }

        /// <summary>
        /// The selected capsule gets white with black text and the other transparent with white
        /// text. Each capsule's Content must be a Label or the cast throws.
        /// </summary>
        private void UpdateCapsuleVisual()
        {
            LocalCapsule.BackgroundColor = IsLocalSelected ? Colors.White : Colors.Transparent;
            CloudCapsule.BackgroundColor = IsLocalSelected ? Colors.Transparent : Colors.White;

            ((Label)LocalCapsule.Content).TextColor = IsLocalSelected ? Colors.Black : Colors.White;
            ((Label)CloudCapsule.Content).TextColor = IsLocalSelected ? Colors.White : Colors.Black;
        }
    }
}
