/*
 * Runs a desktop quiz. It loads serialized tests from a Tests folder beside the executable, or
 * from one given file. The user starts a test, the program draws a random set of its questions,
 * and it grades the answers into a range the test sets. MainGrid is rebuilt for each screen: the
 * list or one test's description, then the question control, then the results. Questions holds the
 * drawn answer key, while the question control gets blank copies from MakeAnswersFalse.
 * CheckQuestions and CheckAnswers pair the two by position, so answers must be shuffled before
 * they are copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Data;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UserControls;

namespace TesterWPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays null until a test is opened from a file or picked from the list, and going home
        /// clears it. Once the list has been shown, BeginTestClick always takes its selection.
        /// </summary>
        Testing testing;
        /// <summary>
        /// One generator for the draw and all the shuffles, so they don't repeat one sequence.
        /// </summary>
        private readonly Random rand = new Random();
        /// <summary>
        /// The list shown on the home screen. GetTestings only appends to it, so every reload
        /// clears it first.
        /// </summary>
        private ObservableCollection<Testing> testings = new ObservableCollection<Testing>();
        /// <summary>
        /// The answer key for the current run, in drawn order with answers already shuffled.
        /// CheckQuestions indexes into it in parallel with the user's copies.
        /// </summary>
        ObservableCollection<Question> Questions;
        /// <summary>
        /// Created only by HomeClick. While it is null the window was opened on a single file, and
        /// BeginTestClick keeps that file's test.
        /// </summary>
        Controls.UserControls.TestingsControl testingsControl;

        /// <summary>
        /// A null path shows the home list; any other path is opened directly as a single test.
        /// </summary>
        public MainWindow(string openFile)
        {
            InitializeComponent();
            if (openFile == null)
                HomeClick(null, null);
            else
                OpenTest(openFile);
        }

        private void GetTestings()
        {
            // The Tests folder is located next to the running assembly, not the current directory.
            // OpenTestsFolderClick builds the same path.
            string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string folderName = "Tests";

            var folderPath = System.IO.Path.Combine(path, folderName);

            DirectoryInfo folder = new DirectoryInfo(folderPath);
            // A missing folder is created so the user has a place to copy files. The warning below
            // then fires because nothing was loaded.
            if (folder.Exists)
            {
                // The comparison is ordinal and case-sensitive, so a file ending in ".TDB" is not
                // picked up.
                List<FileInfo> testingFiles = folder.EnumerateFiles().Where(f => f.Extension == ".tdb").ToList();
                foreach (var file in testingFiles)
                {
                    // Each file is read whole through the restricted binder and must deserialize
                    // to a Testing, or the cast throws.
                    testings.Add(ReadFromBinaryFile<Testing>(file.FullName));
                }
            }
            else
                folder.Create();

            // Reached both when the folder was just created and when it holds no matching files;
            // the message names the full folder path.
            if (testings.Count == 0)
            {
                string text = string.Format("В папці {0} немає файлів тестувань. Скопіюйте файли тестувань у вказану папку і оновіть список тестувань або перезапустіть програму.", folder.FullName);
                MessageBox.Show(text, "", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private static T ReadFromBinaryFile<T>(string filePath)
        {
            // The file is opened read-only and the stream is disposed when the using block ends,
            // including when deserialization throws.
            using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new RestrictedBinder();
                return (T)binaryFormatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Checked by BinaryFormatter for the type names it reads from the stream. Any name this
        /// binder cannot resolve or does not allow stops the whole read with a
        /// SerializationException.
        /// </summary>
        private sealed class RestrictedBinder : SerializationBinder
        {
            private static readonly Assembly[] ModelAssemblies =
            {
                typeof(Testing).Assembly,
                typeof(Question).Assembly,
                typeof(Answer).Assembly,
            };

            private static readonly Assembly[] CollectionAssemblies =
            {
                typeof(List<>).Assembly,
                typeof(ObservableCollection<>).Assembly,
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = null;
                // Without an assembly name the bare type name is resolved; otherwise the two are
                // joined into an assembly-qualified name. With throwOnError false, an unknown name
                // yields null and falls into the rejection below.
                if (typeName != null)
                    type = string.IsNullOrEmpty(assemblyName) ? Type.GetType(typeName, false) : Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Недозволений тип у файлі тестування: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so Answer[] passes exactly when Answer
                // does.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                    return true;
                // Anything declared in the assemblies that hold Testing, Question or Answer is
                // accepted.
                if (ModelAssemblies.Contains(type.Assembly))
                    return true;
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // A generic definition counts as a collection only if it comes from the
                    // assemblies of List<> or ObservableCollection<> and lives in one of these two
                    // namespaces. Nullable<> is the one other generic allowed.
                    bool collection = CollectionAssemblies.Contains(definition.Assembly)
                        && (definition.Namespace == "System.Collections.Generic" || definition.Namespace == "System.Collections.ObjectModel");
                    if (!collection && definition != typeof(Nullable<>))
                        return false;
                    // Every type argument must pass too. For example, ObservableCollection<Answer>
                    // passes because Answer is a model type, while a list of a type from any other
                    // assembly fails.
                    return type.GetGenericArguments().All(IsAllowed);
                }
                return false;
            }
        }

        private void OpenTest(string openFile)
        {
            BOpen.Visibility = Visibility.Hidden;
            BRefresh.Visibility = Visibility.Hidden;
            // testingsControl is left null on this path, which is how BeginTestClick knows to use
            // this test instead of a list selection.
            testing = ReadFromBinaryFile<Testing>(openFile);
            MainGrid.Children.Clear();
            var testDescription = new Controls.UserControls.TestTestingControl()
            {
                Test = testing.Test
            };
            Grid.SetRow(testDescription, 0);
            MainGrid.Children.Add(testDescription);
            var buttonBegin = new Button()
            {
                Margin = new Thickness(5),
                ToolTip = "Розпочати тестування",
                Height = 50,
                Width = 200,
                Background = Brushes.Transparent,
                Content = "Розпочати тестування",
            };
            buttonBegin.Click += BeginTestClick;
            Grid.SetRow(buttonBegin, 1);
            MainGrid.Children.Add(buttonBegin);

        }

        /// <summary>
        /// Resets to the list screen. It drops any chosen test, reloads the folder from scratch,
        /// and replaces the grid contents with a new list control and start button.
        /// </summary>
        private void HomeClick(object sender, RoutedEventArgs e)
        {
            BHome.Visibility = Visibility.Hidden;
            BOpen.Visibility = Visibility.Visible;
            BRefresh.Visibility = Visibility.Visible;
            testing = null;
            testings.Clear();
            GetTestings();
            MainGrid.Children.Clear();
            
            testingsControl = new Controls.UserControls.TestingsControl();
            Grid.SetRow(testingsControl, 0);
            MainGrid.Children.Add(testingsControl);
            var buttonBegin = new Button()
            {
                Margin = new Thickness(5),
                ToolTip = "Розпочати тестування",
                Height = 50,
                Width = 200,
                Background = Brushes.Transparent,
                Content = "Розпочати тестування",
            };
            buttonBegin.Click += BeginTestClick;
            Grid.SetRow(buttonBegin, 1);
            MainGrid.Children.Add(buttonBegin);
            // Assigned after GetTestings so the new control receives the already filled
            // collection.
            testingsControl.Testings = testings;
        }

        private void RefreshTestsClick(object sender, RoutedEventArgs e)
        {
            // GetTestings appends, so the list is emptied first to avoid duplicates.
            testingsControl.Testings.Clear();
            GetTestings();
        }

        private void OpenTestsFolderClick(object sender, RoutedEventArgs e)
        {
            string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var folderPath = System.IO.Path.Combine(path, "Tests");

            DirectoryInfo folder = new DirectoryInfo(folderPath);
            // Passes the folder path to the process start, which lets the system open the folder
            // for browsing.
            Process process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = folder.FullName,
                }
            };
            process.Start();
        }

        private void BeginTestClick(object sender, RoutedEventArgs e)
        {
             // On the home screen testing always takes the selection from the list; a test
             // opened from a file is kept until the user goes home.
             if (testingsControl != null)
                testing = testingsControl.SelectedTesting;
            if (testing != null)
            {
                // GenerateQuestions returns null when the test has fewer questions than
                // QuestionQuantity. It shuffles the answers of the picked questions in place.
                Questions = GenerateQuestions(testing.Questions, testing.Test.QuestionQuantity);
                if (Questions == null)
                {
                    MessageBox.Show("У тестуванні менше питань, ніж треба для тестування.", "Попередження", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // All three navigation buttons are hidden while a test runs.
                BOpen.Visibility = Visibility.Hidden;
                BRefresh.Visibility = Visibility.Hidden;
                BHome.Visibility = Visibility.Hidden;

                MainGrid.Children.Clear();
                var imageButton = new System.Windows.Controls.Image();
                imageButton.Source = new BitmapImage(new Uri("pack://application:,,,/UserControls;component/Icons/ok.png"));
                var buttonFinish = new Button()
                {
                    Margin = new Thickness(5),
                    ToolTip = "Завершити тестування",
                    Height = 50,
                    Width = 200,
                    Background = Brushes.Transparent,
                    Content = imageButton,
                };
                buttonFinish.Click += FinishTesting;
                Grid.SetRow(buttonFinish, 1);
                MainGrid.Children.Add(buttonFinish);
                // The control works on blank copies with every IsRight false, so the user's marks
                // never touch the key in Questions.
                var testingControl = new Controls.UserControls.QuestionsTestingControl()
                {
                    Questions = MakeAnswersFalse(Questions),
                    CanBack = testing.Test.CanBack,
                    PartiallyCorrect = testing.Test.PartiallyCorrect,
                    TimeCoeficient = testing.Test.TimeCoeficient,
                    Time = testing.Test.Time * testing.Test.TimeCoeficient,
                    Theme = testing.Test.Text,
                    FinishButton = buttonFinish
                };
                Grid.SetRow(testingControl, 0);
                MainGrid.Children.Add(testingControl);
                testingControl.StartClick(null, null);
                testingControl.Start();
            }
            else
            {
                MessageBox.Show("Виберіть тестуваня.", "Попередження", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void FinishTesting(object sender, RoutedEventArgs e)
        {
            MessageBoxResult confirmation;
            // The timer raises this with OriginalSource set to "timer", and then the test ends
            // without asking. A click asks for confirmation, with No as the default; if the timer
            // has ended the test while the box was open, its button is gone and Yes does nothing.
            if (e.OriginalSource as string != "timer")
                confirmation = MessageBox.Show("Ви впевнені, що хочете завершити тестування?", "Підтвердження завершення тестування", MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation, MessageBoxResult.No);
            else
                confirmation = MessageBoxResult.Yes;
            if (confirmation == MessageBoxResult.Yes && MainGrid.Children.Contains(sender as UIElement))
            {
                // Stays 0 if no question control is found among the grid's children.
                double grade = 0;
                foreach (var child in MainGrid.Children)
                {
                    if (child is Controls.UserControls.QuestionsTestingControl)
                    {
                        var questionsControl = child as Controls.UserControls.QuestionsTestingControl;
                        // The grid holds only one question control, because BeginTestClick clears
                        // the grid before adding it.
                        grade = CheckQuestions(questionsControl.Questions);
                    }
                }
                MainGrid.Children.Clear();
                var resultsControl = new Controls.UserControls.ResultsControl();
                resultsControl.Theme = testing.Test.Text;
                resultsControl.Min = testing.Test.Min;
                resultsControl.Max = testing.Test.Max;
                resultsControl.Result = grade;
                MainGrid.Children.Add(resultsControl);
            }
        }

        private double CheckQuestions(ObservableCollection<Question> answeredQuestions)
        {
            // Pairs the user's i-th question with the key's i-th, which holds because
            // MakeAnswersFalse keeps the drawn order. Each pair scores between 0 and 1, and the
            // scores are summed.
            var score = answeredQuestions.Select((t, i) => CheckAnswers(Questions[i].Answers, t.Answers, testing.Test.PartiallyCorrect, testing.Test.Penalty)).Sum();
            // The fraction of a perfect score is mapped linearly onto Min..Max. For example, a sum
            // of 7.5 over 10 questions with Min 2 and Max 6 gives 0.75 × 4 + 2 = 5.
            double grade = score / testing.Test.QuestionQuantity;
            grade *= (testing.Test.Max - testing.Test.Min);
            grade += testing.Test.Min;
            return grade;
        }

        /// <summary>
        /// Scores one question by comparing answers at the same index. rightResult counts the key's
        /// right answers, chosenResult counts the user's marks, and trueResult counts the marks
        /// that are right. penaltyResult counts wrong marks only when penalty is on.
        /// </summary>
        private double CheckAnswers(ObservableCollection<Answer> answers, ObservableCollection<Answer> answeredAnswers, bool partiallyCorrect, bool penalty)
        {
            int rightResult = 0;
            int chosenResult = 0;
            int trueResult = 0;
            int penaltyResult = 0;
            for (int i = 0; i < answeredAnswers.Count; i++)
            {
                if (answeredAnswers[i].IsRight == true)
                    chosenResult++;
                if (answeredAnswers[i].IsRight != answers[i].IsRight && answeredAnswers[i].IsRight == true)
                {
                    if (penalty == true)
                        penaltyResult++;
                }
                if (answers[i].IsRight == true)
                {
                    rightResult++;
                    if (answeredAnswers[i].IsRight == answers[i].IsRight && answeredAnswers[i].IsRight == true)
                        trueResult++;
                }
            }
            // With penalty on, each wrong mark cancels one right mark. For example, key {A, C}
            // with marks A, B, C gives 2 - 1 = 1.
            if (penalty == true)
                trueResult -= penaltyResult;
            // Without penalty, wrong marks cost only when more boxes are marked than there are
            // right answers. chosenResult minus trueResult is then the number of wrong marks, so
            // the same A, B, C example also gives 1.
            if (chosenResult > rightResult && penalty == false)
                trueResult -= (chosenResult - trueResult);
            if (trueResult < 0)
                trueResult = 0;
            // The value is clamped at 0 first. Integer division then yields 1 only when every
            // right answer was found, and 0 otherwise. The partial form returns the fraction, such
            // as 0.5 for one right mark out of two.
            if (partiallyCorrect == false)
                return (trueResult / rightResult);
            else
                return ((double)trueResult / rightResult);
        }

        /// <summary>
        /// Draws quantity distinct questions at random from a copy, so the source list keeps them
        /// for the next run.
        /// </summary>
        private ObservableCollection<Question> GenerateQuestions(ObservableCollection<Question> questionsSource, int quantity)
        {
            if (questionsSource.Count >= quantity)
            {
                // The copy lets RemoveAt draw without repetition. The Question objects themselves
                // are shared, so reassigning their Answers below changes the test's own questions.
                questionsSource = new ObservableCollection<Question>(questionsSource);
                ObservableCollection<Question> randomQuestions = new ObservableCollection<Question>();
                int s;
                Question q;
                for (int i = 0; i < quantity; i++)
                {
                    // Picks from the questions still left. For example, 5 questions with a
                    // quantity of 3 draws from 5, then 4, then 3 remaining. A quantity of 0
                    // returns an empty collection.
                    s = rand.Next(questionsSource.Count);
                    q = questionsSource[s];
                    q.Answers = RandomizeAnswers(q.Answers);
                    randomQuestions.Add(q);
                    questionsSource.RemoveAt(s);
                }
                return randomQuestions;
            }
            else
                return null;
        }

        /// <summary>
        /// Moves every answer into a new collection in random order and leaves the source empty.
        /// Callers must therefore store the returned collection, as GenerateQuestions does.
        /// </summary>
        private ObservableCollection<Answer> RandomizeAnswers(ObservableCollection<Answer> answersSource)
        {
            ObservableCollection<Answer> randomAnswers = new ObservableCollection<Answer>();
            int s;
            // The count is read once at the start. Each pass picks among the answers still left,
            // so every answer is taken exactly once.
            for (int i = answersSource.Count; i > 0; i--)
            {
                s = rand.Next(answersSource.Count);
                randomAnswers.Add(answersSource[s]);
                answersSource.RemoveAt(s);
            }
            return randomAnswers;
        }

        /// <summary>
        /// Builds new Question and Answer objects that copy only Text and Type, with IsRight false.
        /// Order is preserved at both levels so the copies line up with the key by index.
        /// </summary>
        private ObservableCollection<Question> MakeAnswersFalse(ObservableCollection<Question> questionsSource)
        {
            ObservableCollection<Question> result = new ObservableCollection<Question>();
            foreach(var r in questionsSource)
            {
                result.Add(new Question()
                {
                    Text = r.Text,
                    Type = r.Type,
                    Answers = new ObservableCollection<Answer>(),
                });
                foreach(var a in r.Answers)
                {
                    result.Last().Answers.Add(new Answer()
                    {
                        Text = a.Text,
                        Type = a.Type,
                        IsRight = false,
                    });
                }
            }
            return result;
        }

        private void BClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just this window.
            Application.Current.Shutdown();
        }

        private void BMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, which this handler guarantees.
            DragMove();
        }
    }
}
