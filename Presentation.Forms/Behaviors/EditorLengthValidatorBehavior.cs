/*
 * Caps how much text an attached Editor may hold. Attaching subscribes to TextChanged and
 * detaching unsubscribes. Any edit that pushes the text past MaxLength is undone by restoring the
 * previous text. A MaxLength of zero or less leaves the length unlimited.
 */
using Xamarin.Forms;

namespace Presentation.Forms.Behaviors
{
    public class EditorLengthValidatorBehavior : Behavior<Editor>
    {
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create("MaxLength", typeof(int), typeof(EditorLengthValidatorBehavior), 0);

        public int MaxLength
        {
            get
            {
                return (int)base.GetValue(MaxLengthProperty);
            }
            set
            {
                // An unchanged value returns early, so no change notification is raised for it.
                if (MaxLength == value)
                {
                    return;
                }

                base.SetValue(MaxLengthProperty, value);
                OnPropertyChanged("MaxLength");
            }
        }

        protected override void OnAttachedTo(Editor bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Editor bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Editor)sender;

            // Null text, a non-positive limit or text within the limit leaves the edit as it is.
            if (entry.Text == null || MaxLength <= 0 || entry.Text.Length <= MaxLength)
            {
                return;
            }

            // The handler is detached while the old text is put back, so the reset does not
            // re-enter this handler. It is attached again right after.
            entry.TextChanged -= OnEntryTextChanged;
            entry.Text = e.OldTextValue;
            entry.TextChanged += OnEntryTextChanged;
        }
    }
}
