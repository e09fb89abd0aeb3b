/*
 * Plain data holders for rows of older template tables, gathered in one LegacyTemplateData
 * container with four lists. Each row type mirrors a table's columns as public nullable
 * properties, so a column without a value maps to null rather than to zero or a default date. The
 * classes hold no behavior, validation or shared state; whatever fills them must supply every
 * value. BBDBiDf_Felder rows also carry their own list of BBDBiDf_Felder_Sx rows, which the
 * container does not hold directly.
 */
using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Holds legacy templates from the old tables
    /// </summary>
    public class LegacyTemplateData
    {
        /// <summary>
        /// Each list is created by its initializer, so a new container can be filled or iterated at
        /// once; a getter only returns null after a caller assigns null through a public setter.
        /// </summary>
        public List<BBLEvw_Verwaltung_Model> Templates { get; set; } = new List<BBLEvw_Verwaltung_Model>();
        public List<BBLEih_Inhalt_Model> TemplateInhalt { get; set; } = new List<BBLEih_Inhalt_Model>();
        public List<BBDBiD_Datenblock> CoreDataTemplates { get; set; } = new List<BBDBiD_Datenblock>();
        public List<BBDBiDf_Felder> CoreDataTemplateInhalt { get; set; } = new List<BBDBiDf_Felder>();
    }

    /// <summary>
    /// Almost every property is a nullable value type or a string, so a row missing a column reads
    /// as null; code that needs a number must check HasValue or supply a fallback.
    /// </summary>
    public class BBLEvw_Verwaltung_Model
    {

        /// <summary>
        /// Even this ID is nullable, so a row built without it holds null here, and code that uses
        /// it as a key must check for that.
        /// </summary>
        public int? LEvw_ID { get; set; }
        public int? LEvw_Zuo1 { get; set; }
        public int? LEvw_Zuo2 { get; set; }
        public int? LEvw_Zuo3 { get; set; }
        public string LEvw_Code { get; set; }
        public string LEvw_Erst_Firma { get; set; }
        public string LEvw_Erst_Person { get; set; }
        /// <summary>
        /// A missing date stays null instead of becoming DateTime.MinValue, so date checks must
        /// handle null first.
        /// </summary>
        public DateTime? LEvw_Erst_Datum { get; set; }
        public int? LEvw_i01 { get; set; }
        public int? LEvw_i02 { get; set; }
        public int? LEvw_i03 { get; set; }
        public int? LEvw_i04 { get; set; }
        /// <summary>
        /// Unlike the numbered int? slots around it, this one is typed Gartetix7TemplateFields, so
        /// whatever fills it must produce that type, not a plain integer.
        /// </summary>
        public Gartetix7TemplateFields LEvw_i05 { get; set; }
        public int? LEvw_cr_U_Nr { get; set; }
        public string LEvw_cr_U_P { get; set; }
        public string LEvw_cr_U_F { get; set; }
        public DateTime? LEvw_cr_U_D { get; set; }
        public int? LEvw_op_rw { get; set; }
        public int? LEvw_op_rw_UN { get; set; }
        public int? LEvw_op_rw_DL { get; set; }
        public int? LEvw_op_rw_T { get; set; }
        public int? LEvw_Loeschflag { get; set; }
        public int? LEvw_op_ro { get; set; }
        public DateTime? LEvw_op_ro_D { get; set; }
        public int? LEvw_i06 { get; set; }
        public int? LEvw_i07 { get; set; }
        public int? LEvw_i08 { get; set; }
        public int? LEvw_i09 { get; set; }
        public int? LEvw_i10 { get; set; }
        public int? LEvw_i11 { get; set; }
        public int? LEvw_i12 { get; set; }
        public int? LEvw_i13 { get; set; }
        public int? LEvw_i14 { get; set; }
        public int? LEvw_i15 { get; set; }
        public DateTime? LEvw_t01 { get; set; }
        public string LEvw_x30_01 { get; set; }
        public DateTime? LEvw_t02 { get; set; }
        public string LEvw_x30_02 { get; set; }
        public DateTime? LEvw_t03 { get; set; }
        public string LEvw_x30_03 { get; set; }
        /// <summary>
        /// The d slots are double?, so fractional values keep full double precision, unlike the
        /// single-precision s slots of the BBDBiD classes.
        /// </summary>
        public double? LEvw_d01 { get; set; }
        public double? LEvw_d02 { get; set; }
        public double? LEvw_d03 { get; set; }
        public double? LEvw_d04 { get; set; }
        public double? LEvw_d05 { get; set; }
        public double? LEvw_d06 { get; set; }
        public double? LEvw_d07 { get; set; }
        public double? LEvw_d08 { get; set; }
        public double? LEvw_d09 { get; set; }
        public double? LEvw_d10 { get; set; }
        public int? LEvw_i16 { get; set; }
        public double? LEvw_d11 { get; set; }
        public int? LEvw_i17 { get; set; }
        public double? LEvw_d12 { get; set; }
        public int? LEvw_i18 { get; set; }
        public double? LEvw_d13 { get; set; }
        public int? LEvw_i19 { get; set; }
        public double? LEvw_d14 { get; set; }
        public int? LEvw_i20 { get; set; }
        public double? LEvw_d15 { get; set; }
        public string LEvw_x100_1 { get; set; }
        public int? LEvw_Sprache { get; set; }
        public string LEvw_Bezeichnung { get; set; }
        public string LEvw_Beschreibung { get; set; }
    }

    /// <summary>
    /// Same layout style as BBLEvw_Verwaltung_Model: numbered int?, double? and string slots, every
    /// one nullable.
    /// </summary>
    public class BBLEih_Inhalt_Model
    {
        public int? LEih_ID { get; set; }
        /// <summary>
        /// Has the same int? type as LEvw_ID, so the two compare directly; when either is null, ==
        /// is false unless both are null.
        /// </summary>
        public int? LEih_vw_ID { get; set; }
        public int? LEih_Zuo1 { get; set; }
        public int? LEih_Zuo2 { get; set; }
        public int? LEih_Zuo3 { get; set; }
        public int? LEih_ZuoNr { get; set; }
        public int? LEih_i01 { get; set; }
        public int? LEih_i02 { get; set; }
        public int? LEih_i03 { get; set; }
        public int? LEih_i04 { get; set; }
        /// <summary>
        /// As with LEvw_i05, this numbered slot holds a Gartetix7TemplateFields value instead of an
        /// int?.
        /// </summary>
        public Gartetix7TemplateFields LEih_i05 { get; set; }
        public int? LEih_i06 { get; set; }
        public int? LEih_i07 { get; set; }
        public int? LEih_i08 { get; set; }
        public int? LEih_i09 { get; set; }
        public int? LEih_i10 { get; set; }
        public double? LEih_d01 { get; set; }
        public double? LEih_d02 { get; set; }
        public double? LEih_d03 { get; set; }
        public double? LEih_d04 { get; set; }
        public double? LEih_d05 { get; set; }
        public string LEih_Schriftart { get; set; }
        public double? LEih_d06 { get; set; }
        public double? LEih_d07 { get; set; }
        public double? LEih_d08 { get; set; }
        public double? LEih_d09 { get; set; }
        public double? LEih_d10 { get; set; }
        public double? LEih_d11 { get; set; }
        public double? LEih_d12 { get; set; }
        public double? LEih_d13 { get; set; }
        public double? LEih_d14 { get; set; }
        public double? LEih_d15 { get; set; }
        public string LEih_x30_1 { get; set; }
        public string LEih_x30_2 { get; set; }
        public string LEih_x30_3 { get; set; }
        public int? LEih_Sprache { get; set; }
        public string LEih_s255_01 { get; set; }
        public string LEih_sM_01 { get; set; }
        public string LEih_sM_02 { get; set; }
    }

    /// <summary>
    /// Slots come in numbered series of int?, Single?, Int64?, double? and string; moving a value
    /// between series may need a cast, for example an Int64? from an L slot does not fit an int?
    /// slot without an explicit conversion.
    /// </summary>
    public class BBDBiDf_Felder
    {
        public int? DBiDf_ID { get; set; }
        /// <summary>
        /// This is int? while BBDBiD_Datenblock.DBiD_ID is Int64?; comparing the two widens the
        /// int? to long? first, which is exact for every int value.
        /// </summary>
        public int? DBiDf_DBiD_ID { get; set; }
        /// <summary>
        /// Typed int? here, but DBiD_FID is double?; comparing them converts the int to double,
        /// which is exact for every int value.
        /// </summary>
        public int? DBiDf_DBiD_FID { get; set; }
        public int? DBiDf_Nr { get; set; }
        public int? DBiDf_i01 { get; set; }
        public int? DBiDf_i02 { get; set; }
        public int? DBiDf_i03 { get; set; }
        public int? DBiDf_i04 { get; set; }
        public int? DBiDf_i05 { get; set; }
        public int? DBiDf_i06 { get; set; }
        public int? DBiDf_i07 { get; set; }
        public int? DBiDf_i08 { get; set; }
        public int? DBiDf_i09 { get; set; }
        public int? DBiDf_i10 { get; set; }
        public int? DBiDf_i11 { get; set; }
        public int? DBiDf_i12 { get; set; }
        public int? DBiDf_i13 { get; set; }
        public int? DBiDf_i14 { get; set; }
        public int? DBiDf_i15 { get; set; }
        public int? DBiDf_i16 { get; set; }
        public int? DBiDf_i17 { get; set; }
        public int? DBiDf_i18 { get; set; }
        public int? DBiDf_i19 { get; set; }
        public int? DBiDf_i20 { get; set; }
        public int? DBiDf_i21 { get; set; }
        public int? DBiDf_i22 { get; set; }
        public int? DBiDf_i23 { get; set; }
        public int? DBiDf_i24 { get; set; }
        public int? DBiDf_i25 { get; set; }
        public int? DBiDf_i26 { get; set; }
        public int? DBiDf_i27 { get; set; }
        public int? DBiDf_i28 { get; set; }
        public int? DBiDf_i29 { get; set; }
        public int? DBiDf_i30 { get; set; }
        public int? DBiDf_i31 { get; set; }
        public int? DBiDf_i32 { get; set; }
        public int? DBiDf_i33 { get; set; }
        public int? DBiDf_i34 { get; set; }
        public int? DBiDf_i35 { get; set; }
        public int? DBiDf_i36 { get; set; }
        public int? DBiDf_i37 { get; set; }
        public int? DBiDf_i38 { get; set; }
        public int? DBiDf_i39 { get; set; }
        public int? DBiDf_i40 { get; set; }
        /// <summary>
        /// Single? keeps about seven significant digits, so larger numbers round; 123456789 stored
        /// here reads back as 123456792.
        /// </summary>
        public Single? DBiDf_s01 { get; set; }
        public Single? DBiDf_s02 { get; set; }
        public Single? DBiDf_s03 { get; set; }
        public Single? DBiDf_s04 { get; set; }
        public Single? DBiDf_s05 { get; set; }
        public Single? DBiDf_s06 { get; set; }
        public Single? DBiDf_s07 { get; set; }
        public Single? DBiDf_s08 { get; set; }
        public Single? DBiDf_s09 { get; set; }
        public Single? DBiDf_s10 { get; set; }
        public Single? DBiDf_s11 { get; set; }
        public Single? DBiDf_s12 { get; set; }
        public Single? DBiDf_s13 { get; set; }
        public Single? DBiDf_s14 { get; set; }
        public Single? DBiDf_s15 { get; set; }
        /// <summary>
        /// The L slots are 64-bit, so they hold values beyond int range that the i slots cannot
        /// take.
        /// </summary>
        public Int64? DBiDf_L01 { get; set; }
        public Int64? DBiDf_L02 { get; set; }
        public Int64? DBiDf_L03 { get; set; }
        public Int64? DBiDf_L04 { get; set; }
        public Int64? DBiDf_L05 { get; set; }
        public Int64? DBiDf_L06 { get; set; }
        public Int64? DBiDf_L07 { get; set; }
        public Int64? DBiDf_L08 { get; set; }
        public Int64? DBiDf_L09 { get; set; }
        public Int64? DBiDf_L10 { get; set; }
        public double? DBiDf_d01 { get; set; }
        public string DBiDf_x30_01 { get; set; }
        public double? DBiDf_d02 { get; set; }
        public string DBiDf_x30_02 { get; set; }
        public double? DBiDf_d03 { get; set; }
        public string DBiDf_x30_03 { get; set; }
        public double? DBiDf_d04 { get; set; }
        public string DBiDf_x30_04 { get; set; }
        public double? DBiDf_d05 { get; set; }
        public string DBiDf_x30_05 { get; set; }
        public int? DBiDf_changed { get; set; }
        public Int64? DBiDf_Flag { get; set; }
        public int? DBiDf_i41 { get; set; }
        public int? DBiDf_i42 { get; set; }
        public int? DBiDf_i43 { get; set; }
        public int? DBiDf_i44 { get; set; }
        public int? DBiDf_i45 { get; set; }
        public int? DBiDf_i46 { get; set; }
        public int? DBiDf_i47 { get; set; }
        public int? DBiDf_i48 { get; set; }
        public int? DBiDf_i49 { get; set; }
        public int? DBiDf_i50 { get; set; }
        public string DBiDf_x30_06 { get; set; }
        public string DBiDf_x30_07 { get; set; }
        public string DBiDf_x30_08 { get; set; }
        public string DBiDf_x30_09 { get; set; }
        public string DBiDf_x30_10 { get; set; }

        /// <summary>
        /// Unlike the container's lists this one has no initializer, so it is null until assigned
        /// and must be checked before adding to it or iterating it.
        /// </summary>
        public List<BBDBiDf_Felder_Sx> BBDBiDf_Felder_s0 { get; set; }
    }

    /// <summary>
    /// Only nullable numbers and strings; nothing here links a row to a BBDBiDf_Felder except the
    /// values a caller stores and compares.
    /// </summary>
    public class BBDBiDf_Felder_Sx
    {
        /// <summary>
        /// Int64? here but BBDBiDf_Felder.DBiDf_ID is int?; a comparison between them widens the
        /// int? to long?.
        /// </summary>
        public Int64? DBiDf_IDs { get; set; }
        public int? DBiDf_Sprache { get; set; }
        public string DBiDf_s30_1 { get; set; }
        public string DBiDf_s50_1 { get; set; }
        public string DBiDf_s100_1 { get; set; }
        public string DBiDf_sM1 { get; set; }
        public string DBiDf_sM2 { get; set; }
    }

    /// <summary>
    /// Follows the same numbered-series layout as BBDBiDf_Felder, with 30 int slots instead of 50
    /// and date and string triples added.
    /// </summary>
    public class BBDBiD_Datenblock
    {
        /// <summary>
        /// The only 64-bit ID among these row types apart from DBiDf_IDs; storing it in an int?
        /// field needs an explicit cast and fails or wraps for values beyond int range.
        /// </summary>
        public Int64? DBiD_ID { get; set; }
        /// <summary>
        /// A double? despite its ID-like role, so equality against integer fields compares doubles;
        /// integers up to 2^53 convert exactly.
        /// </summary>
        public double? DBiD_FID { get; set; }
        public string DBiD_Code { get; set; }
        public string DBiD_Code_AW { get; set; }
        public int? DBiD_var { get; set; }
        public int? DBiD_vers { get; set; }
        public int? DBiD_spr { get; set; }
        public int? DBiD_SprNr { get; set; }
        public int? DBiD_user { get; set; }
        public int? DBiD_sort { get; set; }
        public int? DBiD_Art { get; set; }
        public int? DBiD_i01 { get; set; }
        public int? DBiD_i02 { get; set; }
        public int? DBiD_i03 { get; set; }
        public int? DBiD_i04 { get; set; }
        public int? DBiD_i05 { get; set; }
        public int? DBiD_i06 { get; set; }
        public int? DBiD_i07 { get; set; }
        public int? DBiD_i08 { get; set; }
        public int? DBiD_i09 { get; set; }
        public int? DBiD_i10 { get; set; }
        public int? DBiD_i11 { get; set; }
        public int? DBiD_i12 { get; set; }
        public int? DBiD_i13 { get; set; }
        public int? DBiD_i14 { get; set; }
        public int? DBiD_i15 { get; set; }
        public int? DBiD_i16 { get; set; }
        public int? DBiD_i17 { get; set; }
        public int? DBiD_i18 { get; set; }
        public int? DBiD_i19 { get; set; }
        public int? DBiD_i20 { get; set; }
        public int? DBiD_i21 { get; set; }
        public int? DBiD_i22 { get; set; }
        public int? DBiD_i23 { get; set; }
        public int? DBiD_i24 { get; set; }
        public int? DBiD_i25 { get; set; }
        public int? DBiD_i26 { get; set; }
        public int? DBiD_i27 { get; set; }
        public int? DBiD_i28 { get; set; }
        public int? DBiD_i29 { get; set; }
        public int? DBiD_i30 { get; set; }
        public Single? DBiD_s01 { get; set; }
        public Single? DBiD_s02 { get; set; }
        public Single? DBiD_s03 { get; set; }
        public Single? DBiD_s04 { get; set; }
        public Single? DBiD_s05 { get; set; }
        public Single? DBiD_s06 { get; set; }
        public Single? DBiD_s07 { get; set; }
        public Single? DBiD_s08 { get; set; }
        public Single? DBiD_s09 { get; set; }
        public Single? DBiD_s10 { get; set; }
        public Single? DBiD_s11 { get; set; }
        public Single? DBiD_s12 { get; set; }
        public Single? DBiD_s13 { get; set; }
        public Single? DBiD_s14 { get; set; }
        public Single? DBiD_s15 { get; set; }
        public Int64? DBiD_L01 { get; set; }
        public Int64? DBiD_L02 { get; set; }
        public Int64? DBiD_L03 { get; set; }
        public Int64? DBiD_L04 { get; set; }
        public Int64? DBiD_L05 { get; set; }
        public Int64? DBiD_L06 { get; set; }
        public Int64? DBiD_L07 { get; set; }
        public Int64? DBiD_L08 { get; set; }
        public Int64? DBiD_L09 { get; set; }
        public Int64? DBiD_L10 { get; set; }
        /// <summary>
        /// Double? and double? are the same type; the mixed spelling across this class has no
        /// effect.
        /// </summary>
        public Double? DBiD_d01 { get; set; }
        public DateTime? DBiD_t01 { get; set; }
        public string DBiD_x30_1 { get; set; }
        public string DBiD_x32_1 { get; set; }
        public double? DBiD_d02 { get; set; }
        public DateTime? DBiD_t02 { get; set; }
        public string DBiD_x30_2 { get; set; }
        public string DBiD_x32_2 { get; set; }
        public double? DBiD_d03 { get; set; }
        public DateTime? DBiD_t03 { get; set; }
        public string DBiD_x30_3 { get; set; }
        public string DBiD_x32_3 { get; set; }
        /// <summary>
        /// Int64?, so a flag value wider than 32 bits fits here.
        /// </summary>
        public Int64? DBiD_Flag { get; set; }
        public Int64? DBiD_DBev_ID { get; set; }
        /// <summary>
        /// Double? like DBiD_FID, so the same double comparison rules apply.
        /// </summary>
        public Double? DBiD_DBev_FID { get; set; }
        public int? DBiD_Sprache { get; set; }
        public string DBiD_KurzBez { get; set; }
        public string DBiD_Bez { get; set; }
        public string DBiD_Beschr { get; set; }
    }

}
