using System;

namespace UserControls
{
    [Serializable]
    public class Answer
    {
        public string Text { get; set; }
        /// <summary>
        /// The type of the question the answer belongs to.
        /// </summary>
        public QuestionType Type { get; set; }
        /// <summary>
        /// In a test file, whether the answer is right; in the copy the user answers, whether it
        /// is marked.
        /// </summary>
        public bool? IsRight { get; set; }
    }
}
