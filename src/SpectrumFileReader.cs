/*
 * Opens one device's spectrum file under the sample's AcqData folder for shared reading, and pulls
 * single spectra out of it on demand. The caller supplies a SpectrumHeader for the point formats
 * and a SpectrumRecord for where the points start. XYDataReader does the decoding, and the file
 * stays open until Dispose.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	internal class SpectrumFileReader : IDisposable
	{
		private string m_deviceKey;
		private string m_deviceFile;
		private BinaryReader m_br;

		internal SpectrumFileReader(string sampleDirPath, string deviceKey)
		{
			m_deviceKey = deviceKey;
			m_deviceFile = Path.Combine(sampleDirPath, 
				@"AcqData/" + deviceKey + ".sp");
			m_br = new BinaryReader(new FileStream(m_deviceFile, FileMode.Open, FileAccess.Read, FileShare.Read));
		}

		internal void ReadSpectrum(SpectrumHeader header, 
			SpectrumRecord spectrumRecord, out double[] xArray, out float[] yArray)
		{
			try
			{
				m_br.BaseStream.Position = spectrumRecord.SpectrumOffset;
				int numDataPoints = spectrumRecord.PointCount;
				long remainingBytes = 
					m_br.BaseStream.Length - m_br.BaseStream.Position;
				// Every point takes at least two bytes, so this is a coarse bound on the count:
				// with 1,000 bytes left, at most 500 points pass.
				if(numDataPoints < 0 || remainingBytes < 0 || 
					numDataPoints > remainingBytes / sizeof(short))
				{
					throw new ApplicationException(
						"Invalid number of data points: " + numDataPoints);
				}
				xArray = XYDataReader.ReadXArray(m_br, 
					numDataPoints, header.XPointValueFormat);
				yArray = XYDataReader.ReadYArray(m_br, 
					numDataPoints, header.YPointValueFormat);
			}
			catch(Exception e)
			{
				// Any failure, including the count check above, is rethrown with the file path
				// attached.
				throw new ApplicationException(
					"Failed to read spectrum data from file " + m_deviceFile, e);
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Only closes when disposing is true; a second call finds m_br already null and does
		/// nothing.
		/// </summary>
		protected void Dispose(bool disposing) 
		{
			if(disposing && m_br != null)
			{
				m_br.Close();
				m_br = null;				
			}
		}
	}
}
