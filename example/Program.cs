/*
 * Reads one data directory named on the command line and writes what it finds to standard output.
 * It prints the file and scan information, then a TIC, an EIC over the m/z window, a spectrum over
 * the time window and one at the low time. It then converts the directory to indexed data and
 * reports the size of the tree file. The exit code is 2 for a wrong argument count, 1 when an
 * ApplicationException stops the run, and 0 on success.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Example
{
  /// <summary>
  /// Does the host's part: opens a data directory through QuantDataAccess and prints what each of
  /// its jobs reads.
  /// Usage: Example &lt;data directory&gt; &lt;m/z low&gt; &lt;m/z high&gt; &lt;time low&gt; &lt;time high&gt;
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      if (args.Length != 5)
      {
        Console.Error.WriteLine("usage: Example <data directory> <m/z low> <m/z high> <time low> <time high>");
        return 2;
      }
      // args[1] to args[4] become limits[0] to limits[3] (m/z low, m/z high, time low, time high),
      // parsed with the invariant culture so "100.5" reads the same under every locale.
      double[] limits = args.Skip(1).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
      QuantDataAccess access = new QuantDataAccess(new NumericFormat());
      try
      {
        access.OpenDataFile(args[0]);
        IBDAFileInformation file = access.FileInformation;
        IBDAMSScanFileInformation info = file.MSScanFileInformation;
        Console.WriteLine("MS data present: {0}, non-MS data present: {1}, separation: {2}",
          file.IsMSDataPresent(), file.IsNonMSDataPresent(), file.SeparationTechnique);
        Console.WriteLine("Scan types: {0}, polarity: {1}, total scans: {2}, MS level: {3}",
          info.ScanTypes, info.IonPolarity, info.TotalScansPresent, info.MSLevel);
        Console.WriteLine("m/z range: {0}-{1}, overall limit: {2}-{3}", info.MzScanRangeMinimum, info.MzScanRangeMaximum,
          access.MassRangesOverallLimit.Minimum, access.MassRangesOverallLimit.Maximum);
        Console.WriteLine("SIM ions: {0}", string.Join(", ", info.SIMIons));
        Console.WriteLine("MRM transitions: {0}", string.Join(", ", info.MRMTransitions.Select(t => t.Start + "->" + t.End)));
        Console.WriteLine("Time segments: {0}", string.Join(", ", access.GetTimeSegmentRanges().Select(s => s.Start + "-" + s.End)));

        // As a host would, the filters come from the file information; for MS/MS data every
        // request carries the file's SIM ions as m/z of interest.
        RangeCollection mzOfInterest = new RangeCollection();
        // MSLevel is a flag set whose All is 0: a level of MS|MSMS (3) passes because 3 & 2 is 2,
        // while MS (1) or All leaves the filter empty.
        if ((info.MSLevel & MSLevel.MSMS) != 0)
        {
          mzOfInterest.AddRange(info.SIMIons.Select(ion => new AsymmetricRange(ion, 0.5, 0.5)));
        }
        PSetExtractChrom chromRequest = new PSetExtractChrom
        {
          ChromatogramType = ChromType.TIC, IonPolarityFilter = info.IonPolarity,
          MSScanTypeFilter = info.ScanTypes, MzOfInterestFilter = mzOfInterest
        };
        // Only the first chromatogram returned is printed.
        Print(access.ReadChromatogram(chromRequest)[0]);
        // The same request is reused, keeping its polarity, scan type and m/z of interest filters;
        // only the type changes and the m/z window joins the include ranges, which were empty for
        // the TIC.
        chromRequest.ChromatogramType = ChromType.EICReference;
        chromRequest.IncludeMassRanges.Add(new MinMaxRange(limits[0], limits[1]));
        Print(access.ReadChromatogram(chromRequest)[0]);

        PSetExtractSpectrum specRequest = new PSetExtractSpectrum
        {
          IonPolarityFilter = info.IonPolarity, MSScanTypeFilter = info.ScanTypes, MzOfInterestFilter = mzOfInterest
        };
        specRequest.ScanRange.Add(new MinMaxRange(limits[2], limits[3]));
        Print(access.ReadSpectrum(specRequest)[0]);
        // Replacing the only range, instead of adding one, keeps a single range and asks for the
        // spectrum at the low time alone.
        specRequest.ScanRange[0] = new MinMaxRange(limits[2], limits[2]);
        Print(access.ReadSpectrum(specRequest)[0]);

        access.ConvertToIndexedData(true);
        string tree = Path.Combine(access.DataFileName, "AcqData", "MSTree2.bin");
        Console.WriteLine("Indexed data: {0} ({1} bytes)", tree, new FileInfo(tree).Length);
        access.CloseDataFile();
        return 0;
      }
      catch (ApplicationException exc)
      {
        // Prints the caught message, then each inner exception's, outermost first.
        for (Exception e = exc; e != null; e = e.InnerException)
        {
          Console.Error.WriteLine(e.Message);
        }
        return 1;
      }
    }

    private static void Print(IXYData data)
    {
      Console.WriteLine();
      Console.WriteLine(data.Title);
      // Count, not the array length, bounds the loop, so only the stored points print.
      for (int i = 0; i < data.Count; i++)
      {
        Console.WriteLine("{0} {1}", data.XYStore.XArray[i], data.XYStore.YArray[i]);
      }
    }
  }
}
