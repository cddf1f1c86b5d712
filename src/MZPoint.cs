/*
 * Holds one m/z and intensity pair that is fixed at construction and has no setters.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class MZPoint
    {
        private double      mz;
        private double      y;
        
        public MZPoint(double mz, double y)
        {
            this.mz	= mz;
            this.y	= y;
        }

        public MZPoint(double mz, double y, double scaleFactor)
        {
            this.mz	= mz;
            // Only the intensity is scaled; for example, y 10 with factor 0.5 stores 5, while mz
            // is kept as given.
            this.y	= y * scaleFactor;
        }

        public double MZ
        {
            get
            {
                return this.mz;
            }
        }

        public double Y
        {
            get
            {
                return this.y;
            }
        }
    }
}
