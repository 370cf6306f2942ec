using System;
using System.Collections.ObjectModel;

namespace UserControls
{
    /// <summary>
    /// A test file (.tdb): the test's settings and its pool of questions.
    /// </summary>
    [Serializable]
    public class Testing
    {
        public Test Test { get; set; }
        public ObservableCollection<Question> Questions { get; set; }
    }
}
