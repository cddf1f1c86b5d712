/*
 * Parses the fixed header at the reader's current position, field by field in file order, and
 * exposes each value read-only. The constructor leaves the reader just past the two point formats.
 * It throws when the file declares anything but one spectrum format or two values per point. The X
 * and Y formats it keeps are what SpectrumFileReader passes to XYDataReader when decoding points.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	internal class SpectrumHeader
	{
		/// <summary>
		/// Length of the checksum block, which is kept as raw bytes and not checked here.
		/// </summary>
		private const int NUM_CHECKSUM_BYTES = 64;

		private FileType m_fileType;
		private byte [] m_checkSum;
		private int m_fileVersion;
		private int m_deviceId;
		private long m_offset;
		private int m_numScanRecords;
		private double m_measuredMinX;
		private double m_measuredMaxX;
		private int m_numSpectrumFormats;
		private int m_spectrumId;
		private XSamplingType m_samplingType;
		private SignalPointValueFormat m_xPointValueFormat;
		private SignalPointValueFormat m_yPointValueFormat;

		public SpectrumHeader(BinaryReader br)
		{
			m_fileType = (FileType)br.ReadInt32();
			m_checkSum = br.ReadBytes(NUM_CHECKSUM_BYTES);
			m_fileVersion = br.ReadInt32();
			m_deviceId = br.ReadInt32();
			// This offset is stored as four bytes in the file and widened to long here.
			m_offset = br.ReadInt32();
			m_numScanRecords = br.ReadInt32();
			m_measuredMinX = br.ReadDouble();
			m_measuredMaxX = br.ReadDouble();
			m_numSpectrumFormats = br.ReadInt32();
			// Only single-format files are accepted, matching the format ID of 1 that each
			// SpectrumRecord must carry.
			if(m_numSpectrumFormats != 1)
			{
				throw new ApplicationException(
					"Invalid number of spectrum formats: expected 1, got " + 
					m_numSpectrumFormats);
			}
			m_spectrumId = br.ReadInt32();
			m_samplingType = (XSamplingType)br.ReadInt32();
			int numValuesPerPoint = br.ReadInt32();
			// Each point has one X and one Y value, so exactly two formats follow.
			if(numValuesPerPoint != 2)
			{
				throw new ApplicationException(
					"Invalid number of values per data point: expected 2, got " +
					numValuesPerPoint);
			}
			// The X format comes first, then Y; each SignalPointValueFormat reads its own bytes
			// from the same reader.
			m_xPointValueFormat = new SignalPointValueFormat(br);
			m_yPointValueFormat = new SignalPointValueFormat(br);
		}

		public FileType FileType
		{
			get { return m_fileType; }
		}
  
		public byte[] CheckSum
		{
			get { return m_checkSum; }
		}

		public int FileVersion
		{
			get { return m_fileVersion; }
		}

		public int DeviceId
		{
			get { return m_deviceId; }
		}
 
		public long Offset
		{
			get { return m_offset; }
		}
   
		public int NumScanRecords
		{
			get { return m_numScanRecords; }
		}
    
		public double MeasuredMinX
		{
			get { return m_measuredMinX; }
		}
    
		public double MeasuredMaxX
		{
			get { return m_measuredMaxX; }
		}
 
		public int NumSpectrumFormats
		{
			get { return m_numSpectrumFormats; }
		}
     
		public int SpectrumId
		{
			get { return m_spectrumId; }
		}
 
		public XSamplingType SamplingType
		{
			get { return m_samplingType; }
		}
 
    
		public SignalPointValueFormat XPointValueFormat
		{
			get { return m_xPointValueFormat; }
		}
   
		public SignalPointValueFormat YPointValueFormat
		{
			get { return m_yPointValueFormat; }
		}
        
	}
}
