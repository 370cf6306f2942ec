/*
 * Fills the pre-start summary labels from a Test each time the Test property is set, and the
 * fields shown never change otherwise.
 */
using System;
using System.Windows.Controls;
using UserControls;

namespace Controls.UserControls
{
    /// <summary>
    /// Describes a test before it starts.
    /// </summary>
    public partial class TestTestingControl : UserControl
    {
        private Test test;

        public TestTestingControl()
        {
            InitializeComponent();
        }

        public Test Test
        {
            get { return test; }
            set
            {
                test = value;
                // The setter reads value straight away, so a null Test is not accepted.
                ThemeText.Text = value.Text;
                QuantityText.Text = string.Format("Кількість питань: {0}", value.QuestionQuantity);
                // The limit is Time * TimeCoeficient seconds; for example, Time 30 and
                // TimeCoeficient 60 give 1800 seconds, shown as 00:30:00.
                TimeText.Text = string.Format("Час на тестування: {0}", TimeSpan.FromSeconds(value.Time * value.TimeCoeficient));
                ScaleText.Text = string.Format("Оцінювання за шкалою від {0} до {1}", value.Min, value.Max);
            }
        }
    }
}
