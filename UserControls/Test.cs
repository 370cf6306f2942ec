using System;

namespace UserControls
{
    /// <summary>
    /// The settings of a test. Time * TimeCoeficient is the time limit in seconds, and the grade
    /// is given on the Min..Max scale.
    /// </summary>
    [Serializable]
    public class Test
    {
        /// <summary>
        /// The theme of the test.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// How many questions are drawn for one run.
        /// </summary>
        public int QuestionQuantity { get; set; }
        public bool CanBack { get; set; }
        public bool PartiallyCorrect { get; set; }
        public bool Penalty { get; set; }
        public int Time { get; set; }
        public int TimeCoeficient { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
    }
}
