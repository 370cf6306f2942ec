using System;
using System.Collections.ObjectModel;

namespace UserControls
{
    /// <summary>
    /// Whether a question has one right answer or several.
    /// </summary>
    public enum QuestionType
    {
        OneAnswer,
        SeveralAnswers
    }

    [Serializable]
    public class Question
    {
        public string Text { get; set; }
        public QuestionType Type { get; set; }
        public ObservableCollection<Answer> Answers { get; set; }
    }
}
