using System;
using System.Windows.Controls;

namespace Controls.UserControls
{
    /// <summary>
    /// Shows the grade of a finished test on the test's Min..Max scale.
    /// </summary>
    public partial class ResultsControl : UserControl
    {
        private int min;
        private int max;
        private double result;

        public ResultsControl()
        {
            InitializeComponent();
        }

        public string Theme
        {
            get { return ThemeText.Text; }
            set { ThemeText.Text = value; }
        }

        public int Min
        {
            get { return min; }
            set
            {
                min = value;
                ShowScale();
            }
        }

        public int Max
        {
            get { return max; }
            set
            {
                max = value;
                ShowScale();
            }
        }

        /// <summary>
        /// The grade, already on the Min..Max scale; it is shown rounded to two decimals.
        /// </summary>
        public double Result
        {
            get { return result; }
            set
            {
                result = value;
                ResultText.Text = Math.Round(value, 2).ToString();
            }
        }

        private void ShowScale()
        {
            ScaleText.Text = string.Format("за шкалою від {0} до {1}", min, max);
        }
    }
}
