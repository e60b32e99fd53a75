/*
 * Enumerates thirteen project types numbered 0 to 12, each with a Description for display and an
 * Abbreviation attribute. Miscellaneous is 0 and is therefore also the default value.
 */
using System.ComponentModel;
using DALRINOR.Common.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter<ProjectType>))]
    public enum ProjectType
    {
        /// <summary>
        /// In CategorySection, Miscellaneous with MISC is 11, but here it is 0, so the two enums'
        /// values cannot be swapped for each other.
        /// </summary>
        [Description("Miscellaneous")]
        [Abbreviation("MISC")]
        Miscellaneous = 0,

        [Description("Bridge Construction")]
        [Abbreviation("BCON")]
        BridgeConstruction = 1,

        [Description("Bridge Rehabilitation")]
        [Abbreviation("BREH")]
        BridgeRehabilitation = 2,

        [Description("New Construction")]
        [Abbreviation("NCON")]
        NewConstruction = 3,

        [Description("Preventive Maintenance")]
        [Abbreviation("PMAI")]
        PreventiveMaintenance = 4,

        [Description("Resurfacing")]
        [Abbreviation("RESU")]
        Resurfacing = 5,

        [Description("Roadside Facilities")]
        [Abbreviation("RFAC")]
        RoadsideFacilities = 6,

        [Description("Road Reconstruction")]
        [Abbreviation("RREC")]
        RoadReconstruction = 7,

        [Description("Road Rehabilitation")]
        [Abbreviation("RREH")]
        RoadRehabilitation = 8,

        [Description("Safety")]
        [Abbreviation("SFTY")]
        Safety = 9,

        [Description("Traffic Operations")]
        [Abbreviation("TOPR")]
        TrafficOperations = 10,

        /// <summary>
        /// SAD has three letters, while the abbreviations above all have four.
        /// </summary>
        [Description("Special Assessment District")]
        [Abbreviation("SAD")]
        SpecialAssessmentDistrict = 11,
        
        /// <summary>
        /// This abbreviation is the full twelve-letter word rather than a short code, so its length
        /// differs from every other abbreviation here.
        /// </summary>
        [Description("Preservation")]
        [Abbreviation("Preservation")]
        Preservation = 12
        
    }
}
