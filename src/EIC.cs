/*
 * Supplies the mass-chromatogram parts of a chromatogram. Each scan's Y value is the spectrum's Y
 * values summed under the chromatogram filter, and the title comes from PlotTitles using the data
 * directory and Count.
 */
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	internal class EIC : Chromatogram
	{
		internal EIC(INumericFormat numberFormat) : base(numberFormat)
		{}

		protected override double GetYValue(ScanRecord scanRecord, 
			ChromatogramFilter chromFilter)
		{
			return scanRecord.SpectrumData.GetSummedYValue(chromFilter);
		}

		protected override ChromType GetChromType()
		{
			return ChromType.MassChromatogram;
		}

		protected override string GetTitle(MSScanData scanData, 
			IPSetExtractChrom filter)
		{
			PlotTitles titles = new PlotTitles(NumberFormat);
			return titles.GetChromTitle(filter, scanData.DataDirectory, Count);
		}
	}
}
