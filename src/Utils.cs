/*
 * Shared static helpers for labelling serial ports from the registry, reading and writing
 * appSettings in the executable's configuration file, and opening SQL Server and SQL Server
 * Compact connections and readers. Settings relies on BuildPortNameHash to label ports and on
 * getSetting and UpdateSetting to load and save its fields. The connection helpers look up their
 * connection string by key through getSetting and return an already opened connection. Query
 * returns an open reader. The caller owns both the connection and the reader and must close them.
 */
using Microsoft.Win32;
using System.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Data.SqlServerCe;

namespace WpfApplication19 {
    class Utils {
        /// <summary>
        /// Maps each requested port name to a display name. Requested ports with no device found
        /// under the enumeration key are simply absent from the result.
        /// </summary>
        public static Dictionary<string, string> BuildPortNameHash(string[] portsToMap)
        {
            Dictionary<string, string> tmpHash = new Dictionary<string, string>();
            MineRegistryForPortName("SYSTEM\\CurrentControlSet\\Enum", tmpHash, portsToMap);
            return tmpHash;
        }

        /// <summary>
        /// Depth-first walk of the registry below startKeyPath. A key with a "Device Parameters"
        /// subkey is treated as a device and its children are not visited; otherwise each subkey is
        /// searched in turn.
        /// </summary>
        static void MineRegistryForPortName(string startKeyPath, Dictionary<string, string> targetMap, string[] portsToMap)
        {
            // Stops the walk once the map holds as many entries as ports were asked for.
            if (targetMap.Count >= portsToMap.Length)
                return;
            using (RegistryKey localKey = Registry.LocalMachine)
            {
                // Any failure in this branch, such as a missing subkey leaving currentKey null, is
                // swallowed. Only this branch is skipped, and its siblings are still searched.
                try
                {
                    using (RegistryKey currentKey = localKey.OpenSubKey(startKeyPath))
                    {
                        string[] nextKeyNames = currentKey.GetSubKeyNames();
                        // The root path is excluded from being treated as a device.
                        if (nextKeyNames.Contains("Device Parameters") && startKeyPath != "SYSTEM\\CurrentControlSet\\Enum")
                        //bottom of this branch
                        {
                            var portName = Registry.GetValue("HKEY_LOCAL_MACHINE\\" + startKeyPath + "\\Device Parameters", "PortName", null);
                            // A device whose PortName isn't one of the requested ports ends this
                            // branch without descending further.
                            if (portName == null || !portsToMap.Contains(portName.ToString()))
                                return;
                            // For PortName COM3, a FriendlyName of "USB Serial (COM3)" is kept as
                            // is, "USB Serial" becomes "USB Serial (COM3)", and a missing value
                            // gives "N/A (COM3)".
                            var friendlyName = Registry.GetValue("HKEY_LOCAL_MACHINE\\" + startKeyPath, "FriendlyName", null);
                            string tmpName = "N/A";
                            if (friendlyName != null)
                                tmpName = friendlyName.ToString();
                            if (!tmpName.Contains(portName.ToString()))
                                tmpName = string.Format("{0} ({1})", tmpName, portName);
                            // Indexer assignment overwrites, so a port found under two device keys
                            // keeps the name from the last one visited.
                            targetMap[portName.ToString()] = tmpName;
                        }
                        else
                            foreach (string subKeyName in nextKeyNames)
                                MineRegistryForPortName(startKeyPath + "\\" + subKeyName, targetMap, portsToMap);
                    }
                }
                catch (Exception)
                {
                } //well, we just won't add that port to the hash
            }

        }

        /// <summary>
        /// Adds the key if it is absent, otherwise overwrites its value. It then saves only the
        /// modified parts and refreshes the cached appSettings section, so
        /// ConfigurationManager.AppSettings sees the new value in this process.
        /// </summary>
        public static void UpdateSetting(String key, String value)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (configuration.AppSettings.Settings[key] == null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
            else
            {
                configuration.AppSettings.Settings[key].Value = value;
            }

            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static String getSetting(String key)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // For a key absent from appSettings the indexer returns null, so this line throws
            // NullReferenceException instead of returning null.
            return configuration.AppSettings.Settings[key].Value;
        }

        /// <summary>
        /// configType is an appSettings key holding a connection string, such as "productionDbCS".
        /// A failure to open propagates to the caller.
        /// </summary>
        public static SqlConnection createSqlConnection(String configType)
        {
            SqlConnection con = new SqlConnection();

            con.ConnectionString = getSetting(configType);
            con.Open();

            return con;
        }
        /// <summary>
        /// Same pattern as createSqlConnection, for SQL Server Compact.
        /// </summary>
        public static SqlCeConnection createSqlCeConnection(String configType)
        {
            SqlCeConnection con = new SqlCeConnection();

            con.ConnectionString = getSetting(configType);
            con.Open();

            return con;
        }


        /// <summary>
        /// Runs sql exactly as given and echoes it to the console. Without multiple active result
        /// sets, the connection can't run another command until the caller closes the returned
        /// reader.
        /// </summary>
        public static SqlDataReader Query(SqlConnection connection, String sql)
        {
            SqlCommand command = connection.CreateCommand();

            command.CommandText = sql;
            Console.WriteLine(sql);
            return command.ExecuteReader();
        }

        /// <summary>
        /// SQL Server Compact counterpart of the overload above, with the same ownership of the
        /// returned reader.
        /// </summary>
        public static SqlCeDataReader Query(SqlCeConnection connection, String sql)
        {
            SqlCeCommand command = connection.CreateCommand();

            command.CommandText = sql;
            Console.WriteLine(sql);
            return command.ExecuteReader();
        }
    }
}
