/*
 * Builds athlete records from a CSV file whose header row names the columns. Recognised columns at
 * the start of the header, beginning with a required Name column, fill athlete fields. Each
 * remaining named column becomes an attribute group with a generated id, and its distinct cell
 * values get ids that are shared across all rows. Parse problems are collected as messages rather
 * than thrown. ReadFile also catches whole-file failures, so a caller always gets an object and
 * must check Messages and Athletes.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    public class CsvAthletesFile
    {
        /// <summary>
        /// Keyed case-insensitively by column name; each entry holds the group id and the list of
        /// distinct values with their ids.
        /// </summary>
        private Dictionary<string, Tuple<Guid, List<Tuple<Guid, string>>>> Attributes { get; set; }
        public List<Model.Athlete> Athletes { get; private set; }
        public List<string> Messages { get; private set; }
        public uint SuccessCount { get; private set; }
        public uint FailedCount { get; private set; }

        /// <summary>
        /// The array position is the field code used in the row switch; a comma separates
        /// alternative header spellings for the same field.
        /// </summary>
        private static readonly string[] FixedColumns = new string[] {
            "Name"
            , "Gender"
            , "DoB,Date of Birth"
            , "Height"
            , "ExtID"
        };

        /// <summary>
        /// Rows whose first cell is blank are skipped entirely and counted neither as successes nor
        /// failures.
        /// </summary>
        private static CsvRow _ReadFileRow(CsvFileReader reader)
        {
            for (var row = reader.ReadNextRow(); row != null; row = reader.ReadNextRow())
            {
                if (row.Count >= 1 && !row[0].IsEmptyOrWhiteSpace()) return row;
            }
            return null;
        }

        private void _ReadFile(CsvFileReader reader)
        {
            Attributes = new Dictionary<string, Tuple<Guid, List<Tuple<Guid, string>>>>(StringComparer.InvariantCultureIgnoreCase);
            Athletes = new List<Model.Athlete>();
            Messages = new List<string>();
            SuccessCount = 0;
            FailedCount = 0;

            var columns = new List<Tuple<string, int>>();
            var header = _ReadFileRow(reader);
            if (header == null) throw new ImportException("Cannot find header row");
            var columnCount = header.Count;

            if (columnCount < 1) throw new ImportException("Too few columns in header row - found " + columnCount);

            for (int i = 0, p = 0; i < columnCount; i++)
            {
                var colname = header[i].IsEmptyOrWhiteSpace() ? "" : header[i].Trim();

                // Once any header cell fails to match, p stays negative and no later cell is
                // checked; for example, in "Name, Team, Gender" the Gender column becomes an
                // attribute group.
                if (p >= 0) p = Array.FindIndex(FixedColumns, name => Array.Find(name.Split(','), v => v.EQNoCase(colname)) != null);
                if (i == 0 && p != 0) throw new ImportException("Failed to find required 'Name' column in the first column");

                if (colname.IsEmptyOrWhiteSpace())
                {
                    columns.Add(null);
                    continue;
                }
                if (p >= 0)
                {
                    columns.Add(new Tuple<string, int>(colname, p));
                    continue;
                }

                // A repeated column name in any letter case maps to the stored key, so both
                // columns feed the same group.
                if (Attributes.ContainsKey(colname))
                {
                    foreach (var key in Attributes.Keys)
                    {
                        if (key.EQNoCase(colname))
                        {
                            colname = key;
                            break;
                        }
                    }
                }
                else
                    Attributes[colname] = new Tuple<Guid, List<Tuple<Guid, string>>>(Guid.NewGuid(), new List<Tuple<Guid, string>>());

                columns.Add(new Tuple<string, int>(colname, -1));
            }

            var row = _ReadFileRow(reader);
            if (row == null) throw new ImportException("File does not contain any " + ModelResources.EntityType.Athlete.Lower + " definitions");

            while (row != null)
            {
                var athlete = new Model.Athlete(Guid.NewGuid());
                // Cells past the header width are ignored, and short rows simply leave the
                // remaining fields unset.
                for (int i = 0; i < columnCount && i < row.Count; i++)
                {
                    var tuple = columns[i];
                    if (tuple == null) continue;

                    string val = row[i];
                    if (val.IsEmptyOrWhiteSpace()) continue;

                    if (tuple.Item2 >= 0)
                    {
                        // A bad field value adds a message with the line number, but the athlete
                        // is still kept if it has a name.
                        try
                        {
                            switch (tuple.Item2)
                            {
                                case 0: athlete.SetCombinedName(val, false); break;
                                case 1: athlete.Gender = EnumUtils.ParseEnum<Gender>(val, Gender.Male); break;
                                case 2: athlete.DateOfBirth = DateTime.Parse(val); break;
                                case 3: athlete.HeightInCM = int.Parse(val); break;
                                case 4: athlete.ExtId = val; break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Messages.Add(ex.Message + " on line " + reader.LineNumber);
                        }
                        continue;
                    }

                    Tuple<Guid, List<Tuple<Guid, string>>> group;
                    if (!Attributes.TryGetValue(tuple.Item1, out group) || group == null)
                    {
                        Messages.Add(string.Format("Cannot find {0} '{1}' on line {2}", ModelResources.EntityType.Group.Lower, tuple.Item1, reader.LineNumber));
                        continue;
                    }

                    // Values are matched case-insensitively and the first spelling seen is kept,
                    // so "Red" and "red" share one value id.
                    var posOfVal = group.Item2.FindIndex(ov => ov.Item2.EQNoCase(val));
                    if (posOfVal < 0)
                    {
                        posOfVal = group.Item2.Count;
                        group.Item2.Add(new Tuple<Guid, string>(Guid.NewGuid(), val));
                    }

                    var at = new AttributeType(group.Item1, AttributeScope.Athlete, tuple.Item1);
                    var av = new AttributeValue(group.Item2[posOfVal].Item1, at, group.Item2[posOfVal].Item2);
                    athlete.Attributes.Add(new Model.Attribute(at, av));
                }

                // Only the name decides whether an athlete is kept.
                if (athlete.Name.IsEmptyOrWhiteSpace())
                {
                    Messages.Add(string.Format("Detected an invalid {0} name on line {1}", ModelResources.EntityType.Athlete.Lower, reader.LineNumber));
                    FailedCount++;
                }
                else
                {
                    Athletes.Add(athlete);
                    SuccessCount++;
                }

                row = _ReadFileRow(reader);
            }

            // This throw is caught by ReadFile and turned into a message, leaving Athletes empty.
            if (Athletes.Count == 0) throw new ImportException("File does not contain any valid " + ModelResources.EntityType.Athlete.Lower + " definitions");
        }

        /// <summary>
        /// Returns the result even after an error; the error text ends up as the last entry in
        /// Messages.
        /// </summary>
        public static CsvAthletesFile ReadFile(CsvFileReader reader)
        {
            var result = new CsvAthletesFile();
            try
            {
                result._ReadFile(reader);
            }
            catch (Exception ex)
            {
                result.Messages.Add(ex.Message);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Stream and reader are disposed once parsing finishes; FileShare.ReadWrite allows opening
        /// a file that another process still has open for writing.
        /// </summary>
        public static CsvAthletesFile ReadFile(string filePath)
        {
            using (var stream = _InputStream(filePath))
            using (var csv = new CsvFileReader(stream)) return ReadFile(csv);
        }

        private static Stream _InputStream(string filePath)
        {
            return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
    }
}
