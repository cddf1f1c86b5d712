/*
 * Checks that QuantDataAccess can open, close and reopen a data directory built by AcqDataWriter,
 * and that a broken directory makes OpenDataFile throw an ApplicationException with the expected
 * message. Each case writes a fresh three-scan directory, damages it in one way, and reads the
 * resulting error through OpenError.
 */
using System;
using System.IO;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
  public class OpenCloseTests
  {
    /// <summary>
    /// Builds a writer holding three scans, so every test starts from the same layout before any
    /// one part is changed.
    /// </summary>
    private static AcqDataWriter ThreeScans()
    {
      AcqDataWriter writer = new AcqDataWriter();
      for (int i = 1; i <= 3; i++)
      {
        // Only the first peak changes per scan (10, 20, 30), so the scans stay distinguishable
        // while all share the masses 100 and 101.
        writer.Add(i, new[] { 100d, 101d }, new[] { 10f * i, 20f });
      }
      return writer;
    }

    [Fact]
    public void OpensClosesAndOpensAgain()
    {
      string dir = ThreeScans().Write();
      QuantDataAccess access = new QuantDataAccess(new NumericFormat());

      Assert.True(access.OpenDataFile(dir));
      Assert.True(access.IsFileOpen());
      Assert.Equal(dir, access.DataFileName);
      Assert.Equal(3, access.FileInformation.MSScanFileInformation.TotalScansPresent);

      access.CloseDataFile();
      Assert.False(access.IsFileOpen());

      // Reopening after CloseDataFile must succeed and report the same scan count; this time the
      // second argument is set to true.
      Assert.True(access.OpenDataFile(dir, true));
      Assert.True(access.IsFileOpen());
      Assert.Equal(3, access.FileInformation.MSScanFileInformation.TotalScansPresent);
    }

    [Fact]
    public void BadDirectoriesThrowTheirResourceTexts()
    {
      AcqDataWriter wrongType = ThreeScans();
      // The writer stamps this code into the directory, and the reader refuses it with its
      // wrong-type text.
      wrongType.FileTypeCode = 7;
      Assert.StartsWith("Wrong data file type", OpenError(wrongType.Write()).Message);

      string noPeaks = ThreeScans().Write();
      // Removing the peak file alone is enough to trigger the no-matching-spectrum-file message.
      File.Delete(Path.Combine(noPeaks, "AcqData", "MSPeak.bin"));
      Assert.Matches("^No matching .* spectrum file has been found in the specified .* sample directory$", OpenError(noPeaks).Message);

      string noSchema = ThreeScans().Write();
      File.Delete(Path.Combine(noSchema, "AcqData", "MSScan.xsd"));
      // A missing schema surfaces as an outer read failure whose inner exception carries the
      // format-record message.
      ApplicationException schemaError = OpenError(noSchema);
      Assert.EndsWith("failed to read file contents", schemaError.Message);
      Assert.Equal("No matching spectrum format record was found in the file.", schemaError.InnerException.Message);

      string truncated = ThreeScans().Write();
      string scanFile = Path.Combine(truncated, "AcqData", "MSScan.bin");
      byte[] bytes = File.ReadAllBytes(scanFile);
      // The third record starts 2 * 132 bytes after the 160-byte header; cut it after 40 bytes.
      File.WriteAllBytes(scanFile, bytes[..(160 + 2 * 132 + 40)]);
      ApplicationException truncatedError = OpenError(truncated);
      // The truncation is reported as an inner ApplicationException, so the check reads the inner
      // message and not the outer one.
      Assert.IsType<ApplicationException>(truncatedError.InnerException);
      Assert.StartsWith("File is truncated", truncatedError.InnerException.Message);
    }

    private static ApplicationException OpenError(string dir)
    {
      // A new QuantDataAccess is built per call, so no state from an earlier open carries over
      // between cases.
      return Assert.Throws<ApplicationException>(() => new QuantDataAccess(new NumericFormat()).OpenDataFile(dir));
    }
  }
}
