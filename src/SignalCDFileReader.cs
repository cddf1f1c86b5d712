/*
 * Reads the binary signal directory file AcqData/<device key>.cd, which lists each signal of a
 * device with its description, type, data offset, point count, sampling type and point formats.
 * Read fills a table of SignalInfo keyed by signal name, and GetSignalList and GetSignalByName
 * serve lookups from that table. The offsets point into the matching .cg file read by
 * SignalCGFileReader. Dispose clears the table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class SignalCDFileReader : IDisposable
    {
        /// <summary>
        /// Size in bytes of the fixed checksum block that follows the leading integer.
        /// </summary>
        internal const int MAXCHECKSUMBYTES = 64;

        private string m_deviceKey;
        private string m_deviceFile;
        /// <summary>
        /// Filled by Read, keyed by signal name.
        /// </summary>
        private Dictionary<string, SignalInfo> m_signalTable;

        public SignalCDFileReader(string sampleDirPath, string deviceKey)
        {
            m_deviceKey = deviceKey;
            m_deviceFile = Path.Combine(sampleDirPath, @"AcqData/" + deviceKey + ".cd");
            m_signalTable = new Dictionary<string, SignalInfo>();
        }

        /// <summary>
        /// Returns false without throwing when the file does not exist, and true once every signal
        /// entry has been parsed. A truncated file, bad data or a duplicate signal name surfaces as
        /// an ApplicationException carrying the file path.
        /// </summary>
        public bool Read()
        {
            bool result = false;

            try
            {
                if (File.Exists(m_deviceFile))
                {

                    // FileShare.Read lets other readers open the same file while it is being
                    // parsed.
                    using (FileStream fst = new FileStream(m_deviceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (BinaryReader br = new BinaryReader(fst))
                        {
                            // The leading integer, checksum block and two version numbers are read
                            // to move the stream to the signal count; none of them is checked.
                            br.ReadInt32();
                            byte[] chkSumBytes = br.ReadBytes(MAXCHECKSUMBYTES);

                            int lowerVersion = br.ReadInt32();
                            int upperVersion = br.ReadInt32();
                            int numSignals = br.ReadInt32();

                            for (int i = 0; i < numSignals; i++)
                            {
                                // BinaryReader.ReadString expects a length-prefixed string, so
                                // names and descriptions must be stored in that form.
                                string signalName = br.ReadString();
                                string description = br.ReadString();
                                int signalType = br.ReadInt32();
                                long offset = br.ReadInt64();
                                int dataPoints = br.ReadInt32();
                                int xSamplingType = br.ReadInt32();
                                int numPointFormats = br.ReadInt32();
                                // Each format entry consumes its own fields from the shared
                                // reader, so all of them must be read in file order before the
                                // next signal begins.
                                List<SignalPointValueFormat> pointFormats = new List<SignalPointValueFormat>(numPointFormats);
                                for (int j = 0; j < numPointFormats; j++)
                                {
                                    SignalPointValueFormat spvf = new SignalPointValueFormat(br);
                                    pointFormats.Add(spvf);
                                }
                                SignalInfo signalInfo = new SignalInfo(signalName, description, signalType,
                                    offset, dataPoints, xSamplingType, pointFormats);
                                // Dictionary.Add throws on a duplicate signal name, which aborts
                                // the whole read.
                                m_signalTable.Add(signalName, signalInfo);
                            }
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to parse signal directory file " + m_deviceFile, ex);
            }

            return result;
        }

        public string[] GetSignalList()
        {
            // Returns a new array each call, in the dictionary's enumeration order.
            List<string> sigList = new List<string>(m_signalTable.Keys);
            return sigList.ToArray();
        }

        public SignalInfo GetSignalByName(string signalName)
        {
            SignalInfo signalInfo = null;
            if (m_signalTable.ContainsKey(signalName))
            {
                signalInfo = m_signalTable[signalName];
            }
            return signalInfo;
        }


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }
        protected void Dispose(bool disposing)
        {
            // A second Dispose skips this block because the table is already null.
            if (disposing && m_signalTable != null)
            {
                // dispose managed resources
                m_signalTable.Clear();
                m_signalTable = null;
            }
        }

        #endregion
    }
}
