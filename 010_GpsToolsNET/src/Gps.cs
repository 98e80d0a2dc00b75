/*
 * Declares the public callback signatures and the numeric enums that select distance methods,
 * datums, grids and projection algorithms. Callbacks come in pairs: a public delegate that takes a
 * managed sentence or status object, and an unsafe delegate for the same role that takes a void*
 * user-data pointer and the matching gt-prefixed internal type. The enum values are fixed
 * integers. Other code casts them to short and compares them with stored indexes, so renumbering a
 * member changes which datum or grid a stored index means.
 */
using System.Windows.Forms.VisualStyles;
using System.IO.Ports;
using System.Windows.Forms;

namespace GpsToolsNET
{
    public delegate void RMC(NmeaRMC sentence);

    /// <summary>
    /// Unsafe counterpart of RMC. It takes an opaque user-data pointer first, then the internal
    /// gtNmeaSentence instead of NmeaRMC. Every fp-prefixed delegate below follows this shape.
    /// </summary>
    unsafe delegate void fpRMC(void* userData, gtNmeaSentence rMC);

    public delegate void GGA(NmeaGGA sentence);

    unsafe delegate void fpGGA(void* userData, gtNmeaSentence gGA);

    public delegate void GLL(NmeaGLL sentence);

    unsafe delegate void fpGLL(void* userData, gtNmeaSentence gLL);

    public delegate void OnComStatus(ComStatus com);

    unsafe delegate void fpComStatus(void* userData, gtComStatus com);

    public delegate void OnGpsFix(GpsFix fix);

    unsafe delegate void fpGpsFix(void* userData, gtGpsFix fix);

    public delegate void OnQuality(Quality quality);

    unsafe delegate void fpQuality(void* userData, gtQuality quality);

    public delegate void OnSatellites(Satellites satellites);

    unsafe delegate void fpSatellites(void* userData, gtSatellites satellites);

    public delegate void OnMovement(Movement movement);

    unsafe delegate void fpMovement(void* userData, gtMovement movement);

    /// <summary>
    /// Generic receives the base NmeaSentence. Its unsafe partner takes the same gtNmeaSentence
    /// type as the RMC, GGA and GLL variants.
    /// </summary>
    public delegate void Generic(NmeaSentence nmea_sentence);

    unsafe delegate void fpGeneric(void* userData, gtNmeaSentence nmea_sentence);

    /// <summary>
    /// Values start at 1, so a zero DistanceMethod is not a named member.
    /// </summary>
    public enum DistanceMethod
    {
        GREAT_CIRCLE_DISTANCE = 1,
        GREAT_CIRCLE_DISTANCE_RADIANS = 2,
        PYTHAGORAS = 3
    }


    public enum Datum
    {
        WGS_84 = 1,
        ETRS_89 = 2,
        OSGB_36 = 3,
        CH_1903_PLUS = 4,
        RT_90 = 5,
        IRELAND_65 = 6,
        FINLAND_HAYFORD = 7,
        LUREF = 8,
        WGS_72 = 9,
        AGD_84 = 10,
        GDA_94 = 11,
        MGI = 12,
        NZGD_49 = 13,
        NZGD_2000 = 14,
        NTF = 15,
        BD_72 = 16,
        ED_50 = 17,
        DHDN_RAUENBERG = 18,
        NAD_83 = 19,
        NAD_27_US_ALASKA = 20,
        NAD_27_US_EAST = 21,
        NAD_27_US_CONUS = 22,
        NAD_27_US_WEST = 23,
        AMERSFOORT = 24,
        ROME_40 = 25,
        NGO_48 = 26,
        ED_50_DENMARK = 27,
        /// <summary>
        /// gtPosition compares two positions that both have this index by their custom parameters,
        /// not by the index alone.
        /// </summary>
        CUSTOM_DATUM = 28
    }

    public enum Grid
    {
        /// <summary>
        /// NO_GRID is the only zero member. gtPosition skips grid recalculation for it, never
        /// reports two such positions as the same grid, and MakeSameGrid ignores a source that has
        /// it.
        /// </summary>
        NO_GRID = 0,
        UTM_NORTH = 1,
        UTM_SOUTH = 2,
        BRITISH_GRID = 3,
        IRISH_GRID = 4,
        IRISH_GRID_ITM = 5,
        SWEDISH_GRID = 6,
        SWISS_GRID = 7,
        SWISS_GRID_LV95 = 8,
        FINNISH_GRID_ZONE_1 = 9,
        FINNISH_GRID_ZONE_2 = 10,
        FINNISH_GRID_ZONE_3 = 11,
        FINNISH_GRID_ZONE_4 = 12,
        UTM_ETRS_89 = 13,
        LUXEMBOURG_GRID = 14,
        UTM_AMG_84 = 15,
        UTM_MGA_94 = 16,
        AUSTRIAN_GRID_M28 = 17,
        AUSTRIAN_GRID_M31 = 18,
        AUSTRIAN_GRID_M34 = 19,
        NZTM = 20,
        NZMG = 21,
        BELGIUM_GRID = 22,
        FRENCH_GRID_ZONE_1 = 23,
        FRENCH_GRID_ZONE_2 = 24,
        FRENCH_GRID_ZONE_3 = 25,
        FRENCH_GRID_ZONE_4 = 26,
        FRENCH_GRID_RGF_93 = 27,
        UTM_ED_50 = 28,
        DHDN = 29,
        SPCS_27 = 30,
        SPCS_83 = 31,
        UTM_NAD_27 = 32,
        UTM_NAD_83 = 33,
        DUTCH_GRID = 34,
        ITALIAN_GRID_ZONE_1 = 35,
        ITALIAN_GRID_ZONE_2 = 36,
        NORWEGIAN_GRID_ZONE_1 = 37,
        NORWEGIAN_GRID_ZONE_2 = 38,
        NORWEGIAN_GRID_ZONE_3 = 39,
        NORWEGIAN_GRID_ZONE_4 = 40,
        NORWEGIAN_GRID_ZONE_5 = 41,
        NORWEGIAN_GRID_ZONE_6 = 42,
        NORWEGIAN_GRID_ZONE_7 = 43,
        NORWEGIAN_GRID_ZONE_8 = 44,
        FRENCH_GRID_ZONE_2_ETENDU = 45,
        FRENCH_GRID_GRAND_CHAMP = 46,
        UTM_ED_50_DENMARK = 47,
        SYSTEM_34 = 48,
        SYSTEM_45 = 49,
        SWEDEN_LINKOPING = 50,
        SWEDISH_GRID_5gonV = 51,
        CUSTOM_GRID = 52
    }

    /// <summary>
    /// Values are not contiguous, because 4 and 6 are unused, so do not treat this enum as a dense
    /// range.
    /// </summary>
    public enum Algorithm
    {
        GAUSS = 1,
        OBLIQUE_MERCATOR = 2,
        TRANSVERSE_MERCATOR = 3,
        LAMBERT_2SP = 5,
        LAMBERT_1SP = 7,
        STEREOGRAPHIC = 8
    }
};
