/*
 * Checks that every member of the algorithm version enum converts to the RFM stencil-settings enum
 * and back unchanged, that Lite maps to Lite, and that an undefined value of either enum throws
 * ArgumentOutOfRangeException.
 */
using System;
using Xunit;
using RFM = Recar2.RFM;

namespace Recar2.Tests
{
    public class AlgorithmVersionTests
    {
        [Fact]
        public void ConvertsBothWaysAndRefusesAValueWithNoCounterpart()
        {
            foreach (AlgorithmVersion version in Enum.GetValues(typeof(AlgorithmVersion)))
                Assert.Equal(version, version.Convert().Convert());
            Assert.Equal(RFM.RecogStencilAlgSettings.AlgorithmVersion.Lite, AlgorithmVersion.Lite.Convert());

            // A cast value with no counterpart must throw instead of passing through, and each
            // direction is checked on its own.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((AlgorithmVersion)99).Convert());
            Assert.Throws<ArgumentOutOfRangeException>(() => ((RFM.RecogStencilAlgSettings.AlgorithmVersion)99).Convert());
        }
    }
}
