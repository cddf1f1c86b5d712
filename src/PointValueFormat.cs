/*
 * Describes how one kind of point value is stored, read from a fixed layout of two 32-bit
 * integers, a double scale factor and two more 32-bit integers. That layout is 4+4+8+4+4 = 24
 * bytes, matching SIZE_IN_BYTES.
 */
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    internal class PointValueFormat
    {
        /// <summary>
        /// Must equal the bytes that Read consumes, 24.
        /// </summary>
        internal const int SIZE_IN_BYTES    = 24;
        
        private int                 pointID;
        private int                 pointValueType;
        private double              scaleFactor;
        private int                 dataTypeCode;
        private int                 storageScheme;
        
        // derived:
        private DataFileValueDataType
                                    dataType;
        
        internal int PointID
        {
            get { return this.pointID; }
        }
        
        internal int PointValueType
        {
            get { return this.pointValueType; }
        }
        
        internal double ScaleFactor
        {
            get { return this.scaleFactor; }
        }
        
        internal int DataTypeCode
        {
            get { return this.dataTypeCode; }
        }
        
        internal DataFileValueDataType DataType
        {
            get { return this.dataType; }
        }
        
        internal int StorageScheme
        {
            get { return this.storageScheme; }
        }
        
        internal void Read(BinaryReader reader)
        {
            // Advances the reader by exactly 24 bytes, so descriptors stored back to back can be
            // read one after another.
            this.pointID            = reader.ReadInt32();
            this.pointValueType     = reader.ReadInt32();
            this.scaleFactor        = reader.ReadDouble();
            this.dataTypeCode       = reader.ReadInt32();
            this.storageScheme      = reader.ReadInt32();

            // Runs after all raw fields are read, because the derived type depends on
            // dataTypeCode.
            this.InitDerivedFields();
        }

        private void InitDerivedFields()
        {
            // A direct enum cast, so a code outside the defined DataFileValueDataType members is
            // kept as an unnamed value rather than rejected.
            this.dataType           = (DataFileValueDataType)this.dataTypeCode;
        }
    }
}
