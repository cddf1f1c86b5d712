/*
 * Reads the sample's AcqData/Devices.xml into a table of DeviceInfo keyed by device name plus
 * ordinal number. It also records whether any MS device or non-MS signal device was found. Two
 * static lists classify device types, and a type in neither list is still stored but sets no flag.
 * Read must run before the flags, the key lists or the lookup reflect the file. Every failure
 * inside Read, including a duplicate key, is rethrown as an ApplicationException naming the sample
 * path.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class DevicesXmlReader
    {
        /// <summary>
        /// MS instrument types; finding one sets MsDataPresent.
        /// </summary>
        static readonly List<DeviceType> s_msDevices = new List<DeviceType>();
        /// <summary>
        /// Detector types whose data is kept as signals; finding one sets NonMsSignalsPresent, and
        /// GetDetectorDeviceList returns only these.
        /// </summary>
        static readonly List<DeviceType> s_nonMsSignalDevices = new List<DeviceType>();

        static DevicesXmlReader()
        {
            s_msDevices.Add(DeviceType.IonTrap);
            s_msDevices.Add(DeviceType.Quadrupole);
            s_msDevices.Add(DeviceType.QuadrupoleTimeOfFlight);
            s_msDevices.Add(DeviceType.TandemQuadrupole);
            s_msDevices.Add(DeviceType.TimeOfFlight);

            s_nonMsSignalDevices.Add(DeviceType.AnalogDigitalConverter);
            s_nonMsSignalDevices.Add(DeviceType.ElectronCaptureDetector);
            s_nonMsSignalDevices.Add(DeviceType.EvaporativeLightScatteringDetector);
            s_nonMsSignalDevices.Add(DeviceType.FlameIonizationDetector);
            s_nonMsSignalDevices.Add(DeviceType.FluorescenceDetector);
            s_nonMsSignalDevices.Add(DeviceType.GCDetector);
            s_nonMsSignalDevices.Add(DeviceType.GenericDetector);
            s_nonMsSignalDevices.Add(DeviceType.MultiWavelengthDetector);
            s_nonMsSignalDevices.Add(DeviceType.RefractiveIndexDetector);
            s_nonMsSignalDevices.Add(DeviceType.ThermalConductivityDetector);
            s_nonMsSignalDevices.Add(DeviceType.VariableWavelengthDetector);
        }


        private string m_sampleDataPath;
        /// <summary>
        /// The key joins name and ordinal with no separator, so a device named Pump with ordinal 2
        /// has key Pump2.
        /// </summary>
        private Dictionary<string, DeviceInfo> m_deviceTable;
        private bool m_nonMsSignalsPresent;
        private bool m_msDataPresent;
        

        public DevicesXmlReader(string sampleDataPath)
        {
            m_sampleDataPath = sampleDataPath;
            m_deviceTable = new Dictionary<string, DeviceInfo>();
        }

        public bool NonMsSignalsPresent 
        { 
            get { return m_nonMsSignalsPresent; } 
        }
 
        public bool MsDataPresent
        {
            get { return m_msDataPresent; }
        }

        public void Read()
        {
            // Both flags are cleared first so they describe only this read.
            m_nonMsSignalsPresent = false;
            m_msDataPresent = false;

            try
            {
                string deviceInfoPath = Path.Combine(m_sampleDataPath, @"AcqData/Devices.xml");

                XmlDocument xdoc = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities referenced by
                // the file.
                xdoc.XmlResolver = null;
                xdoc.Load(deviceInfoPath);

                // Only direct Device children of the root element are read.
                XmlNodeList deviceNodes = xdoc.DocumentElement.SelectNodes("Device");
                foreach (XmlNode node in deviceNodes)
                {
                    // Int32.Parse throws on missing or non-numeric text; the catch below wraps
                    // that failure.
                    int deviceId = Int32.Parse(XmlUtil.GetAttributeText(node, "DeviceID"));
                    string deviceName = XmlUtil.GetElementText(node, "Name", true);
                    string modelNumber = XmlUtil.GetElementText(node, "ModelNumber", false);
                    int ordinalNumber = Int32.Parse(XmlUtil.GetElementText(node, "OrdinalNumber", true));
                    string serialNumber = XmlUtil.GetElementText(node, "SerialNumber", false);
                    int deviceType = Int32.Parse(XmlUtil.GetElementText(node, "Type", true));
                    int storedDataType = Int32.Parse(XmlUtil.GetElementText(node, "StoredDataType", true));

                    DeviceInfo devInfo = new DeviceInfo(deviceId, deviceName, ordinalNumber, 
                        modelNumber, serialNumber, deviceType, storedDataType);

                    // Dictionary.Add throws on a duplicate key, which ends the read, while devices
                    // added before it remain in the table.
                    m_deviceTable.Add(devInfo.Key, devInfo);

                    // The MS list is checked first, and a type found there is not checked against
                    // the detector list.
                    if (s_msDevices.Contains(devInfo.DeviceType))
                    {
                        m_msDataPresent = true;
                    }
                    else if (s_nonMsSignalDevices.Contains(devInfo.DeviceType))
                    {
                        m_nonMsSignalsPresent = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new ApplicationException("Failed to parse Devices.xml for sample " + m_sampleDataPath,
                    ex);
            }
        }

        public string[] GetDeviceList()
        {
            // Returns a new array each call, in the dictionary's enumeration order.
            List<string> devList = new List<string>(m_deviceTable.Keys);
            return devList.ToArray();
        }

        public string[] GetDetectorDeviceList()
        {
            // The total device count is only an upper bound for the number of detectors.
            List<string> detList = new List<string>(m_deviceTable.Count);
            foreach (DeviceInfo devinfo in m_deviceTable.Values)
            {
                if (s_nonMsSignalDevices.Contains(devinfo.DeviceType))
                {
                    detList.Add(devinfo.Key);
                }
            }
            return detList.ToArray();
        }

        /// <summary>
        /// Gets the DeviceInfo object identified by the specified name plus ordinal number.
        /// Returns null if the specified code is not recognized.
        /// </summary>
        /// <param name="nameOrdinalNumber"></param>
        /// <returns></returns>
        public DeviceInfo GetDeviceByNameAndOrdinalNumber(string nameOrdinalNumber)
        {
            DeviceInfo devinfo = null;
            // A null key makes ContainsKey throw ArgumentNullException instead of returning null.
            if (m_deviceTable.ContainsKey(nameOrdinalNumber))
            {
                devinfo = m_deviceTable[nameOrdinalNumber];
            }
            return devinfo;
        }

    }
}
