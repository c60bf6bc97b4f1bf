namespace WpfApplication19
{
    using System;
    using System.Windows;
    using System.Data.SqlClient;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The production database connection, open while the window lives. Settings reads the
        /// machines table through it.
        /// </summary>
        public SqlConnection proConn;

        public MainWindow()
        {
            InitializeComponent();
            proConn = Utils.createSqlConnection("productionDbCS");
        }

        private void settingsButton_Click(object sender, RoutedEventArgs e)
        {
            Settings settings = new Settings();
            settings.Owner = this;
            settings.ShowDialog();
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            proConn.Close();
        }
    }
}
