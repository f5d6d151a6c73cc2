/*
 * Converts AlgorithmVersion values between the recognition settings enum and the public enum in
 * both directions, matching Base, PreLocalization and Lite by name. Converting one way and back
 * returns the same member. Any other value, such as an undefined integer cast to either enum,
 * throws ArgumentOutOfRangeException naming the parameter "value" and carrying the rejected value.
 */
using System;
using RFM = Recar2.RFM;

namespace Recar2
{
    public static class AlgorithmVersionExtensions
    {
        public static AlgorithmVersion Convert(this RFM.RecogStencilAlgSettings.AlgorithmVersion value)
        {
            switch (value)
            {
                case RFM.RecogStencilAlgSettings.AlgorithmVersion.Base:
                    return AlgorithmVersion.Base;

                case RFM.RecogStencilAlgSettings.AlgorithmVersion.PreLocalization:
                    return AlgorithmVersion.PreLocalization;

                case RFM.RecogStencilAlgSettings.AlgorithmVersion.Lite:
                    return AlgorithmVersion.Lite;

                default:
                    // Matching goes by member name, not by numeric value, so the two enums may
                    // number their members differently.
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        public static RFM.RecogStencilAlgSettings.AlgorithmVersion Convert(this AlgorithmVersion value)
        {
            switch (value)
            {
                case AlgorithmVersion.Base:
                    return RFM.RecogStencilAlgSettings.AlgorithmVersion.Base;

                case AlgorithmVersion.PreLocalization:
                    return RFM.RecogStencilAlgSettings.AlgorithmVersion.PreLocalization;

                case AlgorithmVersion.Lite:
                    return RFM.RecogStencilAlgSettings.AlgorithmVersion.Lite;

                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
