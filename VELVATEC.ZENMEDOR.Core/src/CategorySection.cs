/*
 * Enumerates eleven category sections numbered 1 to 11, each with a Description for display and a
 * short Abbreviation. Values 1 to 10 come in road and structure pairs: odd values are road (RD)
 * and even values are structure (ST). The leading digit of the abbreviation is the pair number,
 * (value + 1) / 2, so value 7 gives (7 + 1) / 2 = 4 and is the fourth pair's road section, 4RD.
 */
using System.ComponentModel;
using DALRINOR.Common.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter<CategorySection>))]
    public enum CategorySection
    {
        [Description("Roadwork")]
        [Abbreviation("1RD")]
        Roadwork = 1,

        [Description("Structure Work")]
        [Abbreviation("1ST")]
        StructureWork = 2,

        [Description("Second Road Section")]
        [Abbreviation("2RD")]
        SecondRoadSection = 3,

        [Description("Second Structure Section")]
        [Abbreviation("2ST")]
        SecondStructureSection = 4,

        [Description("Third Road Section")]
        [Abbreviation("3RD")]
        ThirdRoadSection = 5,

        [Description("Third Structure Section")]
        [Abbreviation("3ST")]
        ThirdStructureSection = 6,

        [Description("Fourth Road Section")]
        [Abbreviation("4RD")]
        FourthRoadSection = 7,

        [Description("Fourth Structure Section")]
        [Abbreviation("4ST")]
        FourthStructureSection = 8,

        [Description("Fifth Road Section")]
        [Abbreviation("5RD")]
        FifthRoadSection = 9,

        [Description("Fifth Structure Section")]
        [Abbreviation("5ST")]
        FifthStructureSection = 10,

        /// <summary>
        /// Value 11 has no RD/ST partner, and its abbreviation MISC has no leading digit. A default
        /// zero matches no member of this enum.
        /// </summary>
        [Description("Miscellaneous")]
        [Abbreviation("MISC")]
        Miscellaneous = 11
    }
}
