/*
 * Lets the user view, edit and test the stored settings: a serial port and its line parameters,
 * four SQL Server connection strings and the current machine. When init runs, it fills the port
 * list from Utils.BuildPortNameHash, reads each value back through Utils.getSetting and selects
 * the matching combo box items. The machine list comes from a query on the main window's proConn.
 * The save handler writes the fields back through Utils.UpdateSetting, storing the port's Tag and
 * the machine's id rather than their display text. The test buttons open a database connection or
 * the serial port once and report the result in a message box, without changing any stored value.
 */
namespace WpfApplication19
{
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.IO.Ports;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Data.SqlClient;

    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        /// <summary>
        /// The main window, captured in init. initMachineList reads its proConn, so init must set
        /// it first.
        /// </summary>
        MainWindow _win;
        /// <summary>
        /// Machine id read from the currentMachine setting, used only to preselect the matching
        /// entry when the machine list is filled.
        /// </summary>
        int _currentMachine;

        public Settings()
        {
            InitializeComponent();
        }

        private void init(Object sender, RoutedEventArgs e)
        {
            _win = (MainWindow) Application.Current.MainWindow;

            // Placeholder listed first with Tag "None". It is selected when the stored machinePort
            // is "None", and saving while it is selected stores "None".
            ComboBoxItem defItem = new ComboBoxItem();
            defItem.Tag = "None";
            defItem.Content = "Select COM Port";
            COMPorts.Items.Add(defItem);

            // Only ports whose device is found in the registry get an entry, keyed by port name.
            // For example, COM3 with friendly name "USB Serial Device (COM3)" is shown as "Port
            // COM3 USB Serial Device (COM3)".
            Dictionary<string, string> portnames = Utils.BuildPortNameHash(SerialPort.GetPortNames());
            foreach (var port in portnames)
            {
                defItem = new ComboBoxItem();
                defItem.Tag = port.Key;
                defItem.Content = "Port " + port.Key + " " + port.Value;
                COMPorts.Items.Add(defItem);
            }

            // Matches on Tag, the bare port name that save_Click stores. The setting is read again
            // on every pass, and if several items matched, the last one would win.
            foreach (ComboBoxItem item in COMPorts.Items)
            {
                if (item.Tag.ToString() == Utils.getSetting("machinePort")) {
                    COMPorts.SelectedItem = item;
                }
            }
            // getSetting throws on a key that is absent from appSettings, so every key read here
            // must already exist in the config file.
            configDbCs.Text = Utils.getSetting("configDbCS");
            masterDbCs.Text = Utils.getSetting("masterDbCS");
            transDbCs.Text = Utils.getSetting("tranDbCS");
            productionDbCS.Text = Utils.getSetting("productionDbCS");

            // Must be set before initMachineList runs, since that method compares each machine id
            // against it. A non-numeric setting throws FormatException here.
            _currentMachine = Convert.ToInt32( Utils.getSetting("currentMachine"));

            // These boxes are matched on their displayed Content, the same text that save_Click
            // stores through each box's Text.
            setSelectBox(Utils.getSetting("baudRate"), baudRate);
            setSelectBox(Utils.getSetting("dataBits"), dataBits);
            setSelectBox(Utils.getSetting("stopBits"), stopBits);
            setSelectBox(Utils.getSetting("parity"), parity);

            initMachineList();
        }

        void initMachineList()
        {
            // Without multiple active result sets, proConn can't run another command while this
            // reader is open, hence the Close at the end. Each row supplies the id and name
            // columns.
            SqlDataReader reader = Utils.Query(_win.proConn, "select * from machines");
            while (reader.Read())
            {
                // The id stays an int in Tag so that save_Click can store it with ToString and
                // init can read it back with Convert.ToInt32.
                int _id = Convert.ToInt32(reader["id"]);
                ComboBoxItem ci = new ComboBoxItem
                {
                    Tag = _id,
                    Content = reader["name"].ToString()
                };
                MachineCB.Items.Add(ci);
                if (_id == _currentMachine)
                {
                    MachineCB.SelectedItem = ci;
                }
            }
            reader.Close();
        }

        /// <summary>
        /// Selects the item whose Content text equals v exactly, compared case-sensitively. With no
        /// match, the current selection is left as it was. Every item must be a ComboBoxItem, or
        /// the foreach cast throws.
        /// </summary>
        private static void setSelectBox(String v, ComboBox cb)
        {
            foreach (ComboBoxItem item in cb.Items)
            {
                if (item.Content.ToString() == v)
                {
                    cb.SelectedItem = item;
                }
            }
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, machinePort keeps its stored value. Otherwise the Tag written
            // is the bare port name, such as COM3.
            ComboBoxItem item = (ComboBoxItem)COMPorts.SelectedItem;

            if (item != null) { 
                Utils.UpdateSetting("machinePort", item.Tag.ToString());
            }

            // Each UpdateSetting call reopens and saves the config file, so this handler writes
            // the file once per setting.
            Utils.UpdateSetting("configDbCS", configDbCs.Text);
            Utils.UpdateSetting("masterDbCS", masterDbCs.Text);
            Utils.UpdateSetting("tranDbCS", transDbCs.Text);
            Utils.UpdateSetting("productionDbCS", productionDbCS.Text);
            // ComboBox.Text gives the selected item's displayed text, which init later matches
            // through setSelectBox.
            Utils.UpdateSetting("baudRate", baudRate.Text);
            Utils.UpdateSetting("dataBits", dataBits.Text);
            Utils.UpdateSetting("stopBits", stopBits.Text);
            Utils.UpdateSetting("parity", parity.Text);

            // Using as together with the null check means an empty selection leaves currentMachine
            // unchanged.
            ComboBoxItem selectedMachine = MachineCB.SelectedItem as ComboBoxItem;
            if (selectedMachine != null)
            {
                Utils.UpdateSetting("currentMachine", selectedMachine.Tag.ToString());
            }

        }

        

        private void testConnection_Click(object sender, RoutedEventArgs e)
        {
            connectDB();
        }

        /// <summary>
        /// Shared by every port test, so its properties carry over between clicks. portTest_Click
        /// opens it and closes it again within the same call.
        /// </summary>
        SerialPort comport = new SerialPort();
        private void connectDB()
        {
            
                
            
        }
        private void testConfig_Click(object sender, RoutedEventArgs e)
        {
            testConnection(configDbCs.Text);
        }

        /// <summary>
        /// The using block closes the connection after the test. A failed open or a malformed or
        /// empty connection string is turned into a message here.
        /// </summary>
        private void testConnection(String cs)
        {
            using (SqlConnection con = new SqlConnection())
            {
                try
                {
                    con.ConnectionString = cs;
                    // The success message is reached only if Open did not throw. The connection
                    // serves only as a probe and is disposed right after.
                    con.Open();
                    
                    MessageBox.Show("Connectoin Success!!");
                 }
                catch (SqlException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                catch (InvalidOperationException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void testMaster_Click(object sender, RoutedEventArgs e)
        {
            testConnection(masterDbCs.Text);
        }

        private void testTrans_Click(object sender, RoutedEventArgs e)
        {
            testConnection(transDbCs.Text);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// No selected port, or an empty setting box, shows the fail message.
        /// </summary>
        private void portTest_Click(object sender, RoutedEventArgs e)
        {
            bool isError = false;
            ComboBoxItem item = (ComboBoxItem) COMPorts.SelectedItem;
            if (item == null)
            {
                MessageBox.Show("Open Port Fail");
                return;
            }
            // Choosing the placeholder sets PortName to "None". Open rejects that name with
            // ArgumentException, so this case also ends in the fail message.
            comport.PortName = item.Tag.ToString();

            // Logs the port's values before this test's settings are applied. On the first click
            // these are the SerialPort defaults (9600, 8, One, None); after that they are the
            // previous click's values.
            Console.WriteLine("br : {0}", comport.BaudRate);
            Console.WriteLine("dbit: {0}", comport.DataBits);
            Console.WriteLine("stb: {0}", comport.StopBits);
            Console.WriteLine("par: {0}", comport.Parity);

            try
            {
                // Parsing uses each box's displayed text. "9600" and "8" parse directly, and
                // Enum.Parse accepts names such as "One" or "Even" as well as numeric text such as
                // "1".
                comport.BaudRate = Int32.Parse(baudRate.Text);
                comport.DataBits = Int32.Parse(dataBits.Text);
                comport.StopBits = (StopBits)Enum.Parse(typeof(StopBits), stopBits.Text);
                comport.Parity = (Parity)Enum.Parse(typeof(Parity), parity.Text);

                // The port is opened only to prove that it can be, then closed at once.
                comport.Open();
                comport.Close();

                MessageBox.Show("Open Port Success");
            }
            catch (UnauthorizedAccessException)
            {
                // Raised when access to the port is denied, for example because another process
                // already has it open.
                isError = true;
            }
            catch (IOException)
            {
                isError = true;
            }
            catch (ArgumentException)
            {
                // Out-of-range values, such as a baud rate of 0 or 9 data bits, make the setters
                // throw ArgumentOutOfRangeException, which is caught here as ArgumentException.
                isError = true;
            }
            catch (FormatException)
            {
                isError = true;
            }

            // Exception types not listed above are not caught and propagate out of the handler.
            if (isError)
            {
                MessageBox.Show("Open Port Fail");
            }

        }

        private void testPro_Click(object sender, RoutedEventArgs e)
        {
            testConnection(productionDbCS.Text);
        }
    }
}
