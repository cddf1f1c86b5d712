/*
 * Reads the spectrum directory file AcqData/<device key>.sd, which holds a SpectrumHeader followed
 * by as many SpectrumRecord entries as the header declares. Each entry is parsed in sequence from
 * the same reader. Header and SpectrumRecords are meant to be used only after Read returns true.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class SpectrumDirFileReader : IDisposable
    {
        private string m_deviceKey;
        private string m_deviceFile;
        private SpectrumHeader m_header;
        private List<SpectrumRecord> m_spectrumRecords;

        public SpectrumDirFileReader(string sampleDirPath, string deviceKey)
        {
            m_deviceKey = deviceKey;
            // Only the path is built here; the file is opened in Read.
            m_deviceFile = Path.Combine(sampleDirPath, @"AcqData/" + deviceKey + ".sd");
        }

        /// <summary>
        /// Returns false when the file is absent, leaving Header null and no records. Any parse
        /// failure is rethrown as an ApplicationException naming the path.
        /// </summary>
        public bool Read()
        {
            bool result = false;

            try
            {
                if (File.Exists(m_deviceFile))
                {

                    using (FileStream fst = new FileStream(m_deviceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (BinaryReader br = new BinaryReader(fst))
                        {
                            m_header = new SpectrumHeader(br);

                            int numRecs = m_header.NumScanRecords;
                            // The header's count both presizes the list and bounds the loop; a
                            // file shorter than that count ends in an EndOfStreamException, which
                            // the catch wraps.
                            m_spectrumRecords = new List<SpectrumRecord>(numRecs);
                            for (int i = 0; i < numRecs; i++)
                            {
                                m_spectrumRecords.Add(new SpectrumRecord(br));
                            }

                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to parse spectrum file " + m_deviceFile, ex);
            }

            return result;
        }

        internal  SpectrumHeader Header { get { return m_header; } }
        /// <summary>
        /// Builds a new array on every access; before a successful Read the list is null, so
        /// accessing this property then throws NullReferenceException.
        /// </summary>
        internal  SpectrumRecord[] SpectrumRecords { get { return m_spectrumRecords.ToArray(); } }
        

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
                if (m_spectrumRecords != null)
                {
                    // The null check lets Dispose run even when Read never filled the list.
                    m_spectrumRecords.Clear();
                    m_spectrumRecords = null;
                }
            }
        }

        #endregion
    }
}
