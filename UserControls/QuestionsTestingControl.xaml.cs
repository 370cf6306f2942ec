using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using UserControls;

namespace Controls.UserControls
{
    /// <summary>
    /// Runs a test: shows the questions one at a time, writes the user's marks to the answers'
    /// IsRight, and counts down the time, pressing FinishButton when it runs out.
    /// </summary>
    public partial class QuestionsTestingControl : UserControl
    {
        private int current;
        private int timeLeft;
        private DispatcherTimer timer;

        public QuestionsTestingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The user's copies of the questions; they are shown, and marked, in the order given.
        /// </summary>
        public ObservableCollection<Question> Questions { get; set; }
        public bool CanBack { get; set; }
        public bool PartiallyCorrect { get; set; }
        public int TimeCoeficient { get; set; }
        /// <summary>
        /// The time limit in seconds.
        /// </summary>
        public int Time { get; set; }
        /// <summary>
        /// The host's finish button, which the timer presses when the time runs out.
        /// </summary>
        public Button FinishButton { get; set; }

        public string Theme
        {
            get { return ThemeText.Text; }
            set { ThemeText.Text = value; }
        }

        public void StartClick(object sender, RoutedEventArgs e)
        {
            BStart.Visibility = Visibility.Collapsed;
            QuestionView.Visibility = Visibility.Visible;
            NavigationPanel.Visibility = Visibility.Visible;
            ShowQuestion(0);
        }

        /// <summary>
        /// Starts the countdown from Time seconds. When it reaches zero, FinishButton is clicked
        /// with "timer" as the original source, so the host finishes without asking.
        /// </summary>
        public void Start()
        {
            timeLeft = Time;
            ShowTimeLeft();
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += TimerTick;
            timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            timeLeft--;
            ShowTimeLeft();
            if (timeLeft <= 0)
            {
                timer.Stop();
                FinishButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, "timer"));
            }
        }

        private void ShowTimeLeft()
        {
            TimeText.Text = TimeSpan.FromSeconds(Math.Max(timeLeft, 0)).ToString();
        }

        /// <summary>
        /// The test has left the window, so the countdown must not finish it again.
        /// </summary>
        private void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            if (timer != null)
                timer.Stop();
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            ShowQuestion(current - 1);
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            ShowQuestion(current + 1);
        }

        /// <summary>
        /// Shows a question with a radio button for each answer when it has one right answer, so
        /// a new mark clears the other, and a check box for each when it has several.
        /// </summary>
        private void ShowQuestion(int index)
        {
            current = index;
            Question question = Questions[index];
            PositionText.Text = string.Format("Питання {0} з {1}", index + 1, Questions.Count);
            QuestionText.Text = question.Text;
            AnswersPanel.Children.Clear();
            foreach (Answer answer in question.Answers)
            {
                ToggleButton mark;
                if (question.Type == QuestionType.OneAnswer)
                    mark = new RadioButton();
                else
                    mark = new CheckBox();
                mark.Margin = new Thickness(5);
                mark.FontSize = 16;
                mark.Content = new TextBlock { Text = answer.Text, TextWrapping = TextWrapping.Wrap };
                mark.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsRight") { Source = answer, Mode = BindingMode.TwoWay });
                AnswersPanel.Children.Add(mark);
            }
            BBack.Visibility = CanBack ? Visibility.Visible : Visibility.Collapsed;
            BBack.IsEnabled = index > 0;
            BNext.IsEnabled = index < Questions.Count - 1;
        }
    }
}
