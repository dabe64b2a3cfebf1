/*
 * Parses a bracketed keyword-and-field text format into typed connection records and serves them
 * by keyword. Read walks the lines and collects each record's fields until the next bracketed
 * header. AddRecord then picks the record class from the exact keyword table, a keyword prefix or,
 * for transverse stiffeners, the Category field, creates it by reflection and passes each field to
 * SetField. SetField follows dotted names through properties, creating missing nested objects, and
 * ParseValue converts the text to the property's type in invariant culture. The finished records
 * sit in one dictionary, which the typed properties and the category lookups read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using StruMacFile.Records;

namespace StruMacFile
{
    /// <summary>
    /// A designed connection read from a connection file. The file is plain text: each record
    /// starts with its keyword in brackets, followed by "Field = value" lines, where a field may
    /// name a nested value (Plate.Thickness, Column.Section.Profile.Values). Lists are written as
    /// numbers separated by blanks, row tables as row:value pairs, codes by name or number.
    /// Lines starting with # or ; are comments.
    /// <code>
    /// [END_PLATE_BEAM_LEFT]
    /// Plate.Height = 500
    /// Plate.Thickness = 20
    /// Dtop = 50
    /// </code>
    /// </summary>
    public class StruCntFile
    {
        /// <summary>
        /// Exact keywords, upper case because Read upper-cases every header before lookup. Several
        /// keywords share one record class, so the class alone does not identify a record.
        /// RecordType consults this table before the prefixes, so an exact keyword is never treated
        /// as a prefixed one.
        /// </summary>
        private static readonly Dictionary<string, Type> sRecordTypes = new Dictionary<string, Type>
        {
            { "HEADER", typeof(StruCntHeaderRec) },
            { "CONNECTION_TYPE", typeof(StruCntConnectionTypeRec) },
            { "COLUMN", typeof(StruCntColumnRec) },
            { "COLUMN_ABOVE", typeof(StruCntColumnRec) },
            { "COLUMN_BELOW", typeof(StruCntColumnRec) },
            { "BEAM_PRIMARY", typeof(StruCntBeamRec) },
            { "BEAM_LEFT", typeof(StruCntBeamRec) },
            { "BEAM_RIGHT", typeof(StruCntBeamRec) },
            { "CUT_BEAM_LEFT", typeof(StruCntCutMemberRec) },
            { "CUT_BEAM_RIGHT", typeof(StruCntCutMemberRec) },
            { "END_PLATE_BEAM_LEFT", typeof(StruCntEndPlateRec) },
            { "END_PLATE_BEAM_RIGHT", typeof(StruCntEndPlateRec) },
            { "BASE_PLATE", typeof(StruCntPlateRec) },
            { "SHEAR_LUG", typeof(StruCntShearLugRec) },
            { "PLATE_BEAM_LEFT_WEB", typeof(StruCntPlateBeamLeftWebRec) },
            { "PLATE_BEAM_RIGHT_WEB", typeof(StruCntPlateBeamWebRec) },
            { "PLATE_BEAM_LEFT_FLANGE_UP", typeof(StruCntPlateBeamLeftFlangeUpRec) },
            { "PLATE_BEAM_LEFT_FLANGE_LO", typeof(StruCntPlateBeamLeftFlangeLoRec) },
            { "PLATE_BEAM_RIGHT_FLANGE_UP", typeof(StruCntPlateBeamRightFlangeUpRec) },
            { "PLATE_BEAM_RIGHT_FLANGE_LO", typeof(StruCntPlateBeamFlangeRec) },
            { "PLATE_CLR_BEAM_LEFT_FLANGE_UP", typeof(StruCntPlateClearenceRec) },
            { "PLATE_CLR_BEAM_RIGHT_FLANGE_UP", typeof(StruCntPlateClearenceRec) },
            { "PLATE_COLUMN_WEB", typeof(StruCntPlateColumnWebRec) },
            { "PLATE_COLUMN_FLANGE", typeof(StruCntPlateColumnFlangeRec) },
            { "BOLTGRID_BEAM_LEFT_WEB", typeof(StruCntBoltgridBmLeftWebRec) },
            { "BOLTGRID_BEAM_RIGHT_WEB", typeof(StruCntBoltgridSymmetricalRec) },
            { "BOLTGRID_BEAM_LEFT_FLANGE_UP", typeof(StruCntBoltgridBmLeftFlangeUpRec) },
            { "BOLTGRID_BEAM_LEFT_FLANGE_LO", typeof(StruCntBoltgridBmLeftFlangeLoRec) },
            { "BOLTGRID_BEAM_RIGHT_FLANGE_UP", typeof(StruCntBoltgridBmRightFlangeUpRec) },
            { "BOLTGRID_BEAM_RIGHT_FLANGE_LO", typeof(StruCntBoltgridSymmetricalRec) },
            { "BOLTGRID_COLUMN_WEB_UP", typeof(StruCntBoltgridColWebUpRec) },
            { "BOLTGRID_COLUMN_WEB_LO", typeof(StruCntBoltgridSymmetricalRec) },
            { "BOLTGRID_COLUMN_FLANGE_UP", typeof(StruCntBoltgridColFlangeUpRec) },
            { "BOLTGRID_COLUMN_FLANGE_LO", typeof(StruCntBoltgridSymmetricalRec) },
            { "BOLTGRIDTABLE_END_PLATE_LEFT", typeof(StruCntBoltgridTableRec) },
            { "BOLTGRIDTABLE_END_PLATE_RIGHT", typeof(StruCntBoltgridTableRec) },
            { "END_BOLTGRID_LAYOUT_BEAM_LEFT", typeof(StruCntEndBoltgridAISCRec) },
            { "END_BOLTGRID_LAYOUT_BEAM_RIGHT", typeof(StruCntEndBoltgridAISCRec) },
            { "STIFF_END_PLATE_LEFT", typeof(StruCntStiffEndPlateRec) },
            { "STIFF_END_PLATE_RIGHT", typeof(StruCntStiffEndPlateRec) },
            { "HAUNCH_LEFT", typeof(StruCntHaunchRec) },
            { "HAUNCH_RIGHT", typeof(StruCntHaunchRec) },
            { "STIFFENERS_GENERAL_DATA", typeof(StruCntStiffenersGeneralDataRec) },
            { "HDBOLTGRID", typeof(StruCntHDBoltgridRec) },
            { "HDBOLTS", typeof(StruCntHDBoltsRec) },
            { "WASHER", typeof(StruCntTopWasherRec) },
            { "HOOKGRID", typeof(StruCntHookgridRec) }
        };

        /// <summary>
        /// Records that may occur several times; the keyword goes on after the prefix.
        /// </summary>
        private static readonly KeyValuePair<string, Type>[] sRecordPrefixes = new KeyValuePair<string, Type>[]
        {
            new KeyValuePair<string, Type>("TRANSVERSE_STIFFENER_", typeof(StruCntTransverseRec)),
            new KeyValuePair<string, Type>("RIB_PLATE_", typeof(StruCntRibPlateRec)),
            new KeyValuePair<string, Type>("BACKING_PLATE_", typeof(StruCntBackingPlateRec)),
            new KeyValuePair<string, Type>("DOUBLER_PLATE_", typeof(StruCntDoublerPlateRec)),
            new KeyValuePair<string, Type>("BASESTIFFENER_", typeof(StruCntBaseStiffenerRec))
        };

        /// <summary>
        /// Keyed by the upper-cased keyword, filled only by AddRecord. Read rejects a second header
        /// with a keyword already stored here, so each keyword maps to one record.
        /// </summary>
        private readonly Dictionary<string, IStruCntRecord> mFileRecords = new Dictionary<string, IStruCntRecord>();

        /// <summary>
        /// The records in file order, by keyword.
        /// </summary>
        public Dictionary<string, IStruCntRecord> FileRecords
        {
            get { return mFileRecords; }
        }

        /// <summary>
        /// Each accessor goes through Record, so it yields null both when the file has no such
        /// record and when the stored record is not of the requested class.
        /// </summary>
        public StruCntHeaderRec Header { get { return Record<StruCntHeaderRec>("HEADER"); } }
        public StruCntConnectionTypeRec ConnectionType { get { return Record<StruCntConnectionTypeRec>("CONNECTION_TYPE"); } }

        public StruCntColumnRec Column { get { return Record<StruCntColumnRec>("COLUMN"); } }
        public StruCntColumnRec ColumnAbove { get { return Record<StruCntColumnRec>("COLUMN_ABOVE"); } }
        public StruCntColumnRec ColumnBelow { get { return Record<StruCntColumnRec>("COLUMN_BELOW"); } }
        public StruCntBeamRec BeamPrimary { get { return Record<StruCntBeamRec>("BEAM_PRIMARY"); } }
        public StruCntBeamRec BeamLeft { get { return Record<StruCntBeamRec>("BEAM_LEFT"); } }
        public StruCntBeamRec BeamRight { get { return Record<StruCntBeamRec>("BEAM_RIGHT"); } }
        public StruCntCutMemberRec CutBeamLeft { get { return Record<StruCntCutMemberRec>("CUT_BEAM_LEFT"); } }
        public StruCntCutMemberRec CutBeamRight { get { return Record<StruCntCutMemberRec>("CUT_BEAM_RIGHT"); } }

        public StruCntEndPlateRec EndPlateBmLeft { get { return Record<StruCntEndPlateRec>("END_PLATE_BEAM_LEFT"); } }
        public StruCntEndPlateRec EndPlateBmRight { get { return Record<StruCntEndPlateRec>("END_PLATE_BEAM_RIGHT"); } }
        public StruCntPlateRec BasePlate { get { return Record<StruCntPlateRec>("BASE_PLATE"); } }
        public StruCntShearLugRec ShearLug { get { return Record<StruCntShearLugRec>("SHEAR_LUG"); } }
        public StruCntPlateBeamWebRec PlateBmLeftWeb { get { return Record<StruCntPlateBeamWebRec>("PLATE_BEAM_LEFT_WEB"); } }
        public StruCntPlateBeamWebRec PlateBmRightWeb { get { return Record<StruCntPlateBeamWebRec>("PLATE_BEAM_RIGHT_WEB"); } }
        public StruCntPlateBeamFlangeRec PlateBmLeftFlangeUp { get { return Record<StruCntPlateBeamFlangeRec>("PLATE_BEAM_LEFT_FLANGE_UP"); } }
        public StruCntPlateBeamFlangeRec PlateBmLeftFlangeLo { get { return Record<StruCntPlateBeamFlangeRec>("PLATE_BEAM_LEFT_FLANGE_LO"); } }
        public StruCntPlateBeamFlangeRec PlateBmRightFlangeUp { get { return Record<StruCntPlateBeamFlangeRec>("PLATE_BEAM_RIGHT_FLANGE_UP"); } }
        public StruCntPlateBeamFlangeRec PlateBmRightFlangeLo { get { return Record<StruCntPlateBeamFlangeRec>("PLATE_BEAM_RIGHT_FLANGE_LO"); } }
        public StruCntPlateClearenceRec PlateClrBeamLeftFlangeUp { get { return Record<StruCntPlateClearenceRec>("PLATE_CLR_BEAM_LEFT_FLANGE_UP"); } }
        public StruCntPlateClearenceRec PlateClrBeamRightFlangeUp { get { return Record<StruCntPlateClearenceRec>("PLATE_CLR_BEAM_RIGHT_FLANGE_UP"); } }
        public StruCntPlateColumnWebRec PlateColumnWeb { get { return Record<StruCntPlateColumnWebRec>("PLATE_COLUMN_WEB"); } }
        public StruCntPlateColumnFlangeRec PlateColumnFlange { get { return Record<StruCntPlateColumnFlangeRec>("PLATE_COLUMN_FLANGE"); } }

        public StruCntBoltgridSymmetricalRec BoltgridBmLeftWeb { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_BEAM_LEFT_WEB"); } }
        public StruCntBoltgridSymmetricalRec BoltgridBmRightWeb { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_BEAM_RIGHT_WEB"); } }
        public StruCntBoltgridSymmetricalRec BoltgridBmLeftFlangeUp { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_BEAM_LEFT_FLANGE_UP"); } }
        public StruCntBoltgridSymmetricalRec BoltgridBmLeftFlangeLo { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_BEAM_LEFT_FLANGE_LO"); } }
        public StruCntBoltgridSymmetricalRec BoltgridBmRightFlangeUp { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_BEAM_RIGHT_FLANGE_UP"); } }
        public StruCntBoltgridSymmetricalRec BoltgridBmRightFlangeLo { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_BEAM_RIGHT_FLANGE_LO"); } }
        public StruCntBoltgridSymmetricalRec BoltgridColWebUp { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_COLUMN_WEB_UP"); } }
        public StruCntBoltgridSymmetricalRec BoltgridColWebLo { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_COLUMN_WEB_LO"); } }
        public StruCntBoltgridSymmetricalRec BoltgridColFlangeUp { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_COLUMN_FLANGE_UP"); } }
        public StruCntBoltgridSymmetricalRec BoltgridColFlangeLo { get { return Record<StruCntBoltgridSymmetricalRec>("BOLTGRID_COLUMN_FLANGE_LO"); } }
        public StruCntBoltgridTableRec BoltgridTableEndPlateLeft { get { return Record<StruCntBoltgridTableRec>("BOLTGRIDTABLE_END_PLATE_LEFT"); } }
        public StruCntBoltgridTableRec BoltgridTableEndPlateRight { get { return Record<StruCntBoltgridTableRec>("BOLTGRIDTABLE_END_PLATE_RIGHT"); } }
        public StruCntEndBoltgridAISCRec EndBoltgridBmLeft { get { return Record<StruCntEndBoltgridAISCRec>("END_BOLTGRID_LAYOUT_BEAM_LEFT"); } }
        public StruCntEndBoltgridAISCRec EndBoltgridBmRight { get { return Record<StruCntEndBoltgridAISCRec>("END_BOLTGRID_LAYOUT_BEAM_RIGHT"); } }
        public StruCntHDBoltgridRec HDBoltgrid { get { return Record<StruCntHDBoltgridRec>("HDBOLTGRID"); } }
        public StruCntHDBoltsRec HDBolts { get { return Record<StruCntHDBoltsRec>("HDBOLTS"); } }
        public StruCntTopWasherRec TopWashers { get { return Record<StruCntTopWasherRec>("WASHER"); } }
        public StruCntHookgridRec Hookgrid { get { return Record<StruCntHookgridRec>("HOOKGRID"); } }

        public StruCntStiffEndPlateRec StiffEndPlateLeft { get { return Record<StruCntStiffEndPlateRec>("STIFF_END_PLATE_LEFT"); } }
        public StruCntStiffEndPlateRec StiffEndPlateRight { get { return Record<StruCntStiffEndPlateRec>("STIFF_END_PLATE_RIGHT"); } }
        public StruCntHaunchRec HaunchLeft { get { return Record<StruCntHaunchRec>("HAUNCH_LEFT"); } }
        public StruCntHaunchRec HaunchRight { get { return Record<StruCntHaunchRec>("HAUNCH_RIGHT"); } }
        public StruCntStiffenersGeneralDataRec StiffenersGeneralData { get { return Record<StruCntStiffenersGeneralDataRec>("STIFFENERS_GENERAL_DATA"); } }

        /// <summary>
        /// The first transverse stiffener of the category, or null.
        /// </summary>
        public StruCntTransverseRec TransverseStiffenerEC3(TRANSVERSE_CATEGORY category)
        {
            // Every stored record is scanned on each call, and only StruCntTransverseRec instances
            // are compared. With no record of that category the result is null.
            return mFileRecords.Values.OfType<StruCntTransverseRec>().FirstOrDefault(x => x.Category == category);
        }

        /// <summary>
        /// The first backing plate of the category, or null.
        /// </summary>
        public StruCntBackingPlateRec BackingPlateEC3(RIB_BACKING_PLATE_CATEGORY category)
        {
            // Same single pass as the transverse lookup, comparing Category on
            // StruCntBackingPlateRec instances only.
            return mFileRecords.Values.OfType<StruCntBackingPlateRec>().FirstOrDefault(x => x.Category == category);
        }

        private T Record<T>(string keyword) where T : class, IStruCntRecord
        {
            IStruCntRecord rec;
            // The as-cast returns null instead of throwing when the record under this keyword is
            // of another class.
            return mFileRecords.TryGetValue(keyword, out rec) ? rec as T : null;
        }

        #region Reading

        /// <summary>
        /// Reads a connection file. Throws InvalidDataException, naming the line, when a line is
        /// not understood; records of unknown keywords are skipped.
        /// </summary>
        public static StruCntFile Read(string fileName)
        {
            // The reader is disposed both on return and when parsing throws.
            using (StreamReader reader = new StreamReader(fileName))
            {
                return Read(reader);
            }
        }

        /// <summary>
        /// The caller keeps ownership of the reader; it is read to its end but not closed here.
        /// </summary>
        public static StruCntFile Read(TextReader reader)
        {
            StruCntFile file = new StruCntFile();
            // keyword and fields describe the record still being collected; both stay null until
            // the first header is seen.
            string keyword = null;
            List<Field> fields = null;
            string line;
            int lineNumber = 0;
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber++;
                // Trimming first lets indented headers, fields and comment markers be recognised.
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#") || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A new header completes the previous record. Before the first header keyword
                    // is null, so AddRecord does nothing.
                    file.AddRecord(keyword, fields);
                    // Brackets are stripped and the name is trimmed and upper-cased, so "[
                    // end_plate_beam_left ]" becomes END_PLATE_BEAM_LEFT.
                    keyword = line.Substring(1, line.Length - 2).Trim().ToUpperInvariant();
                    // Only records already stored are found here. A keyword that matches no record
                    // class is never stored, so repeating it passes this check.
                    if (file.mFileRecords.ContainsKey(keyword))
                        throw new InvalidDataException(string.Format("Line {0}: record {1} occurs twice.", lineNumber, keyword));
                    fields = new List<Field>();
                    continue;
                }
                // Splitting at the first '=' lets the value itself contain '='. eq <= 0 rejects a
                // line without '=' and one that starts with it, and a field before any header is
                // rejected too.
                int eq = line.IndexOf('=');
                if (keyword == null || eq <= 0)
                    throw new InvalidDataException(string.Format("Line {0}: \"{1}\" is not a field of a record.", lineNumber, line));
                fields.Add(new Field { Name = line.Substring(0, eq).Trim(), Value = line.Substring(eq + 1).Trim(), Line = lineNumber });
            }
            // Completes the last record. An empty file or one with only comments yields a file
            // with no records.
            file.AddRecord(keyword, fields);
            return file;
        }

        /// <summary>
        /// Keeps the source line so that errors raised while the record is built later can still
        /// name it.
        /// </summary>
        private class Field
        {
            public string Name;
            public string Value;
            public int Line;
        }

        /// <summary>
        /// The record is built once all of its fields are known, since some pick its kind.
        /// </summary>
        private void AddRecord(string keyword, List<Field> fields)
        {
            // A keyword unknown to both tables gives a null type, and its fields are dropped
            // without error.
            Type type = keyword == null ? null : RecordType(keyword, fields);
            if (type == null)
                return;
            // The record class needs a public parameterless constructor and must derive from
            // StruCntRecord, or this cast throws.
            StruCntRecord rec = (StruCntRecord)Activator.CreateInstance(type);
            rec.KeyWord = keyword;
            foreach (Field field in fields)
            {
                try
                {
                    // Fields are applied in file order, so a field given twice ends with its last
                    // value.
                    SetField(rec, field.Name, field.Value);
                }
                catch (Exception ex)
                {
                    throw new InvalidDataException(string.Format("Line {0}: {1}", field.Line, ex.Message), ex);
                }
            }
            mFileRecords.Add(keyword, rec);
        }

        /// <summary>
        /// Transverse stiffeners of the Morris and 90 degree knuckle categories have records of
        /// their own.
        /// </summary>
        private static Type RecordType(string keyword, List<Field> fields)
        {
            Type type;
            if (sRecordTypes.TryGetValue(keyword, out type))
                return type;
            // Prefixes are tried in array order and the first match wins, so
            // TRANSVERSE_STIFFENER_3 gets StruCntTransverseRec. A keyword matching no prefix
            // leaves type null.
            type = sRecordPrefixes.Where(x => keyword.StartsWith(x.Key)).Select(x => x.Value).FirstOrDefault();
            if (type == typeof(StruCntTransverseRec) && fields != null)
            {
                // Every Category field is parsed, matched case-insensitively by name. A MORRIS or
                // CASE90KNUCKLE value switches the class, and any other value keeps the type
                // chosen so far.
                foreach (Field field in fields.Where(x => string.Equals(x.Name, "Category", StringComparison.OrdinalIgnoreCase)))
                {
                    // Enum.Parse takes a name or a number, so "Category = morris" and "Category =
                    // 15" both give MORRIS. A text it rejects throws here, before any field is set
                    // and without the line wrapping AddRecord applies.
                    TRANSVERSE_CATEGORY category = (TRANSVERSE_CATEGORY)ParseValue(typeof(TRANSVERSE_CATEGORY), field.Value);
                    if (category == TRANSVERSE_CATEGORY.MORRIS)
                        type = typeof(StruCntMorrisRec);
                    else if (category == TRANSVERSE_CATEGORY.CASE90KNUCKLE)
                        type = typeof(StruCntTransKRec);
                }
            }
            return type;
        }

        /// <summary>
        /// Follows the dotted field name through the nested values and sets the last one.
        /// </summary>
        private static void SetField(object target, string name, string text)
        {
            // Each dotted part names one property level. "Column.Section.Profile.Values" walks
            // Column, then Section, then Profile, and sets Values.
            string[] path = name.Split('.');
            for (int i = 0; i < path.Length; i++)
            {
                // Names match public instance properties without regard to case, so
                // "plate.thickness" sets the same property as "Plate.Thickness".
                PropertyInfo property = target.GetType().GetProperty(path[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Intermediate properties need a public setter as well, because a missing nested
                // object is assigned through it below.
                if (property == null || property.GetSetMethod() == null)
                    throw new InvalidDataException(string.Format("unknown field {0}.", name));
                if (i == path.Length - 1)
                {
                    // Only the last part is converted from text, using the property's declared
                    // type.
                    property.SetValue(target, ParseValue(property.PropertyType, text), null);
                    return;
                }
                object value = property.GetValue(target, null);
                if (value == null)
                {
                    // A null nested value is replaced by a new instance of the declared property
                    // type, which needs a public parameterless constructor. "Plate.Thickness = 20"
                    // on a fresh record first creates Plate, then sets its Thickness to 20.
                    value = Activator.CreateInstance(property.PropertyType);
                    property.SetValue(target, value, null);
                }
                target = value;
            }
        }

        private static object ParseValue(Type type, string text)
        {
            // Invariant culture fixes '.' as the decimal mark whatever the machine's locale, so
            // "12.5" reads as 12.5 and "12,5" fails for a double.
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(string))
                return text;
            if (type == typeof(double))
                return double.Parse(text, NumberStyles.Float, inv);
            if (type == typeof(int))
                return int.Parse(text, NumberStyles.Integer, inv);
            // "1" is true and "0" false. Anything else goes to bool.Parse, which accepts True or
            // False in any case and throws on other text.
            if (type == typeof(bool))
                return text == "1" || (text != "0" && bool.Parse(text));
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            // List and table items are split on blanks, tabs and commas, so "100 200,300" gives
            // three items. An empty value gives an empty list or table.
            string[] items = text.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (type == typeof(List<double>))
                return items.Select(x => double.Parse(x, NumberStyles.Float, inv)).ToList();
            if (type == typeof(Dictionary<int, double>))
            {
                Dictionary<int, double> table = new Dictionary<int, double>();
                foreach (string item in items)
                {
                    // Each item must be exactly row:value, as in "1:50 2:75" giving rows 1 and 2.
                    // Adding the same row twice throws from Dictionary.Add.
                    string[] pair = item.Split(':');
                    if (pair.Length != 2)
                        throw new FormatException(string.Format("{0} is no row:value pair.", item));
                    table.Add(int.Parse(pair[0], NumberStyles.Integer, inv), double.Parse(pair[1], NumberStyles.Float, inv));
                }
                return table;
            }
            // Property types other than those handled above cannot be set from a file, and every
            // such field fails here.
            throw new FormatException(string.Format("{0} can not be read.", type.Name));
        }

        #endregion
    }
}
