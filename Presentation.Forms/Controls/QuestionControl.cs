/*
 * Rebuilds the whole view each time Questions is replaced: one Frame per question, stacked
 * vertically, holding controls whose change events write straight back into that question's view
 * model. Only the property-changed callback of Questions calls ShowQuestions. Adding or removing
 * items in the same list, or changing a question's properties after the build, does not update
 * what is shown.
 */
using System.Collections.Generic;
using Presentation.Forms.ViewModels;
using Xamarin.Forms;

namespace Presentation.Forms.Controls
{
    /// <summary>
    /// Shows each health scheme question with its answer, note, medication and, where visible,
    /// confidential, and writes what the user enters back to the question. The inner views have
    /// the AutomationIds Question{n}Answer, Question{n}Note, Question{n}Medication and
    /// Question{n}Confidential, n counting the questions from 0.
    /// </summary>
    public class QuestionControl : ContentView
    {
        public static readonly BindableProperty QuestionsProperty = BindableProperty.Create(
            nameof(Questions), typeof(IList<HealthSchemeQuestionViewModel>), typeof(QuestionControl),
            propertyChanged: (bindable, oldValue, newValue) => ((QuestionControl)bindable).ShowQuestions());

        public IList<HealthSchemeQuestionViewModel> Questions
        {
            get => (IList<HealthSchemeQuestionViewModel>)GetValue(QuestionsProperty);
            set => SetValue(QuestionsProperty, value);
        }

        private void ShowQuestions()
        {
            var layout = new StackLayout();

            // Questions is re-read on each pass. A null list gives zero passes and leaves an empty
            // layout.
            for (var index = 0; index < (Questions?.Count ?? 0); index++)
            {
                var question = Questions[index];

                // Only an Answer equal to true shows the switch as on; any other value shows it as
                // off.
                var answer = new Switch { IsToggled = question.Answer == true, AutomationId = $"Question{index}Answer" };
                // Each lambda captures this pass's question, so every control writes to its own
                // question. Initial values are set in the initializers before the handlers are
                // attached, so building the view writes nothing back.
                answer.Toggled += (sender, e) => question.Answer = e.Value;
                var note = new Entry { Text = question.Note, Placeholder = "Bemærkning", AutomationId = $"Question{index}Note" };
                note.TextChanged += (sender, e) => question.Note = e.NewTextValue;
                var medication = new Entry { Text = question.Medication, Placeholder = "Medicin", AutomationId = $"Question{index}Medication" };
                medication.TextChanged += (sender, e) => question.Medication = e.NewTextValue;

                var questionLayout = new StackLayout
                {
                    Children =
                    {
                        new Label { Text = question.Text },
                        new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = "Ja" }, answer } },
                        note,
                        medication
                    }
                };

                // Only questions with IsConfidentialVisible get the switch. The
                // Question{n}Confidential ids therefore skip the indexes of the other questions.
                if (question.IsConfidentialVisible)
                {
                    var confidential = new Switch { IsToggled = question.Confidential, AutomationId = $"Question{index}Confidential" };
                    confidential.Toggled += (sender, e) => question.Confidential = e.Value;
                    questionLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = "Fortroligt" }, confidential } });
                }

                layout.Children.Add(new Frame { Content = questionLayout });
            }

            Content = layout;
        }
    }
}
