/*
 * Ten work types numbered 0 to 9 with long Description labels for display. Unknown, at 0, is the
 * default value and also covers cases where a work type does not apply.
 */
using System.ComponentModel;
using DALRINOR.Common.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter<WorkType>))]
    public enum WorkType
    {
        [Description("Unknown or not applicable")]
        Unknown = 0,

        /// <summary>
        /// UrbGradDrain (1) and RurGradDrain (3) share a Description except for the Urban/Rural
        /// prefix.
        /// </summary>
        [Description("Urban/Grad'g & Drainage Struc & Surf Pr")]
        UrbGradDrain = 1,

        [Description("Urban Expressways")]
        UrbExpy = 2,

        [Description("Rural/Grad'g & Drainage Struc & Surf Pr")]
        RurGradDrain = 3,

        [Description("Urban & Rural Bit Resurfacing Projects")]
        UrbRurBitResurf = 4,

        [Description("Rural Engineering Services Projects")]
        RurEngSvc = 5,

        [Description("State Bridge Projects")]
        StBridge = 6,

        [Description("Bridge Engineering Services Projects")]
        BridgeEng = 7,

        /// <summary>
        /// The dollar limit exists only inside the Description text; no value or attribute holds it
        /// as a number.
        /// </summary>
        [Description("State Projects Under $200,000")]
        StProj = 8,

        [Description("Urban Engineering Services Projects")]
        UrbEngSvc = 9
    }
}
