using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Identity and type of one acquisition device as listed in Devices.xml.
    /// </summary>
    public class DeviceInfo
    {
        private int m_deviceId;
        private string m_deviceName;
        private int m_ordinalNumber;
        private string m_key;
        private string m_modelNumber;
        private string m_serialNumber;
        private DeviceType m_deviceType;
        private StoredDataType m_storedDataType;

        internal DeviceInfo(int deviceId, string deviceName, int ordinalNumber,
            string modelNumber, string serialNumber, int intDeviceType, int intStoredDataType)
        {
            m_deviceId = deviceId;
            m_deviceName = deviceName;
            m_ordinalNumber = ordinalNumber;
            // The key is the name with the ordinal number appended, for example a name "DAD" with
            // ordinal 1 gives "DAD1". The same key names the device's .cd, .cg and .sd files.
            m_key = deviceName + ordinalNumber;
            m_modelNumber = modelNumber;
            m_serialNumber = serialNumber;
            // The integers from the file are cast unchecked, so values with no matching enum
            // member are kept as they are.
            m_deviceType = (DeviceType)intDeviceType;
            m_storedDataType = (StoredDataType)intStoredDataType;
        }

        /// <summary>
        /// Gets an integer identifying the device.
        /// </summary>
        public int DeviceID { get { return m_deviceId; } }

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        public string DeviceName { get { return m_deviceName; } }
        
        /// <summary>
        /// Gets the instrument module number (used when more than one module has
        /// the same type, e.g. multiple spectrophotometer modules on an Agilent 1100 DAD.
        /// </summary>
        public int OrdinalNumber { get { return m_ordinalNumber; } }

        /// <summary>
        /// Gets the unique key (name plus ordinal number) of the device.
        /// </summary>
        public string Key { get { return m_key; } }

        /// <summary>
        /// Gets the model number of the device. May be null.
        /// </summary>
        public string ModelNumber { get { return m_modelNumber; } }

        /// <summary>
        /// Gets the serial number of the device.  May be null.
        /// </summary>
        public string SerialNumber { get { return m_serialNumber; } }

        /// <summary>
        /// Gets the type of this device.
        /// </summary>
        public DeviceType DeviceType { get { return m_deviceType; } }

        /// <summary>
        /// Gets the kind of data stored for this device.
        /// </summary>
        public StoredDataType StoredDataType { get { return m_storedDataType; } }
    }
}
