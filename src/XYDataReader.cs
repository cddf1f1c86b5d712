/*
 * Decodes one spectrum's point arrays from a reader already positioned at its data, X first and
 * then Y, as SpectrumFileReader calls them. X comes either as a start and step or as a stored
 * array and is returned as doubles. Y comes only as a stored array of signed integers or floats
 * and is returned as floats. Stored arrays are read as one byte block, copied into a typed array,
 * converted, and then multiplied by the format's scale factor.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative 
{
	internal static class XYDataReader
	{
		internal static double[] ReadXArray(BinaryReader br, 
			int numDataPoints, SignalPointValueFormat pointValueFormat)
		{
			// Zero points gives an empty array, though the start-and-step scheme still consumes
			// its two stored values.
			double[] xArray = new double[numDataPoints];
			double start;
			double step;
			double current;
			int i;
			int numBytes;

			switch(pointValueFormat.StorageScheme)
			{
				// Only two numbers are stored: for example, start 100 and step 0.5 with 4 points
				// give 100, 100.5, 101, 101.5.
				case PointValueStorageScheme.XStartDeltaX:

					switch(pointValueFormat.DataType)
					{
						case DataFileValueDataType.Float32Bit:
							start = br.ReadSingle();
							step = br.ReadSingle();
							break;
						case DataFileValueDataType.Float64Bit:
							start = br.ReadDouble();
							step = br.ReadDouble();
							break;
						default:
							throw new System.ApplicationException(
								"Unsupported x data type: " + 
								pointValueFormat.DataType);
					}
					
					current = start;
					for(i = 0; i < numDataPoints; ++i)
					{
						xArray[i] = current;
						current += step;
					}

					break;
					
					
				// Here each point has its own stored value; the checked product throws
				// OverflowException when count times element size exceeds the int range.
				case PointValueStorageScheme.XArray:
					switch(pointValueFormat.DataType)
					{
						case DataFileValueDataType.Float32Bit:
							numBytes = checked(numDataPoints * 
								Marshal.SizeOf(typeof(float)));
							// The floats are read as floats, then widened into the double array.
							float[] floatArray = new float[numDataPoints];
							ReadArrayBytes(floatArray, numBytes, br);
							System.Array.Copy(floatArray, xArray, numDataPoints);
							break;
						case DataFileValueDataType.Float64Bit:
							numBytes = checked(numDataPoints * 
								Marshal.SizeOf(typeof(double)));
							ReadArrayBytes(xArray, numBytes, br);
							break;
						default:
							throw new System.ApplicationException(
								"Unsupported X data type: " + 
								pointValueFormat.DataType);
					}

					break;

				default:
					throw new System.ApplicationException(
						"Unsupported X point value storage scheme: " + 
						pointValueFormat.StorageScheme);
			}

			// Scaling follows either scheme, and a factor of exactly 1 leaves the array untouched.
			ApplyScaleFactor(pointValueFormat.ScaleFactor, xArray);
			return xArray;

		}

		/// <summary>
		/// Y has a single storage scheme; integers are converted to float after reading, so 32-bit
		/// and 64-bit integers and doubles can lose precision in the result.
		/// </summary>
		internal static float[] ReadYArray(BinaryReader br, 
			int numDataPoints, SignalPointValueFormat pointValueFormat)
		{
			float[] yArray = new float[numDataPoints];

			switch(pointValueFormat.StorageScheme)
			{		
				case PointValueStorageScheme.YArray:
					switch(pointValueFormat.DataType)
					{
						case DataFileValueDataType.Signed16Bit:
							ReadArrayAsInt16(yArray, br);
							break;
						case DataFileValueDataType.Signed32Bit:
							ReadArrayAsInt32(yArray, br);
							break;
						case DataFileValueDataType.Signed64Bit:
							ReadArrayAsInt64(yArray, br);
							break;
						case DataFileValueDataType.Float32Bit:
							ReadArrayAsFloat32(yArray, br);
							break;
						case DataFileValueDataType.Float64Bit:
							ReadArrayAsFloat64(yArray, br);
							break;
						default:
							throw new System.ApplicationException(
								"Unsupported Y data type: " + 
								pointValueFormat.DataType);
					}
					break;
				default:
					throw new System.ApplicationException(
						"Unsupported Y point value storage scheme: " + 
						pointValueFormat.StorageScheme);
			}

			// The factor is narrowed to float to match the float overload.
			ApplyScaleFactor((float)pointValueFormat.ScaleFactor, yArray);
			return yArray;
		}

		/// <summary>
		/// Each ReadArrayAs helper reads array.Length elements of its type, so the caller's array
		/// length sets how many bytes are consumed: 10 points of Int16 take 20 bytes.
		/// </summary>
		private static void ReadArrayAsInt16(float[] array, BinaryReader br)
		{
			int numPoints = array.Length;
			int numBytes = checked(numPoints * Marshal.SizeOf(typeof(short)));
			short[] temp = new short[numPoints];
			ReadArrayBytes(temp, numBytes, br);
			for(int i = 0; i < numPoints; i++)
			{
				array[i] = temp[i];
			}		
		}

		private static void ReadArrayAsInt32(float[] array, BinaryReader br)
		{
			int numPoints = array.Length;
			int numBytes = checked(numPoints * Marshal.SizeOf(typeof(int)));
			int[] temp= new int[numPoints];
			ReadArrayBytes(temp, numBytes, br);
			for(int i = 0; i < numPoints; i++)
			{
				array[i] = temp[i];
			}		
		}

		private static void ReadArrayAsInt64(float[] array, BinaryReader br)
		{
			int numPoints = array.Length;
			int numBytes = checked(numPoints * Marshal.SizeOf(typeof(long)));
			long[] temp = new long[numPoints];
			ReadArrayBytes(temp, numBytes, br);
			for(int i = 0; i < numPoints; i++)
			{
				array[i] = temp[i];
			}						
		}

		private static void ReadArrayAsFloat32(float[] array, BinaryReader br)
		{
			int numPoints = array.Length;
			int numBytes = checked(numPoints *  Marshal.SizeOf(typeof(float)));
			// Float32 needs no conversion, so the bytes go straight into the result array.
			ReadArrayBytes(array, numBytes, br);
		}

		private static void ReadArrayAsFloat64(float[] array, BinaryReader br)
		{
			int numPoints = array.Length;
			int numBytes = checked(numPoints * Marshal.SizeOf(typeof(double)));
			double[] temp = new double[numPoints];
			ReadArrayBytes(temp, numBytes, br);
			for(int i = 0; i < numPoints; i++)
			{
				array[i] = (float)temp[i];
			}									
		}

		/// <summary>
		/// BlockCopy copies raw bytes into any primitive array, so values are taken in the
		/// machine's byte order; it throws if numBytes exceeds the destination's size in bytes.
		/// </summary>
		private static void ReadArrayBytes(System.Array temp, 
			int numBytes, BinaryReader br)
		{
			byte[] tempBytes = br.ReadBytes(numBytes);
			// A short read means the file ended early.
			if(tempBytes.Length < numBytes)
			{
				throw new EndOfStreamException();
			}
			System.Buffer.BlockCopy(tempBytes, /*src offset*/ 0, 
				temp, /*dest offset*/ 0, numBytes);
		}
		/// <summary>
		/// The float overload serves Y, and the double overload below serves X.
		/// </summary>
		private static void ApplyScaleFactor(float scaleFactor, float[] array)
		{
			if(scaleFactor != 1.0)
			{
				for(int i = 0; i < array.Length; ++i)
				{
					array[i] *= scaleFactor;
				}
			}
		}
		
		private static void ApplyScaleFactor(double scaleFactor, double[] array)
		{
			if(scaleFactor != 1.0)
			{
				for(int i = 0; i < array.Length; ++i)
				{
					array[i] *= scaleFactor;
				}
			}
		}


	}

}
