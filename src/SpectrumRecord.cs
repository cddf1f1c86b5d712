/*
 * Reads one per-scan index entry from a binary reader in file order and exposes its fields
 * read-only. SpectrumFileReader seeks to SpectrumOffset to reach the scan's point data and uses
 * PointCount to size the arrays it decodes. The ranges and total Y are kept exactly as read. The
 * constructor throws if the entry names any format but 1.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	internal class SpectrumRecord
	{
		private int m_scanId;
		private double m_scanTime;
		private double m_totalYValue;
		private double m_samplingPeriod;
		private int m_spectrumFormatId;
		private long m_spectrumOffset;
		private int m_byteCount;
		private int m_pointCount;
		private double m_minX;
		private double m_maxX;
		private double m_minY;
		private double m_maxY;
		
		public SpectrumRecord(BinaryReader br)
		{
			m_scanId = br.ReadInt32();
			m_scanTime = br.ReadDouble();
			m_totalYValue = br.ReadDouble();
			m_samplingPeriod = br.ReadDouble();
			m_spectrumFormatId = br.ReadInt32();
			// Format 1 is the only one a header may declare, so any other ID is rejected before
			// the rest of the entry is read.
			if(m_spectrumFormatId != 1)
			{
				throw new ApplicationException(
					"Invalid spectrum format ID: expected 1, got " + 
					m_spectrumFormatId);
			}
			// Unlike the header's offset, this one is read as eight bytes.
			m_spectrumOffset = br.ReadInt64();
			m_byteCount = br.ReadInt32();
			m_pointCount = br.ReadInt32();
			m_minX = br.ReadDouble();
			m_maxX = br.ReadDouble();
			m_minY = br.ReadDouble();
			m_maxY = br.ReadDouble();		
		}
		
		public int ScanId
		{
			get { return m_scanId; }
		}

		public double ScanTime
		{
			get { return m_scanTime; }
		}

		public double TotalYValue
		{
			get { return m_totalYValue; }
		}

		public double SamplingPeriod
		{
			get { return m_samplingPeriod; }
		}

		public int SpectrumFormatId
		{
			get { return m_spectrumFormatId; }
		}

		public long SpectrumOffset
		{
			get { return m_spectrumOffset; }
		}
		
		public int ByteCount
		{
			get { return m_byteCount; }
		}
	
		public int PointCount
		{
			get { return m_pointCount; }
		}
		public double MinX
		{
			get { return m_minX; }
		}

		public double MaxX
		{
			get { return m_maxX; }
		}

		public double MinY
		{
			get { return m_minY; }
		}

		public double MaxY
		{
			get { return m_maxY; }
		}
	}
}
