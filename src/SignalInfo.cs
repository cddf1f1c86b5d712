using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Directory entry for one signal in a .cd file; it locates the signal's data in the matching
    /// .cg file.
    /// </summary>
    public class SignalInfo
    {
        private string m_signalName;
        private string m_description;
        private ChromType m_signalType;
        private long m_signalDataOffset;
        private int m_numDataPoints;
        private XSamplingType m_xSamplingType;
        private SignalPointValueFormat[] m_pointDataFormat;

        /// <summary>
        /// The int arguments are cast to enums without range checks. The format list is copied, so
        /// later changes to the caller's list do not affect this object.
        /// </summary>
        internal SignalInfo(string signalName, string description, int signalType, long offset,
            int numDataPoints, int samplingType,
            List<SignalPointValueFormat> pointDataFormats)
        {
            m_signalName = signalName;
            m_description = description;
            m_signalType = (ChromType)signalType;
            m_signalDataOffset = offset;
            m_numDataPoints = numDataPoints;
            m_xSamplingType = (XSamplingType)samplingType;
            // PointValueFormats returns this same array, so a caller that changes it changes this
            // signal.
            m_pointDataFormat = pointDataFormats.ToArray();
        }

        /// <summary>
        /// Gets the signal name.
        /// </summary>
        public string SignalName { get { return m_signalName; } }

        /// <summary>
        /// Gets the offset of the actual signal data in the .cg file.
        /// </summary>
        public long SignalDataOffset { get { return m_signalDataOffset; } }

        /// <summary>
        /// Gets the signal description.
        /// </summary>
        public string Description { get { return m_description; } }

        /// <summary>
        /// Gets the type of chromatogram represented by this signal.
        /// </summary>
        public ChromType SignalType { get { return m_signalType; } }

        /// <summary>
        /// Gets the number of data points of the signal chromatogram.
        /// </summary>
        public int NumDataPoints { get { return m_numDataPoints; } }

        /// <summary>
        /// Gets the sampling type for the X values of the signal chromatogram.
        /// </summary>
        public XSamplingType XSamplingType { get { return m_xSamplingType; } }

        /// <summary>
        /// Gets the number of SignalPointValueFormat objects for this signal.
        /// </summary>
        public int NumPointValueFormats { get { return m_pointDataFormat.Length; } }

        /// <summary>
        /// Returns the array of all the SignalPointValueFormat objects, one for each
        /// data point within the signal.
        /// </summary>
        public SignalPointValueFormat[] PointValueFormats { get { return m_pointDataFormat; } }

        /// <summary>
        /// Gets a SignalPointValueFormat obbject defining the format of the data at the specified
        /// point ID within the signal.
        /// </summary>
        /// <param name="pointId"></param>
        /// <returns></returns>
        public SignalPointValueFormat GetPointValueFormat(int pointId)
        {
            // pointId is used as an array index, so it is assumed to equal the position in the
            // list; an out-of-range id throws.
            return m_pointDataFormat[pointId];
        }
    }
}
