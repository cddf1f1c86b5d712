/*
 * Copies a device's non-MS data into a NonMSDataTree. ConvertDeviceSignals pairs the .cd directory
 * with the .cg data file and adds one chromatogram segment per signal. ConvertNonMSSpectrumData
 * pairs the .sd directory with the spectrum file and adds one tree point per spectrum value. Both
 * do nothing when the device's directory file is absent.
 */
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class SignalConverter
    {
        #region private fields

        private string m_sampleDataPath;
        private NonMSDataTree m_nonMsDataTree;

        #endregion private fields

        public SignalConverter(string sampleDataPath, NonMSDataTree nonMsDataTree)
        {
            m_sampleDataPath = sampleDataPath;
            m_nonMsDataTree = nonMsDataTree;
        }

        public void ConvertDeviceSignals(DeviceInfo deviceInfo)
        {
            string key = deviceInfo.Key;

            // Read returns false when there is no .cd file, and the .cg reader is opened only
            // after that, since its constructor throws on a missing file.
            using (SignalCDFileReader cdReader = new SignalCDFileReader(m_sampleDataPath, key))
            {
                if (cdReader.Read())
                {
                    // One point object is reused and mutated for every signal, so each
                    // AddChromSegment call sees the name and description set just before it.
                    NonMSDataPoint nonMSDataPoint = new NonMSDataPoint(deviceInfo.DeviceName, deviceInfo.OrdinalNumber);
                    using (SignalCGFileReader cgReader = new SignalCGFileReader(m_sampleDataPath, key))
                    {
                        foreach (string signalName in cdReader.GetSignalList())
                        {
                            SignalInfo signalInfo = cdReader.GetSignalByName(signalName);
                            nonMSDataPoint.SignalName = signalInfo.SignalName;
                            nonMSDataPoint.SignalDescription = signalInfo.Description;
                            double[] xdata;
                            float[] ydata;
                            // Both arrays are read with the signal's single point count, so they
                            // have equal lengths.
                            cgReader.ReadSignalChromatogram(signalInfo, out xdata, out ydata);

                            m_nonMsDataTree.AddChromSegment(nonMSDataPoint, xdata, ydata);
                        }
                    }
                }
            }

        }

        public void ConvertNonMSSpectrumData(DeviceInfo deviceInfo)
        {
            string key = deviceInfo.Key;

            using (SpectrumDirFileReader sdReader = new SpectrumDirFileReader(m_sampleDataPath, key))
            {
                if (sdReader.Read())
                {
                    // The header is passed to every ReadSpectrum call to decode each record.
                    SpectrumHeader shead = sdReader.Header;
                    NonMSDataPoint nonMSDataPoint = new NonMSDataPoint(deviceInfo.DeviceName, deviceInfo.OrdinalNumber);
                    using (SpectrumFileReader specReader = new SpectrumFileReader(m_sampleDataPath, key))
                    {
                        foreach (SpectrumRecord srec in sdReader.SpectrumRecords)
                        {
                            nonMSDataPoint.RetentionTime = srec.ScanTime;
                            // Name and description are cleared because spectrum points carry none,
                            // and the reused object may hold values from earlier use.
                            nonMSDataPoint.SignalName = null;
                            nonMSDataPoint.SignalDescription = null;
                            double[] xdata;
                            float[] ydata;
                            specReader.ReadSpectrum(shead, srec, out xdata, out ydata);

                            // ydata must be at least as long as xdata; each pair becomes a
                            // separate tree point sharing the record's scan time.
                            for (int i = 0; i < xdata.Length; i++)
                            {
                                nonMSDataPoint.Signal = xdata[i];
                                nonMSDataPoint.Intensity = ydata[i];
                                m_nonMsDataTree.AddDataPoint(nonMSDataPoint);
                            }
                        }
                    }
                }
            }
        }
    }
}
