/*
 * Pins GlobalClass formatting helpers to fixed cases: energy text, ratio scaling, version trimming
 * and demand period text.
 */
using BaseData;
using Xunit;

namespace RIDCMC.Tests
{
    public class NumberHelperTests
    {
        [Fact]
        public void MElecticEnergy_RoundsOrTruncatesByBand()
        {
            // 四舍五入：每大十倍少一位小数，1e11 Wh 起换成 M
            Assert.Equal("1234.568kWh", GlobalClass.MElecticEnergy(1234567.75f, "Wh", true).Replace(",", "."));
            Assert.Equal("250000.00kWh", GlobalClass.MElecticEnergy(250000000f, "Wh", true).Replace(",", "."));
            Assert.Equal("137439.00Mvarh", GlobalClass.MElecticEnergy(137438953472f, "varh", true).Replace(",", "."));
            // 截断
            Assert.Equal("1234.567kWh", GlobalClass.MElecticEnergy(1234567.75f, "Wh", false));
            Assert.Equal("250000.00kWh", GlobalClass.MElecticEnergy(250000000f, "Wh", false));
            Assert.Equal("137438.95MWh", GlobalClass.MElecticEnergy(137438953472f, "Wh", false));
            // NaN gives "0kWh" instead of a number.
            Assert.Equal("0kWh", GlobalClass.MElecticEnergy(float.NaN, "Wh", true));
            // 脉冲数 × PT × CT
            Assert.Equal("10000.000kWh", GlobalClass.MElecticEnergy(1000L, 10000f, 100f, 500f, 5f, "Wh", false));
        }

        [Fact]
        public void TwoToOne_AppliesRatiosBySelector()
        {
            // "UI" applies both ratios, 1 × 100 × 100 = 10000; with two values "U" gives the
            // first, "I" the second and null their product, 500.
            Assert.Equal(10000f, GlobalClass.TwoToOne(1, 10000f, 100f, 500f, 5f, "UI"));
            Assert.Equal(100f, GlobalClass.TwoToOne(1, 100f, 5f, "U"));
            Assert.Equal(5f, GlobalClass.TwoToOne(1, 100f, 5f, "I"));
            Assert.Equal(500f, GlobalClass.TwoToOne(1, 100f, 5f, null));
        }

        [Fact]
        public void VersionAndPeriodTexts()
        {
            // Keeps the text before the second dot; null gives "".
            Assert.Equal("1.2", GlobalClass.HandleSoftwareVersion("1.2.3"));
            Assert.Equal(".5", GlobalClass.HandleSoftwareVersion(".5"));
            Assert.Equal("", GlobalClass.HandleSoftwareVersion(null));
            // 90 seconds give "1min30s"; under a minute stays in seconds.
            Assert.Equal("1min30s", GlobalClass.Torterix300DemandCalculationPeriodConversion(90));
            Assert.Equal("45s", GlobalClass.Torterix300DemandCalculationPeriodConversion(45));
            Assert.Equal("0min", GlobalClass.Torterix300DemandCalculationPeriodConversion(0));
        }
    }
}
