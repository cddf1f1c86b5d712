/*
 * Reads signal chromatogram data from AcqData/<device key>.cg using the offset, point count and
 * point formats that SignalCDFileReader parsed into a SignalInfo. The file is opened in the
 * constructor and held open across ReadSignalChromatogram calls until Dispose closes it.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// This class supports reading of signal chromatograms, including those
    /// that are cycle-summed.
    /// </summary>
    public class SignalCGFileReader : IDisposable
    {
        private string m_deviceKey;
        private string m_deviceFile;
        private BinaryReader m_br;

        public SignalCGFileReader(string sampleDirPath, string deviceKey)
        {
            m_deviceKey = deviceKey;
            m_deviceFile = Path.Combine(sampleDirPath, @"AcqData/" + deviceKey + ".cg");
            // Opening here means a missing or locked file throws straight from the constructor,
            // without the wrapping used in ReadSignalChromatogram.
            m_br = new BinaryReader(new FileStream(m_deviceFile, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        public void ReadSignalChromatogram(SignalInfo signalInfo, out double[] xArray, out float[] yArray)
        {
            try
            {
                // Each call seeks to the signal's own offset, so signals can be read in any order.
                m_br.BaseStream.Position = signalInfo.SignalDataOffset;

                SignalPointValueFormat[] pvFormats = signalInfo.PointValueFormats;
                // Exactly two formats are required: the first describes X values, the second Y
                // values.
                if (pvFormats.Length != 2)
                {
                    throw new ApplicationException("Invalid point value format length: expected 2, got " + pvFormats.Length);
                }

                XSamplingType sampleType = signalInfo.XSamplingType;
                // Only TimeInterval sampling is accepted; any other type is rejected before
                // reading.
                if (sampleType != XSamplingType.TimeInterval)
                {
                    throw new ApplicationException("Unsupported XSamplingType: " + sampleType.ToString());
                }

                xArray = XYDataReader.ReadXArray(m_br, signalInfo.NumDataPoints, pvFormats[0]);
                yArray = XYDataReader.ReadYArray(m_br, signalInfo.NumDataPoints, pvFormats[1]);
            }
            catch (Exception ex)
            {
                // The two validation exceptions above are also caught here and end up as the inner
                // exception.
                throw new ApplicationException("Failed to read signal data from file " + m_deviceFile,
                    ex);
            }

        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose managed resources
                m_br.Close();
                m_br = null;
            }
        }

        #endregion
    }
}
