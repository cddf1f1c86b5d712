using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Describes how one value of a signal point is stored; the scale factor and scheme say how the
    /// stored value was transformed.
    /// </summary>
    public class SignalPointValueFormat
    {
        private int m_pointId;
        private DataValueType m_pointValueType;
        private double m_scaleFactor;
        private DataFileValueDataType m_dataType;
        private PointValueStorageScheme m_storageScheme;

        #region Internal use only

        internal SignalPointValueFormat(int pointId, int pointValueType, double scaleFactor,
            int dataType, int storageScheme)
        {
            m_pointId = pointId;
            m_pointValueType = (DataValueType)pointValueType;
            m_scaleFactor = scaleFactor;
            m_dataType = (DataFileValueDataType)dataType;
            m_storageScheme = (PointValueStorageScheme)storageScheme;
        }

        /// <summary>
        /// Field order must match the file exactly: id, value type, an optional string, scale, data
        /// type, then storage scheme.
        /// </summary>
        internal SignalPointValueFormat(BinaryReader br)
        {
            m_pointId = br.ReadInt32();

            int intValue = br.ReadInt32();
            m_pointValueType = (DataValueType)intValue;
            // Only the Unknown value type carries an extra string; skipping it keeps the stream
            // aligned for the next field.
            if (m_pointValueType == DataValueType.Unknown)
            {
                br.ReadString(); // a string value is stored; this is not yet supported in UI; discard it here
            }

            m_scaleFactor = br.ReadDouble();

            intValue = br.ReadInt32();
            m_dataType = (DataFileValueDataType)intValue;

            intValue = br.ReadInt32();
            m_storageScheme = (PointValueStorageScheme)intValue;
        }

        #endregion

        /// <summary>
        /// Gets the integer that uniquely identifies the data point within the signal.
        /// The number of data points for the signal is recorded within the SignalInfo object
        /// holding this SignalPointValueFormat object.
        /// </summary>
        public int PointId { get { return m_pointId; } }

        /// <summary>
        /// Gets an enumeration specifying what type of value is stored for the data point in the data file. Typically,
        /// this value can be used when displaying the data in UI.
        /// </summary>
        public DataValueType PointValueType { get { return m_pointValueType; } }

        /// <summary>
        /// Gets the scale factor by which values are multiplied before being stored to file.
        /// </summary>
        public double ScaleFactor { get { return m_scaleFactor; } }

        /// <summary>
        /// Gets an enumeration specifying the data type of the data point value in the data file.
        /// </summary>
        public DataFileValueDataType DataType { get { return m_dataType; } }

        /// <summary>
        /// Gets an enumeration specifying how the data point value is modified before being stored to the data file.
        /// </summary>
        public PointValueStorageScheme StorageScheme { get { return m_storageScheme; } }
    }
}
