using System.Collections.ObjectModel;
using System.Windows.Controls;
using UserControls;

namespace Controls.UserControls
{
    /// <summary>
    /// The list of tests on the home screen.
    /// </summary>
    public partial class TestingsControl : UserControl
    {
        private ObservableCollection<Testing> testings;

        public TestingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tests shown. The list follows the very collection that was set, so clearing and
        /// refilling it updates the list.
        /// </summary>
        public ObservableCollection<Testing> Testings
        {
            get { return testings; }
            set
            {
                testings = value;
                TestingsList.ItemsSource = value;
            }
        }

        /// <summary>
        /// The test the user chose, or null when none is chosen.
        /// </summary>
        public Testing SelectedTesting
        {
            get { return TestingsList.SelectedItem as Testing; }
        }
    }
}
