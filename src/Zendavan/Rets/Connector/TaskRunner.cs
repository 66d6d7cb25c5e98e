/*
 * Runs one configured task against a RETS server. It takes a lock built from the login URL and
 * user name, logs in and refreshes metadata, and may search for the newest modification time for
 * an incremental pull. It then runs each step's searches and media downloads, writing data files,
 * locations and media files, a log, audit records and performance rows. RunTask drives the run and
 * RunStep walks each step through ordered phases, while StartPhase records every phase in a
 * ResumeData snapshot that is serialized when a failed run may be resumed. ProcessingData parses
 * COMPACT response lines one at a time and keeps the keys needed for follow-up requests and media.
 * The step, the ProcessingData instance, the client, the statistics and the audit objects are
 * instance fields shared by these methods, so the helpers depend on RunTask having set them up
 * first.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Threading;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using CALVOLIX.Rets.Client;
using CYLATRA.Utils;
using Zendavan.Rets.Connector.Audit;
using Zendavan.Rets.Metadata;
using Zendavan.Rets.Client;
using ProblemBuilder = CYLATRA.Utils.ProblemStringBuilder;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Holds one Task and runs it synchronously through Run; the two events let a host follow
    /// progress and decide on media timeouts, and Log exposes the finished log text.
    /// </summary>
    public class TaskRunner
    {
        /// <summary>
        /// Set once in the constructor, which rejects a null task.
        /// </summary>
        public Task Task { get; }

        /// <summary>
        /// True only after Run('T') or Run('t'). Test runs skip the performance file, pass the flag
        /// to LimitString, use the unique-file code for data files, delete data files afterwards
        /// and never save run results or resume data.
        /// </summary>
        public bool Testing { get; private set; }

        /// <summary>
        /// Filled from the log writer near the end of the run, and extended with an
        /// unexpected-error text when the run throws before the log block finishes.
        /// </summary>
        public string Log { get; private set; } = "";

        /// <summary>
        /// Handed to the RETS client when RunTask configures it, and also used to read the HTTP
        /// status of a failed login; a replacement takes effect only if assigned before Run.
        /// </summary>
        public IHttpRequestFactory RequestFactory = new HttpRequestFactory();

        /// <summary>
        /// Raised by ReportProgress with the task name, the current message prefix and a status;
        /// RunTask also raises a final 'finished' report from a finally block.
        /// </summary>
        public event ProgressReportDelegate ProgressReport;
        /// <summary>
        /// Consulted only when a media download times out: without a subscriber the timeout
        /// propagates, with one the handler decides whether to retry and with what timeout.
        /// </summary>
        public event RequestTimedOutHandler RequestTimedOut;
        /// <summary>
        /// Substituted for {date} in file name templates by DatedFileName, so 'data_{date}.txt'
        /// becomes 'data_' followed by eight digits of the run's date.
        /// </summary>
        public const string DateFormat = "yyyyMMdd";
        /// <summary>
        /// Substituted for {time} the same way, giving four digits of hour and minute, so two runs
        /// in the same minute get the same name.
        /// </summary>
        public const string TimeFormat = "HHmm";
        /// <summary>
        /// Timestamp format for the first column of performance data rows.
        /// </summary>
        public const string fmtDate = "yyyy/MM/dd HH:mm:ss.fff";

        /// <summary>
        /// initial is a step's first search, index the key-only request that lists every key, and
        /// additional the follow-up batch or offset requests; the mode decides whether a header is
        /// written and how COLUMNS and DATA lines are handled.
        /// </summary>
        enum ProcessingDataMode { initial, index, additional }
        /// <summary>
        /// Set by Run('R') or by Run('?') when the task is ready, cleared when the resume file
        /// can't be loaded, and cleared by StartPhase once the run reaches the phase where the
        /// saved run stopped.
        /// </summary>
        private bool resuming;
        /// <summary>
        /// Created inside RunTask for each run; every helper writes to it, so the helpers may only
        /// run inside that using block.
        /// </summary>
        private Log log;
        /// <summary>
        /// Prefix of every progress message: empty at first, then 'Task name: ', then task name
        /// plus step position while steps run, and back to the task name in the final block.
        /// </summary>
        private string progressReportMessageStart = "";
        /// <summary>
        /// Null when performance data go to no file; WritePerfData treats null as a quiet no-op.
        /// </summary>
        private string perfMonFilename;
        /// <summary>
        /// Captures the digits of the Records attribute of a COUNT element, ignoring case, e.g.
        /// '&lt;COUNT Records="42"' gives 42 in group 1; GetNextUpdateTime depends on it.
        /// </summary>
        private readonly Regex regexCount = new Regex("<COUNT\\s+Records=\\\"(\\d+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private RetsSimpleClient client;
        /// <summary>
        /// Captured once at the start of RunTask and used for dated file names and as the run time
        /// saved with the results, so all files of one run share one stamp.
        /// </summary>
        private DateTime runTime;
        /// <summary>
        /// Null means a full pull; otherwise the lower bound passed to each step's query. When
        /// resuming it is replaced by the saved value so the resumed run asks for the same data.
        /// </summary>
        private DateTime? incrementalSince;
        /// <summary>
        /// Snapshot loaded from the task's resume file; read only while resuming is true.
        /// </summary>
        private ResumeData resume;
        /// <summary>
        /// Snapshot of the current run, updated as phases start and keys arrive, and saved as the
        /// new resume file if a resumable run fails.
        /// </summary>
        private ResumeData workData;
        /// <summary>
        /// Writes media locations either into a rewritten copy of the data file or into a separate
        /// locations file. The (string, string) constructor moves the data file aside and streams
        /// it back line by line through AppendLine and CopyLine; the (string, bool) constructor
        /// only writes. Close must be called to release both streams and remove the temporary copy.
        /// </summary>
        private class LocationWriter
        {
            private readonly StreamReader reader;
            private readonly StreamWriter writer;
            private readonly string origFileName;
            private readonly string delimiter;

            private LocationWriter() { }
            /// <summary>
            /// Order matters: the temporary name is cleared, the data file is moved there, and only
            /// then is an empty file created under the original name, so reading and writing never
            /// touch the same file. Path.GetRandomFileName returns a bare name, so the copy lands
            /// in the current directory.
            /// </summary>
            public LocationWriter(string filename, string delimiter)
            {
                this.delimiter = delimiter;
                string fn = Path.GetRandomFileName();
                Diagnostics.Trace("TaskRunner", "LocationWriter uses temporary file " + fn);
                File.Delete(fn);
                File.Move(filename, fn);
                writer = File.CreateText(filename);
                reader = File.OpenText(fn);
                origFileName = fn;
            }

            /// <summary>
            /// Creates a writer with no source file; AppendLine and CopyLine need a reader and are
            /// meant for the other constructor. append true adds to an existing file, false
            /// replaces it.
            /// </summary>
            public LocationWriter(string filename, bool append)
            {
                origFileName = null;
                reader = null;
                writer = append ? File.AppendText(filename) : File.CreateText(filename);
            }

            /// <summary>
            /// Returns null, or a warning text when the temporary copy can't be deleted, which the
            /// caller logs. Source lines not yet passed through are not copied, so every data row
            /// must have gone through AppendLine or CopyLine before Close.
            /// </summary>
            public string Close()
            {
                if (reader != null) reader.Close();
                if (writer != null) writer.Close();
                if (origFileName != null)
                {
                    if (File.Exists(origFileName))
                    {
                        try { File.Delete(origFileName); }
                        catch (Exception ex) 
                        { return "Warning: unable to delete temporary file " + origFileName
                            + " [" + ex.Info() + "]"; }
                    }
                }
                return null;
            }

            public void WriteLine(string line)
            {
                writer.WriteLine(line);
            }

            /// <summary>
            /// Copies the next logical record of the source file and adds the delimiter and the
            /// given text to its last physical line. With a comma delimiter a record may span lines
            /// inside quotes: quote counts are summed, and lines are copied unchanged while the
            /// total is odd. Example: 'a,"x' (1 quote, odd) is copied as is, then 'y",b' brings the
            /// total to 2, so 'y",b,LOC' is written.
            /// </summary>
            public void AppendLine(string appendix)
            {
                string line;
                int quoteCount = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    // With tab or pipe delimiters each physical line is one record, so the first
                    // line read is the one extended.
                    if (delimiter != ",")
                        break;
                    quoteCount += line.Split('"').Length - 1;
                    if (quoteCount % 2 == 0)
                        break;
                    writer.WriteLine(line);
                }
                // line is null once the source is exhausted; an empty prefix is then written so
                // the appended value still gets its own row.
                writer.Write(line ?? "");
                writer.Write(delimiter);
                writer.WriteLine(appendix);
            }

            /// <summary>
            /// Passes one source line through without a location column, used for the leading count
            /// line.
            /// </summary>
            internal void CopyLine()
            {
                writer.WriteLine(reader.ReadLine());
            }
        }

        /// <summary>
        /// Parses one step's COMPACT response lines and turns each into the text to write, where an
        /// empty string means nothing. Across requests it keeps the media field positions found in
        /// COLUMNS, a KeyList row for every accepted record, the keys still to fetch in index mode
        /// and the current batch of them. PrepareBatch must run before each response is parsed.
        /// </summary>
        private class ProcessingData
        {
            /// <summary>
            /// When true, DATA rows are checked against keys seen in the current and previous
            /// batch, and repeats are rejected.
            /// </summary>
            private readonly bool willUseOffset;

            /// <summary>
            /// Set when a MAXROWS line arrives and reset by PrepareBatch; callers use it to decide
            /// whether more data must be requested.
            /// </summary>
            public bool MaxRows { get; private set; }

            /// <summary>
            /// How many lines were returned by the server
            /// </summary>
            public int LinesProcessed { get; private set; }


            /// <summary>
            /// Number of keys still held from the index response; zero before the index COLUMNS
            /// line creates the dictionary, and lowered as AdjustKeysToLoad and batching remove
            /// keys.
            /// </summary>
            public int KeysLoaded => keysToLoad?.Count ?? 0;

            /// <summary>
            /// Accepted DATA records across all requests of the step; AdjustKeysToLoad resets it to
            /// the KeyList size. Used for limits, progress and the next offset.
            /// </summary>
            public int RecordsProcessed { get; private set; }

            /// <summary>
            /// Accepted plus rejected rows since the last PrepareBatch, i.e. every DATA row of one
            /// response; LoadWithOffset advances the offset by it so repeated rows still move the
            /// page.
            /// </summary>
            public int RecordsProcessedInBatch => loadedInBatch + rejectedInBatch;

            /// <summary>
            /// Key field first, then each media field found in the COLUMNS line; the order matches
            /// the values in each KeyList row and the {n} placeholders LoadMedia builds for file
            /// names.
            /// </summary>
            public List<TaskField> FieldsForMedia { get; private set; }

            /// <summary>
            /// Positions of those fields in a DATA line split on tabs, parallel to FieldsForMedia;
            /// null until a COLUMNS line containing the key field has been processed.
            /// </summary>
            public List<int> FieldIndexesForMedia { get; private set; }

            /// <summary>
            /// When true, or with offset paging, COLUMNS must contain the key field and its
            /// positions are recorded; LoadWithIndex switches it off before the batch requests.
            /// </summary>
            public bool NeedsKeyList { get; set; }

            /// <summary>
            /// Percentage of new records that are fit for processing, undefined if nothing was loaded
            /// </summary>
            public int SuccessRate => loadedInBatch <= 0 ? 0 : 100 * loadedInBatch / (loadedInBatch + rejectedInBatch);

            /// <summary>
            /// Set only for text output that doesn't load all fields; data columns are then
            /// reordered to this list.
            /// </summary>
            List<TaskField> fieldsRequested;


            /// <summary>
            /// Keys from the index response not yet fetched; only the keys are used, so the
            /// dictionary acts as a set.
            /// </summary>
            Dictionary<string, bool> keysToLoad;

            /// <summary>
            /// One array per accepted record with the key at element 0; handed to the resume data
            /// and to LoadMedia.
            /// </summary>
            public List<string[]> KeyList { get; private set; } = new List<string[]>();


            // There may be duplicates in the data loaded by offset
            // Keep the repeatition checks with in current and previous batches
            HashSet<string> keysInThisBatch;
            HashSet<string> keysInLastBatch;

            /// <summary>
            /// Called by ProcessTextFile before each response. With offset paging the current key
            /// set becomes the previous one and a new set starts, so a row is rejected only if its
            /// key appeared in the same or the immediately preceding response. The per-batch
            /// counters restart at zero, which is what SuccessRate and RecordsProcessedInBatch
            /// measure.
            /// </summary>
            public void PrepareBatch()
            {
                MaxRows = false;
                if (willUseOffset)
                {
                    // On the first batch there is no current set, so the previous set starts
                    // empty; after SetKeys the current set already holds every known key, which
                    // then becomes the previous set.
                    keysInLastBatch = keysInThisBatch ?? new HashSet<string>();
                    keysInThisBatch = new HashSet<string>();
                }
                loadedInBatch = rejectedInBatch = 0;
            }

            public ProcessingData(bool needsKeyList, bool willUseOffset) 
            {
                NeedsKeyList = needsKeyList;
                this.willUseOffset = willUseOffset;
            }

            /// <summary>
            /// Clamps instead of throwing: Substring("abc", 1, 5) gives "bc", and Substring("abc",
            /// 5, 1) gives an empty string.
            /// </summary>
            public static string Substring(string me, int start, int length)
            {
                if (start >= me.Length)
                    return "";
                if (start + length >= me.Length)
                    length = me.Length - start;
                return length > 0 ? me.Substring(start, length) : "";
            }
            

            public void SetRequestedFields(List<TaskField> Fields)
            {
                fieldsRequested = Fields;
            }


            /// <summary>
            /// Holds a line typed Columns or Data so that it can be joined, with CRLF, to the next
            /// line read.
            /// </summary>
            private string previousLine = "";
            private int loadedInBatch, rejectedInBatch;
            /// <summary>
            /// Responses are parsed on tabs whatever output delimiter the step uses; the step's
            /// DataDelimiter is only passed to TranslateStrippedLine when output text is built.
            /// </summary>
            private const string delimiter = "\t";
            /// <summary>
            /// For each requested field, its index in the stripped COLUMNS line, or -1 when absent;
            /// null means data columns pass through in server order.
            /// </summary>
            private int[] columnIndexes = null;


            /// <summary>
            /// Classifies the line with the client and returns what should be written to the data
            /// file; FileWrite skips an empty result. Non-text formats get most lines back raw,
            /// text output gets them stripped, reordered and translated, and index mode only
            /// collects keys. Throws RetsClientException for lower-case columns or data line types
            /// or when the key column is missing.
            /// </summary>
            public string ProcessDataLine(string line, RetsSimpleClient client, TaskStep step, ProcessingDataMode mode)
            {
                LinesProcessed++;
                // A held line from the previous call is prefixed here, so the joined text is
                // classified and stripped as one line.
                if (previousLine.Length > 0)
                {
                    line = previousLine + "\r\n" + line;
                    previousLine = "";
                }
                string strippedLine = client.StripCompactLine(line, delimiter, 0);
                string lineType = client.CompactLineType(line, delimiter);
                switch (lineType)
                {
                    // Columns and Data lines are not processed yet: the line is kept and nothing
                    // is returned until it is joined with the next line.
                    case "Columns":
                        previousLine = line;
                        return "";
                    case "Data":
                        previousLine = line;
                        return "";
                    case "COLUMNS":
                        // Key positions are needed both for key lists (index loading and media)
                        // and for duplicate detection in offset paging.
                        if (NeedsKeyList || willUseOffset)
                        {
                            // Collapses the doubled 'sysid,sysid' column name into 'sysid' and
                            // rebuilds the stripped line from the changed text, so the later
                            // searches for the key column can match it.
                            if (line.IndexOf("\tsysid,sysid\t", StringComparison.Ordinal) > 0)
                            {
                                line = line.Replace("\tsysid,sysid\t", "\tsysid\t");
                                strippedLine = client.StripCompactLine(line, delimiter, 0);
                            }
                            // In index mode only the key column is requested, so the whole
                            // stripped header must equal the key field's name, otherwise an error
                            // text is returned. The dictionary is sized for at least 20 keys or
                            // the number already in KeyList.
                            if (mode == ProcessingDataMode.index)
                            {
                                string fieldName = client.StripCompactLine(line, delimiter, 0);
                                if (!string.Equals(step.KeyField.SystemName, fieldName, StringComparison.InvariantCultureIgnoreCase))
                                    return "Error detected: Incorrect field \"" + fieldName + "\" returned as a key";
                                keysToLoad = new Dictionary<string, bool>(Math.Max(20, KeyList.Count));
                                return "";
                            }

                            // The name must be enclosed by tabs, so a name at the very start of
                            // the line isn't found; pos > 0 then fails and the exception below is
                            // thrown.
                            int pos = line.IndexOf("\t" + step.KeyField.SystemName + "\t", StringComparison.Ordinal);
                            if (pos > 0)
                            {
                                FieldsForMedia = new List<TaskField>();
                                FieldIndexesForMedia = new List<int>();
                                // Turns the character position into a field index: the text before
                                // '\tKEY\t' splits into as many pieces as there are fields before
                                // the key. Example: 'X\tA\tKEY\t...' has the prefix 'X\tA', two
                                // pieces, so the key is element 2 of line.Split('\t'), the same
                                // split the DATA case uses.
                                pos = Substring(line, 0, pos).Split('\t').Length;
                                FieldIndexesForMedia.Add(pos);
                                FieldsForMedia.Add(step.KeyField);
                                // Media fields already listed, such as the key itself, are
                                // skipped, and media fields missing from the response are left
                                // out, so FieldsForMedia can be shorter than MediaFieldsList.
                                if (step.DoMedia)
                                {
                                    foreach (TaskField tf in step.MediaFieldsList())
                                    {
                                        if (!FieldsForMedia.Contains(tf))
                                        {
                                            pos = line.IndexOf("\t" + tf.SystemName + "\t", StringComparison.Ordinal);
                                            if (pos > 0)
                                            {
                                                pos = Substring(line, 0, pos).Split('\t').Length;
                                                FieldIndexesForMedia.Add(pos);
                                                FieldsForMedia.Add(tf);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                throw new RetsClientException(
                                  string.Format("Key field {0} has not been included in the Search response from the server.", step.KeyField));
                            }
                        }

                        // Non-text formats write the header line as received, after any sysid
                        // correction.
                        if (step.OutFormat != SearchOutputFormat.Text)
                            return line;

                        // Maps each requested field to its column with a circular,
                        // case-insensitive search that starts where the previous match was found.
                        // Example: requested [B, A] over columns [A, B, C]: B is found at 1, then
                        // the search for A starts at 1, wraps and finds it at 0. A field not found
                        // after a full circle gets -1.
                        string[] fieldNames = strippedLine.Split('\t');
                        int index = 0;
                        if (fieldsRequested != null)
                        {
                            columnIndexes = new int[fieldsRequested.Count];
                            for (int fx = 0; fx < fieldsRequested.Count; fx++)
                            {
                                columnIndexes[fx] = -1;
                                int last = index;
                                do
                                {
                                    if (string.Compare(fieldsRequested[fx].SystemName, fieldNames[index],
                                      StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        columnIndexes[fx] = index;
                                        break;
                                    }
                                    if (++index >= fieldNames.Length)
                                        index = 0;
                                } while (index != last);
                            }
                        }

                        // A header is produced only for text output with headers, only when data
                        // are loaded, and only for the step's first response; follow-up responses
                        // repeat COLUMNS but must not add more header rows.
                        if (!step.TextOutputWithHeaders)
                            return "";

                        if (!step.LoadData)
                            return "";

                        if (mode != ProcessingDataMode.initial)
                            return "";

                        // With specific fields requested, the header lists them in request order,
                        // named per TextOutputHeaderOption, matching the reordered data columns
                        // below.
                        if (!step.LoadAllFields)
                        {
                            string[] allFields = new string[fieldsRequested.Count];
                            for (int i = 0; i < fieldsRequested.Count; i++)
                                allFields[i] = fieldsRequested[i].Name(step.TextOutputHeaderOption, false);
                            return client.TranslateStrippedLine(string.Join("\t", allFields), step.DataDelimiter);
                        }

                        // System names come straight from the response header.
                        if (step.TextOutputHeaderOption == FieldNameOption.System)
                            return client.TranslateStrippedLine(string.Join("\t", fieldNames), step.DataDelimiter);

                        // Other name options are resolved through the metadata of the step's
                        // resource and class, one TaskField per returned column.
                        string[] giventFieldNames = new string[fieldNames.Length];
                        Class currClass = client.Client.Metadata.System.Resource(step.MetadataResourceName)
                          .Class(step.MetadataClassName);
                        for (int i = 0; i < fieldNames.Length; i++)
                            giventFieldNames[i] =
                                new TaskField(currClass.Field(fieldNames[i])).Name(step.TextOutputHeaderOption, false);
                        return client.TranslateStrippedLine(
                            string.Join("\t", giventFieldNames), step.DataDelimiter);

                    case "DATA":
                        // In index mode each data line holds only the key; it is added to
                        // keysToLoad (a repeat just overwrites) and returned, but LoadWithIndex
                        // passes no writer, so nothing is written.
                        if (mode == ProcessingDataMode.index)
                        {
                            string key = client.StripCompactLine(line, delimiter, 0);
                            keysToLoad[key] = true;
                            return key;
                        }

                        string[] fields = line.Split('\t');
                        // Offset paging: a key already seen in this response or the previous one
                        // counts as rejected and is dropped. The key is added to the current set
                        // before the previous-set check, so it is still known when the next
                        // response arrives.
                        if (willUseOffset)
                        {
                            // Element 0 of FieldIndexesForMedia is the key position; with offset
                            // paging the COLUMNS case has either set it or thrown.
                            var keyForOffset = fields[FieldIndexesForMedia[0]];
                            if (keysInThisBatch.Contains(keyForOffset))
                            {
                                rejectedInBatch++;
                                return "";
                            }
                            keysInThisBatch.Add(keyForOffset);
                            if (keysInLastBatch.Contains(keyForOffset))
                            {
                                rejectedInBatch++;
                                return "";
                            }
                        }

                        RecordsProcessed++;
                        loadedInBatch++;
                        // Each accepted record adds a KeyList row with the key and media field
                        // values in FieldsForMedia order; a short line yields empty strings for
                        // the missing positions.
                        if (FieldIndexesForMedia != null)
                        {
                            string[] record = new string[FieldIndexesForMedia.Count];
                            KeyList.Add(record);
                            string[] fields2 = line.Split('\t');
                            for (int i = 0; i < FieldIndexesForMedia.Count; i++)
                            {
                                int keyIndex = FieldIndexesForMedia[i];
                                record[i] = fields2.Length <= keyIndex ? "" : fields2[keyIndex];
                            }
                        }

                        // Non-text output keeps the raw data line.
                        if (step.OutFormat != SearchOutputFormat.Text)
                            return line;

                        if (columnIndexes == null)
                            return client.TranslateStrippedLine(strippedLine, step.DataDelimiter);

                        // Builds the output columns in requested-field order; a field absent from
                        // the header, or beyond the end of this line, becomes an empty value.
                        string[] outfields = new string[columnIndexes.Length];
                        string[] linefields = strippedLine.Split('\t');
                        for (int i = 0; i < columnIndexes.Length; i++)
                        {
                            int index2 = columnIndexes[i];
                            if (index2 < 0)
                                outfields[i] = "";
                            else
                                outfields[i] = index2 >= linefields.Length ? "" : linefields[index2];
                        }
                        return client.TranslateStrippedLine(string.Join("\t", outfields), step.DataDelimiter);

                    // The count line is passed through as received for every output format.
                    case "COUNT":
                        if (step.OutFormat != SearchOutputFormat.Text)
                            return line;
                        return line;

                    // Lower-case columns and data line types abort the step, with the offending
                    // line in the exception message.
                    case "columns":
                        throw
                          new RetsClientException(
                            "Malformed COLUMNS line returned by the server: \r\n" + line);

                    case "data":
                        throw
                          new RetsClientException(
                            "Malformed DATA line returned by the server: \r\n" + line);

                    // Marks that the server truncated the response, which drives the follow-up
                    // requests in RunStep, LoadWithIndex and LoadWithOffset; the line itself is
                    // still written.
                    case "MAXROWS":
                        MaxRows = true;
                        if (step.OutFormat == SearchOutputFormat.Text)
                            return client.TranslateStrippedLine(strippedLine, step.DataDelimiter);
                        return line;

                    default:
                        if (step.OutFormat == SearchOutputFormat.Text)
                            return client.TranslateStrippedLine(strippedLine, step.DataDelimiter);
                        return line;
                }
            }

            /// <summary>
            /// Runs after the index response: the record count becomes the KeyList size (records
            /// already loaded by the first search), and keys already in KeyList are removed from
            /// keysToLoad so only missing records are requested. Returns the key count as it was
            /// before removal.
            /// </summary>
            public int AdjustKeysToLoad()
            {
                int count = keysToLoad.Count;
                RecordsProcessed = KeyList.Count;
                foreach (string[] record in KeyList)
                    if (keysToLoad.ContainsKey(record[0]))
                        keysToLoad.Remove(record[0]);
                return count;
            }

            /// <summary>
            /// Merges keys into KeyList, skipping any whose key (element 0) is already present, and
            /// leaves every known key in the current batch set. The next PrepareBatch moves them to
            /// the previous set, so the first offset page rejects records already loaded. When keys
            /// is KeyList itself nothing is added.
            /// </summary>
            public void SetKeys(List<string[]> keys)
            {
                if (KeyList == null)
                    KeyList = new List<string[]>();
                keysInThisBatch = new HashSet<string>();
                foreach (string[] fields in KeyList)
                {
                    keysInThisBatch.Add(fields[0]);
                }
                foreach (string[] fields in keys)
                {
                    if (!keysInThisBatch.Contains(fields[0]))
                    {
                        KeyList.Add(fields);
                        keysInThisBatch.Add(fields[0]);
                    }
                }
            }

            private Dictionary<string, bool> batchKeys;
            /// <summary>
            /// Returns the current batch as comma-separated keys. A new batch is drawn only when
            /// the previous one was cleared: up to count keys move from keysToLoad into batchKeys.
            /// Example: keys a, b, c with count 2 give a batch of two of them, and the third waits
            /// for the next batch. An empty string means no keys remain.
            /// </summary>
            public string GetBatchKeysString(int count)
            {
                if (batchKeys == null)
                    batchKeys = new Dictionary<string, bool>(count);
                if (batchKeys.Count == 0)
                {
                    foreach (string key in keysToLoad.Keys)
                    {
                        // Checking count before decrementing lets exactly count keys through.
                        if (count-- <= 0)
                            break;
                        batchKeys[key] = true;
                    }
                    // Keys are removed in a second loop because a Dictionary can't be changed
                    // while its keys are being enumerated.
                    foreach (string key in batchKeys.Keys)
                        keysToLoad.Remove(key);
                }

                var b = new StringBuilder();
                foreach (string key in batchKeys.Keys)
                    b.Append(",").Append(key);

                // Substring(1) drops the comma added before the first key.
                return b.Length > 0 ? b.ToString().Substring(1) : "";
            }

            /// <summary>
            /// Empties the batch so the next GetBatchKeysString draws fresh keys, and returns how
            /// many were cleared; it needs a prior GetBatchKeysString call, which creates
            /// batchKeys.
            /// </summary>
            public int ClearBatch()
            {
                int n = batchKeys.Count;
                batchKeys.Clear();
                return n;
            }
        }

        /// <summary>
        /// The null check follows the assignment, but a null task still ends in ArgumentException,
        /// so no runner is returned.
        /// </summary>
        public TaskRunner(Task task)
        {
            Task = task;
            if (task == null)
                throw new ArgumentException("Unable to load a Task ");
        }

        internal void ReportProgress(string message)
        {
            ReportProgress(message, TaskStatus.Running);
        }

        internal void ReportProgress(string message, TaskStatus status)
        {
            ProgressReport?.Invoke(
              this,
              new ProgressReportEventArgs(Task.Name, progressReportMessageStart + message, status));
        }

        /// <summary>
        /// Set to the calling thread inside RunTask, since Run executes on the caller's thread.
        /// </summary>
        public Thread Thread { get; private set; }

        /// <summary>
        /// Runs synchronously as a normal, non-test run.
        /// </summary>
        public TaskStatus Run()
        {
            Testing = false;
            return RunTask();
        }

        /// <summary>
        /// 'T' or 't' runs in test mode, 'R' or 'r' forces a resume, '?' resumes only if the task
        /// reports it is ready; any other character runs normally without changing the flags.
        /// </summary>
        public TaskStatus Run(char mode)
        {
            switch (mode)
            {
                case 'T': case 't':
                    Testing = true;
                    break;
                case 'R': case 'r':
                    resuming = true;
                    break;
                case '?':
                    resuming = Task.IsReadyForResume(false);
                    break;
            }
            return RunTask();
        }

        /// <summary>
        /// Serializable snapshot of how far a run got: the phase, step and media positions, file
        /// names, incremental times, collected keys and offset. RunTask fills it through StartPhase
        /// and RunStep, saves it with BinaryFormatter when a resumable run fails, and reloads it to
        /// skip phases already done.
        /// </summary>
        [Serializable]
        private class ResumeData
        {
            /// <summary>
            /// Order matters: StartPhase compares phases with &gt;, so the members must stay in the
            /// order a run reaches them.
            /// </summary>
            public enum Phase { Start, FindNextUpdateTime, StartStep, CreateDataFile, LoadXml, RequestData, RequestIndexes, LoadData, LoadMedia, ProcessNotifications }
            public string logFileName;
            public string dataFileName;
            public string mdVersion;
            public DateTime? incrementalSince;
            public DateTime? nextIncrementalDate;
            public Phase phase;
            /// <summary>
            /// Zero-based index of the step being run, whereas RunStep receives a one-based
            /// position for display.
            /// </summary>
            public int stepIndex;
            /// <summary>
            /// Index into the step's Media list of the selection being downloaded.
            /// </summary>
            public int indexMediaBlock;
            /// <summary>
            /// Position in keyList of the current batch of 10 keys.
            /// </summary>
            public int mediaBatchIndex;
            public List<string[]> keyList;
            public List<TaskField> fieldsForMedia;
            /// <summary>
            /// Next RETS offset to request in offset paging, counted from 1.
            /// </summary>
            public int offset;
            public bool useIndex;
            public bool useOffset;
            public bool doData;

            /// <summary>
            /// Exception from the last failed Save, reported by RunTask to the event log.
            /// </summary>
            private Exception error;
            public Exception Error => error;

            /// <summary>
            /// Restricts deserialization to this assembly, the TaskField assembly, assemblies whose
            /// names start with 'Rets', and, from mscorlib, only generic collections, Nullable and
            /// DateTime; anything else throws SerializationException. Returning null for an allowed
            /// type lets BinaryFormatter resolve it the default way.
            /// </summary>
            private sealed class ResumeDataBinder : SerializationBinder
            {
                public override Type BindToType(string assemblyName, string typeName)
                {
                    // AssemblyName parses the full display name, so only the simple name is
                    // compared and version and key token are ignored.
                    string asmName = new AssemblyName(assemblyName).Name;
                    // && binds tighter than ||, so the mscorlib type-name checks apply only to
                    // mscorlib and don't narrow the other assemblies.
                    bool allowed = asmName == typeof(ResumeData).Assembly.GetName().Name
                        || asmName == typeof(TaskField).Assembly.GetName().Name
                        || asmName.StartsWith("Rets", StringComparison.OrdinalIgnoreCase)
                        || asmName == "mscorlib" && (typeName.StartsWith("System.Collections.Generic.", StringComparison.Ordinal)
                            || typeName.StartsWith("System.Nullable`1", StringComparison.Ordinal)
                            || typeName == "System.DateTime");
                    if (!allowed)
                        throw new SerializationException("Unexpected type in resume data: " + typeName);
                    return null;
                }
            }

            /// <summary>
            /// Traces a dump, then serializes the whole object; failures return false and leave the
            /// exception in Error instead of throwing. FileMode.Create overwrites an existing file.
            /// </summary>
            public bool Save(string filename)
            {
                // A failing trace is only traced itself, so it can't stop the save.
                try { Diagnostics.Trace(GetType(), StringDump("Saving")); }
                catch (Exception ex) { Diagnostics.Trace(GetType(), ex); }

                try
                {
                    using (Stream FS = new FileStream(filename, FileMode.Create))
                    {
                        new BinaryFormatter().Serialize(FS, this);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                    return false;
                }
            }

            /// <summary>
            /// Saves under a random name in the current directory and returns that name, or null
            /// when saving failed.
            /// </summary>
            public string Save()
            {
                string filename = Path.GetRandomFileName();
                return Save(filename) ? filename : null;
            }
            
            /// <summary>
            /// Returns null when the file can't be opened or deserialized, with the error also
            /// written to the Windows event log, or when the content isn't ResumeData (the cast
            /// gives null and the trace step fails). RunTask then treats the run as a fresh one.
            /// </summary>
            public static ResumeData Load(string filename)
            {
                try
                {
                    using (Stream FS = new FileStream(filename, FileMode.Open))
                    {
                        ResumeData result = new BinaryFormatter { Binder = new ResumeDataBinder() }.Deserialize(FS) as ResumeData;
                        try { Diagnostics.Trace("ResumeData", result.StringDump("Loaded")); }
                        catch (Exception ex) { Diagnostics.Trace("ResumeData", ex); }
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry("Rets Connector", "Unable to load resume data: \r\n" + ex.Message, EventLogEntryType.Error);
                    Diagnostics.Trace("ResumeData", ex);
                    return null;
                }
            }

            /// <summary>
            /// Null values are left out. Ints and enums reach this overload boxed, so they are
            /// printed even when zero.
            /// </summary>
            private void AppendDump(StringBuilder sb, string header, object value)
            {
                if (value != null)
                {
                    sb.Append(header).Append(" = ").AppendLine(value.ToString());
                }
            }

            /// <summary>
            /// Booleans print only their header, and only when true.
            /// </summary>
            private void AppendDump(StringBuilder sb, string header, bool flag)
            {
                if (flag)
                    sb.AppendLine(header);
            }

            private string StringDump(string header)
            {
                StringBuilder sb = new StringBuilder();
                if (header != null)
                    sb.AppendLine(header);
                AppendDump(sb, "Phase", phase);
                AppendDump(sb, "Log File", logFileName);
                AppendDump(sb, "Data File", dataFileName);
                AppendDump(sb, "MD", mdVersion);
                AppendDump(sb, "Incremental since", incrementalSince);
                AppendDump(sb, "Next Incremental Date", nextIncrementalDate);
                AppendDump(sb, "Step", stepIndex);
                AppendDump(sb, "Media Block", indexMediaBlock);
                AppendDump(sb, "Media Batch", mediaBatchIndex);
                if (keyList != null) AppendDump(sb, "Keys", keyList.Count);
                if (fieldsForMedia != null) AppendDump(sb, "MediaFields", fieldsForMedia.Count);
                AppendDump(sb, "Offset", offset);
                AppendDump(sb, "Using Offset", useOffset);
                AppendDump(sb, "Using Index", useIndex);
                AppendDump(sb, "Doing Data", doData);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Records the phase in workData, then decides whether to run it. When not resuming every
        /// phase runs. When resuming, phases before the saved one return false so callers restore
        /// their results from resume; the saved phase or any later one runs and ends resume mode.
        /// Example: saved phase LoadMedia makes CreateDataFile and RequestData return false and
        /// LoadMedia true. Before workData exists every phase runs.
        /// </summary>
        private bool StartPhase(ResumeData.Phase phase)
        {
            if (workData == null)
                return true;
            workData.phase = phase;
            if (!resuming)
                return true;
            if (resume.phase > phase)
                return false;
            resuming = false;
            return true;
        }

        /// <summary>
        /// Runs the task and returns the final status without throwing to the caller. Order: lock,
        /// load resume data, open the log, configure the client, clear the old resume file, log in,
        /// metadata, incremental time search, steps, statistics, notifications. The finally block
        /// stores audit data, saves resume data for failed resumable runs, saves run results and
        /// raises the final progress report whatever happened.
        /// </summary>
        private TaskStatus RunTask()
        {
            try
            {
                Diagnostics.Trace(GetType(), "Running task {0}", Task);
                if (TaskEmpty())
                    return TaskStatus.Failed;

                // The set is later handed to the client; the six counters are reused across steps,
                // with the step-level ones restarted by RunStep.
                stats = new StatsSet(taskStats = new Stats(false), taskSearchStats = new Stats(false), taskMediaStats = new Stats(false),
                                      stepStats = new Stats(false), stepSearchStats = new Stats(false), stepMediaStats = new Stats(false));

                TaskStatus result = TaskStatus.Success;
                // Starts as the previous run's log name and is replaced once the log settings are
                // read.
                string logFileName = Task.LastLogName;
                runTime = DateTime.Now;
                string serverTime = "";
                bool notificationsSent = false;
                // Both bounds come from the task; a null incrementalSince is logged as a full
                // pull, and a null next date is replaced by DateTime.MinValue before the
                // update-time search.
                incrementalSince = Task.IncrementalSinceTime(true);
                DateTime? nextIncrementalDate = Task.IncrementalSinceTime(false);
                string mdInfo = "";
                string lastRequest = null;
                try
                {
                    Thread = Thread.CurrentThread;
                    // The mutex is built from the login URL and user name; WaitOne is polled in
                    // one-second slices so progress keeps being reported while waiting, and the
                    // using block holds it until the run ends.
                    using (ClientServerMutex mux = new ClientServerMutex(Task.LoginUrl, Task.UserName))
                    {
                        while (!mux.WaitOne(1000))
                            ReportProgress("Waiting for other tasks");

                        // A missing or unreadable resume file turns the run into a fresh one;
                        // otherwise the saved incremental bound replaces the task's.
                        if (resuming)
                        {
                            resume = ResumeData.Load(Task.ResumeFileName);
                            if (resume == null)
                                resuming = false;
                            else
                                incrementalSince = resume.incrementalSince;
                        }

                        progressReportMessageStart = "Task " + Task.Name + ": ";

                        // A resumed run keeps writing to the saved log file; a new run resolves
                        // the dated template, and an empty name back from CreateTextFile means the
                        // file couldn't be created.
                        if (Task.UseLogFile && Task.LogFileName.Length > 0)
                        {
                            if (resuming)
                                logFileName = resume.logFileName;
                            else
                            {
                                logFileName = RetsSimpleClient.CreateTextFile(DatedFileName(Task.LogFileName),
                                  1 + (resuming ? (int)FileWriteOptions.Append : (int)Task.LogFileOptions));
                                if (logFileName.Length == 0)
                                    throw new IOException("Unable to write to file " + Task.LogFileName);
                            }
                        }
                        else logFileName = "";


                        // The log opens in append mode, so a resumed run continues the same file.
                        using (log = new Log(logFileName, FileMode.Append))
                        {
                            try
                            {
                                ReportProgress("Started");

                                // Client settings come from the task; the first step's search
                                // timeout, but at least 60 seconds, covers login and metadata, and
                                // each step later sets its own timeout.
                                client = new RetsSimpleClient { Client = { PayloadName = Task.PayloadName }, RequestFactory = RequestFactory };
                                client.Client.Settings.UserAgent = Task.UserAgent;
                                client.Client.Settings.UserAgentPassword = Task.UserAgentPassword;
                                client.Client.Settings.AuthType = Task.AuthType;
                                client.Client.Settings.OAuthUrl = Task.OAuthUrl;
                                client.Client.Settings.OAuthScope = Task.OAuthScope;
                                client.Client.Settings.PreferPost = false;
                                client.Client.RetsVersion = Task.RetsVersion;
                                client.Client.Timeout = Math.Max(Task[0].SearchTimeout, 60);
                                client.Client.Statistics = stats;
                                taskStats.Start();

                                taskAudit = new TaskData(
                                    new Column<TaskColumn>(TaskColumn.ServerUrl, Task.LoginUrl),
                                    new Column<TaskColumn>(TaskColumn.UserName, Task.UserName),
                                    new Column<TaskColumn>(TaskColumn.UserAgent, Task.UserAgent),
                                    new Column<TaskColumn>(TaskColumn.Started, runTime),
                                    new Column<TaskColumn>(TaskColumn.Version, client.Client.RetsVersionNumber),
                                    new Column<TaskColumn>(TaskColumn.Payload, Task.PayloadName)
                                );

                                log.WriteLine("      {0} task \"{1}\"", Testing ? "Testing" : resuming ? "Resuming" : "Running", Task.Name);
                                log.WriteLine("Server: {0}", Task.LoginUrl);
                                log.WriteLine("User name: {0}", Task.UserName);
                                if (incrementalSince == null)
                                    log.WriteLine("Full pull");
                                else
                                    log.WriteLine("Incremental pull since {0}", incrementalSince);

                                if (Task.PerfMonToFile && !Testing)
                                {
                                    perfMonFilename = RetsSimpleClient.CreateTextFile(DatedFileName(Task.PerfMonFilename), 2);
                                    if (perfMonFilename.Length == 0)
                                    {
                                        log.WriteLine("Unable to write to file {0}. Performance data are not be stored.", Task.PerfMonFilename);
                                        perfMonFilename = null;
                                    }
                                    else
                                    {
                                        log.WriteLine("Performance data: {0}", perfMonFilename);
                                        // A header row is written only into an empty file, so
                                        // later runs add data rows under the existing header.
                                        if (new FileInfo(perfMonFilename).Length == 0)
                                        {
                                            WritePerfData(perfMonFilename, "DateTime", "Task Name", "Step Index", "Records",
                                              "Images", "Total Bytes", "Record Bytes", "Image Bytes",
                                              "Total Time", "Search Time", "Media Time",
                                              "Max Response Delay", "Avg Response Delay",
                                              "Max Records Delay", "Avg Records Delay",
                                              "Max Images Delay", "Avg Images Delay",
                                              "Avg Records per Sec", "Avg Images per Sec", "Avg Bytes per Sec",
                                              "Record Bytes per Sec", "Image Bytes per Sec", "");
                                        }
                                    }
                                }

                                log.WriteLine("Local time: {0}", runTime);

                                // The previous resume file is deleted before new state is
                                // recorded, so a later failure writes a fresh one and a success
                                // leaves none.
                                if (!string.IsNullOrEmpty(Task.ResumeFileName))
                                {
                                    File.Delete(Task.ResumeFileName);
                                    Task.ResumeFileName = null;
                                }
                                // From here StartPhase records phases, so a failure after this
                                // point leaves resumable state.
                                workData = new ResumeData
                                {
                                    phase = ResumeData.Phase.Start,
                                    incrementalSince = incrementalSince,
                                    nextIncrementalDate = nextIncrementalDate,
                                    logFileName = logFileName
                                };

                                if (!Task.RunAllowed)
                                    throw new ApplicationException("" +
                                        "Task does not use any of the servers defined on your machine");

                                ReportProgress("Logging into " + Task.LoginUrl);
                                // A 401 response gets a specific message, any other failure logs
                                // the client's login text; the status becomes Failed but the run
                                // still reaches logout and notification.
                                if (!client.Login(Task.LoginUrl, Task.UserName, Task.Password))
                                {
                                    ReportProgress("Login failed");
                                    log.WriteLine();

                                    IHttpResponse response = RequestFactory.GetResponse((object)client.Client.ResponseError as WebException);
                                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                                    {
                                        log.WriteLine("ERROR: UserName or Password rejected by the server.");
                                        log.WriteLine("Make sure the UserName and Password in the server's definition is correct.");
                                    }
                                    else
                                        log.WriteLine("ERROR: " + client.LoginText);

                                    result = TaskStatus.Failed;
                                }
                                else
                                {
                                    serverTime = client.HttpHeaderValue("Date");
                                    log.WriteLine("Server time: {0}", serverTime);

                                    ReportProgress("Getting metadata");

                                    // Metadata are fetched when the cache lacks them, when a new
                                    // metadata file is to be written, or when step settings need
                                    // names from metadata; an Error-severity problem fails the
                                    // task with FailureWithMd and notifies at once.
                                    string mdFileName = MetadataStorageName();
                                    if (NeedsMetadata(mdFileName))
                                        if (!GetMetadata(mdFileName, out mdInfo))
                                        {
                                            result = TaskStatus.FailureWithMd;
                                            new Notifier(Task, result).Notify(log, logFileName, mdInfo, runTime, serverTime);
                                            notificationsSent = true;
                                        }
                                    if (result == TaskStatus.Success)
                                    {
                                        int i;
                                        if (Task.Incremental)
                                        {
                                            // if not set, negotiate incremental time for the task
                                            if (nextIncrementalDate == null)
                                                nextIncrementalDate = DateTime.MinValue; // to be found later
                                            i = 0;
                                            // When resuming, a saved FindNextUpdateTime phase
                                            // restarts the search at its step, while a later saved
                                            // phase skips the search by starting past the last
                                            // step.
                                            if (resuming)
                                            {
                                                nextIncrementalDate = resume.nextIncrementalDate;
                                                if (resume.phase == ResumeData.Phase.FindNextUpdateTime)
                                                    i = resume.stepIndex;
                                                else if (resume.phase > ResumeData.Phase.FindNextUpdateTime)
                                                    i = Task.Count;
                                                workData.nextIncrementalDate = nextIncrementalDate;
                                            }
                                            if (StartPhase(ResumeData.Phase.FindNextUpdateTime))
                                            {
                                                // The next incremental bound becomes the latest
                                                // modification time over all steps and never drops
                                                // below its starting value; it is stored after each
                                                // step so a resume keeps partial progress.
                                                while (i < Task.Count)
                                                {
                                                    workData.stepIndex = i;
                                                    TaskStep step = Task[i++];
                                                    DateTime updt = GetNextUpdateTime(step, nextIncrementalDate.Value);
                                                    if (updt > nextIncrementalDate)
                                                        nextIncrementalDate = updt;
                                                    workData.nextIncrementalDate = nextIncrementalDate;
                                                }
                                                log.WriteLine("Last modification time found: {0}", nextIncrementalDate);
                                            }
                                        }

                                        // Steps already finished are skipped when resuming; the
                                        // first step that succeeds ends resume mode, so later
                                        // steps run in full.
                                        i = resuming ? resume.stepIndex : 0;

                                        while (i < Task.Count)
                                        {
                                            workData.stepIndex = i;
                                            TaskStep step = Task[i++];
                                            // i was already incremented, so the prefix shows a
                                            // one-based position such as 'step 2/3'.
                                            progressReportMessageStart = string.Format("Task {0}, step {1}/{2}: ",
                                                Task.Name, i, Task.Count);
                                            ReportProgress("Step " + step.Name);
                                            if (RunStep(i, step))
                                                resuming = false;
                                            else
                                            {
                                                // The first failing step stops the run; later steps
                                                // are not attempted.
                                                result = TaskStatus.Failed;
                                                break;
                                            }
                                        }

                                        taskStats.Stop();

                                        // The rates divide by TotalSeconds as doubles, so a zero
                                        // span yields infinity or NaN rather than an exception.
                                        if (Task.PerfMonToLog)
                                            log.WriteLine(
                                                "Statistics for task {1}:"
                                                + "\n    Records: \t {2}"
                                                + "\n    Images: \t {3}"
                                                + "\n    Total Bytes: \t {4:N0}"
                                                + "\n    Record Bytes: \t {5:N0}"
                                                + "\n    Image Bytes: \t {6:N0}"
                                                + "\n    Total Time: \t {7}"
                                                + "\n    Search Time: \t {8}"
                                                + "\n    Media Time: \t {9}"
                                                + "\n    Max Response Delay: \t {10}"
                                                + "\n    Avg Response Delay: \t {11}"
                                                + "\n    Max Records Delay: \t {12}"
                                                + "\n    Avg Records Delay: \t {13}"
                                                + "\n    Max Images Delay: \t {14}"
                                                + "\n    Avg Images Delay: \t {15}"
                                                + "\n    Avg Records per Sec: \t {16:N2}"
                                                + "\n    Avg Images per Sec: \t {17:N2}"
                                                + "\n    Avg Bytes per Sec: \t {18:N0}"
                                                + "\n    Record Bytes per Sec: \t {19:N0}"
                                                + "\n    Image Bytes per Sec: \t {20:N0}\n", 0, Task.Name, taskRecords, taskMedia,
                                                taskStats.Bytes, taskSearchStats.Bytes, taskMediaStats.Bytes,
                                                Format(taskStats.Span, 2), Format(taskSearchStats.Span, 2), Format(taskMediaStats.Span, 2),
                                                Format(taskStats.MaxDelayTime, 2), Format(taskStats.AvgDelayTime, 2),
                                                Format(taskSearchStats.MaxDelayTime, 2), Format(taskSearchStats.AvgDelayTime, 2),
                                                Format(taskMediaStats.MaxDelayTime, 2), Format(taskMediaStats.AvgDelayTime, 2),
                                                taskRecords / taskSearchStats.Span.TotalSeconds, taskMedia / taskMediaStats.Span.TotalSeconds,
                                                taskStats.BytesPerSec, taskSearchStats.BytesPerSec, taskMediaStats.BytesPerSec, "");

                                        WritePerfData(perfMonFilename,
                                            DateTime.Now.ToString(fmtDate),
                                            Task.Name, "", taskRecords, taskMedia,
                                            taskStats.Bytes, taskSearchStats.Bytes, taskMediaStats.Bytes,
                                            taskStats.Span, taskSearchStats.Span, taskMediaStats.Span,
                                            taskStats.MaxDelayTime, taskStats.AvgDelayTime,
                                            taskSearchStats.MaxDelayTime, taskSearchStats.AvgDelayTime,
                                            taskMediaStats.MaxDelayTime, taskMediaStats.AvgDelayTime,
                                            taskRecords / taskSearchStats.Span.TotalSeconds, taskMedia / taskMediaStats.Span.TotalSeconds,
                                            taskStats.BytesPerSec, taskSearchStats.BytesPerSec, taskMediaStats.BytesPerSec, "");

                                        // Changed but recoverable metadata turn success into
                                        // SuccesWithMd. Notification runs unless resuming skips
                                        // the ProcessNotifications phase, and a failed
                                        // notification fails the task.
                                        if (result == TaskStatus.Success)
                                        {
                                            if (!string.IsNullOrEmpty(mdInfo))
                                                result = TaskStatus.SuccesWithMd;
                                            if (StartPhase(ResumeData.Phase.ProcessNotifications))
                                                if (!new Notifier(Task, result).Notify(log, logFileName, mdInfo, runTime, serverTime))
                                                    result = TaskStatus.Failed;
                                            notificationsSent = true;
                                        }
                                    }

                                    // The last URL is read before logout so a failure log can show
                                    // the last search request; a 30-second timeout bounds the
                                    // logout.
                                    lastRequest = client.Client.LastUrl;
                                    client.Client.Timeout = 30;
                                    client.Logout();
                                    // Keeps the mutex object reachable until the steps and logout
                                    // are done.
                                    GC.KeepAlive(mux);
                                }
                            }
                            catch (ThreadAbortException)
                            {
                                log.WriteLine("\r\n\r\nERROR: Task has been aborted");
                                result = TaskStatus.Failed;
                            }
                            catch (Exception ex)
                            {
                                ReportProgress("Failed");
                                log.WriteLine("ERRORS running the task");
                                log.WriteLine(ExceptionHandler.ExceptionInfo(ex));
                                result = TaskStatus.Failed;
                            }
                            finally
                            {
                                // Ensure the status is up to date
                                if (result == TaskStatus.Failed && !string.IsNullOrEmpty(mdInfo))
                                    result = TaskStatus.FailureWithMd;

                                // Log is refreshed here so it is set even when an exception left
                                // the block above.
                                Log = log.ToString();
                            }

                            // Notifications not yet sent, after a login failure or an exception,
                            // are sent now; a successful result still has to pass the resume phase
                            // check.
                            if (!notificationsSent)
                            {
                                if (!Task.Success(result) || StartPhase(ResumeData.Phase.ProcessNotifications))
                                    new Notifier(Task, result).Notify(log, logFileName, mdInfo, runTime, serverTime);
                                notificationsSent = true;
                            }

                            // Failed runs end the log with the last URL requested, taken before
                            // logout when available.
                            switch (result)
                            {
                                case TaskStatus.Success:
                                case TaskStatus.SuccesWithMd:
                                    break;
                                default:
                                    log.WriteLine();
                                    log.WriteLine("Last URL requested:");
                                    log.WriteLine(lastRequest ?? client.Client.LastUrl);
                                    break;
                            }

                            log.WriteLine();
                            log.WriteLine("      Task \"{0}\" {1}", Task.Name,
                              (result == TaskStatus.FailureWithMd ? "failed while trying to run with changed metadata" :
                                result == TaskStatus.SuccesWithMd ? "finished successfully with changed metadata" :
                                result == TaskStatus.Failed ? "failed" :
                                result == TaskStatus.Success ? "finished successfully" :
                                result == TaskStatus.MDchange ? "failed in an unexpected way" :
                                "failed in a very unexpected way"));
                            // Log is captured before the trailing blank lines, so those lines
                            // appear only in the file.
                            Log = log.ToString();
                            log.WriteLine();
                            log.WriteLine();
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // Failures outside the log block, such as opening the log or loading resume
                    // data, land here; the error is appended to Log and the run fails.
                    Log += "\r\n\r\nUnexpected error: " + ExceptionHandler.ExceptionInfo(ex);
                    result = TaskStatus.Failed;
                    return TaskStatus.Failed;
                }
                finally
                {
                    try
                    {
                        // Any failure storing audit data, including objects not created because
                        // the run failed early, is only traced.
                        taskAudit.Set(new Column<TaskColumn>(TaskColumn.TaskSeconds, (int)Math.Round(taskStats.Span.TotalSeconds)));
                        taskAudit.Set(new Column<TaskColumn>(TaskColumn.TaskStatus, result));
                        Auditor.Get().Add(taskAudit);
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.Trace(GetType(), "Cannot store audit data: {0}", ex);
                    }

                    try
                    {
                        progressReportMessageStart = "Task " + Task.Name + ": ";
                        ReportProgress("Storing results");

                        // Test runs store nothing. Resume data are saved only for failed runs of
                        // tasks that allow resuming, and the resulting file name or null goes to
                        // SaveRunResults with the run time, server time and next incremental
                        // bound.
                        if (!Testing)
                        {
                            try
                            {
                                string resumeFileName = null;
                                // Task.Success decides which statuses count as failures that may
                                // be resumed.
                                if (Task.AllowResume && !Task.Success(result))
                                {
                                    resumeFileName = workData.Save();
                                    if (string.IsNullOrEmpty(resumeFileName))
                                        EventLog.WriteEntry("Rets Connector",
                                            string.Format("\r\nUnable to save data to resume task {0}:\r\n{1}", Task,
                                            ExceptionHandler.ExceptionInfo(workData.Error)), EventLogEntryType.Error);
                                }
                                Task.SaveRunResults(runTime, serverTime, nextIncrementalDate, logFileName, result, resumeFileName);
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry("Rets Connector",
                                    "Unable to save run results: \r\n" + ExceptionHandler.ExceptionInfo(ex),
                                    EventLogEntryType.Error);
                                ReportProgress("Failed to save the Status and other run statistics");
                            }
                        }
                        ReportProgress(result.ToString());
                    }
                    finally
                    {
                        // Runs even if saving results throws, so a host always receives the final
                        // report with the result.
                        ProgressReport?.Invoke(
                          this,
                          new ProgressReportEventArgs(Task.Name, Task.Name + ": finished", result));
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // These catches cover failures from the finally blocks themselves; each returns
                // Failed, and the last two also write to the Windows event log.
                return TaskStatus.Failed;
            }
            catch (NullReferenceException nullReferenceEx)
            {
                EventLog.WriteEntry("Rets Connector", string.Format("Failed to run task:\r\n{0}", nullReferenceEx), EventLogEntryType.Error);
                return TaskStatus.Failed;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Rets Connector", string.Format("Failed to run task:\r\n{0}", ex), EventLogEntryType.Error);
                if (Task != null && ProgressReport != null)
                    ProgressReport(this, new ProgressReportEventArgs(Task.Name, Task.Name + ": failed", TaskStatus.Failed));

                return TaskStatus.Failed;
            }
            finally
            {
                Diagnostics.Trace(GetType(), "Finished task {0}", Task);
            }
        }

        private bool TaskEmpty()
        {
            if (Task != null) return false;
            log?.WriteLine("No task specified for running");
            return true;
        }


        /// <summary>
        /// Returns true when the cache lacks metadata for this client, when a metadata file is to
        /// be written, or when any step needs metadata: media without a key field, headers with
        /// non-system names over all fields, or selected fields missing ShortName or DbName. Steps
        /// that don't load data are skipped after the media check.
        /// </summary>
        private bool NeedsMetadata(string mdFileName)
        {
            var mdCache = Metadata.MetadataCache.Default;
            if (!mdCache.HasMetadata(client.Client))
                return true;

            if (mdFileName != null)
                return true;

            foreach (TaskStep step in Task)
            {
                if (step.DoMedia && step.KeyField == null)
                    return true;

                if (!step.LoadData)
                    continue;

                if (step.LoadAllFields)
                {
                    if (!step.TextOutputWithHeaders || step.TextOutputHeaderOption == FieldNameOption.System)
                        continue;
                    return true;
                }

                foreach (TaskField tf in step.Fields)
                    if (tf.ShortName == null || tf.DbName == null)
                        return true;
            }
            return false;
        }


        /// <summary>
        /// Returns the file name to store metadata under, or null when saving is off, the server
        /// gives no metadata version, no template is set, or a file for this version already
        /// exists. Any exception becomes a RetsClientException naming the template and version.
        /// </summary>
        private string MetadataStorageName()
        {
            var version = "";
            try
            {
                version = client.LoginInfo("MetadataVersion") ?? "";
                string id = client.LoginInfo("MetadataId") ?? "";
                if (!Task.SaveMetadata || string.IsNullOrEmpty(version) || string.IsNullOrEmpty(Task.MdFileName))
                    return null;
                string result = DatedFileName(Task.MdFileName);

                // Example: template 'md\meta.xml' with id ID and version V gives 'md\meta
                // (ID).V.xml'; without an id it gives 'md\meta.V.xml'.
                string v = string.IsNullOrEmpty(id) ? "." + version : " (" + id + ")." + version;
                result = Path.GetDirectoryName(result) + "\\" + Path.GetFileNameWithoutExtension(result) + v +
                    Path.GetExtension(result);
                return File.Exists(result) ? null : result;
            }
            catch (Exception ex)
            {
                throw new RetsClientException("Unable to resolve metadata file name " + Task.MdFileName +
                  " for version " + version, ex);
            }
        }


        /// <summary>
        /// Loads metadata into the client, writing them to mdFileName when one is given, applies
        /// them to the task through a problem solver, and returns false only for Error severity;
        /// info receives the solver's text, which RunTask uses to flag changed metadata.
        /// </summary>
        private bool GetMetadata(string mdFileName, out string info)
        {
            client.Client.Metadata = Metadata.MetadataCache.Default.GetMetadata(client.Client, mdFileName);
            if (mdFileName != null && File.Exists(mdFileName))
                log.WriteLine("Metadata stored in " + mdFileName);

            ReportProgress("Setting metadata");
            var problemSolver = new MetadataProblemsSolver();
            Task.SetMetadata(client.Client.Metadata, problemSolver);
            info = problemSolver.ToString();

            if (!string.IsNullOrEmpty(info))
                log.WriteLine("Metadata changed.");
            if (problemSolver.Severity != ProblemBuilder.SeverityLevel.None)
            {
                log.WriteLine();
                log.WriteLine("Metadata check:");
                log.WriteLine(info);
                log.WriteLine();
            }
            if (problemSolver.Severity != ProblemBuilder.SeverityLevel.Error)
                return true;
            ReportProgress("Metadata changed");
            log.WriteLine("ERROR: Unable to recover from metadata change");
            return false;
        }


        /// <summary>
        /// Finds, to within 30 seconds, the latest modification time matching the step's query,
        /// using count-only searches. It steps back from now in doubling intervals until records
        /// turn up or prevUpd is passed, checks that a day ahead reports nothing, then bisects
        /// between the two bounds. Any failure is logged and prevUpd is returned, so the bound
        /// doesn't move on errors.
        /// </summary>
        private DateTime GetNextUpdateTime(TaskStep step, DateTime prevUpd)
        {
            DateTime result;
            try
            {
                ReportProgress("Finding last update for " + step.Name);
                DateTime loUpd, hiUpd;
                int count;
                string response;

                loUpd = prevUpd;
                result = DateTime.Now;
                hiUpd = result.AddDays(1);
                count = 0;

                // Count=2 asks the RETS server for the record count only, so each probe returns a
                // COUNT element and no data.
                client.SelectTransaction("SEARCH");
                client.SetParameter("SearchType", step.MetadataResourceName);
                client.SetParameter("Class", step.MetadataClassName);
                client.SetParameter("Format", step.SearchFormat());
                client.SetParameter("QueryType", "DMQL2");
                client.SetParameter("Count", "2");

                // stepping back in growing intervals until modifications are found
                loUpd = DateTime.Now;
                count = 0;
                while (true)
                {
                    client.SetParameter("Query", step.QueriesString(loUpd, FieldNameOption.System));
                    if (!client.Run())
                        throw new RetsClientException("Client failed to run: " + client.ResponseError);
                    response = client.ResponseText;
                    switch (client.RetsStatusCode)
                    {
                        case 0:
                            GroupCollection matches = regexCount.Match(response).Groups;
                            if (matches.Count > 1)
                                count = int.Parse(matches[1].Value);
                            else
                                throw new RetsClientException("Incorrect or missing count");
                            break;
                        // RETS status 20201 (no records found) leaves count at zero.
                        case 20201:
                            break;
                        default:
                            throw
                              new RetsClientException(string.Format("Server failed to respond. Status={0}: {1}",
                                client.RetsStatusCode, client.RetsStatusText));
                    }
                    // Stops once records newer than loUpd exist, or once loUpd has reached
                    // prevUpd.
                    if (count > 0 || loUpd <= prevUpd)
                        break;
                    // loUpd - hiUpd is negative, so loUpd moves back by its current gap to hiUpd,
                    // doubling the gap: 24 hours, then 48, 96, 192, so loUpd goes to now minus 1
                    // day, 3 days, then 7 days.
                    loUpd = loUpd.AddHours((loUpd - hiUpd).TotalHours);
                }
                // No records found back to prevUpd, so the bound stays where it was.
                if (count <= 0)
                {
                    result = prevUpd;
                }
                else
                {
                    // A nonzero count one day ahead throws, which the outer catch turns into
                    // keeping prevUpd.
                    client.SetParameter("Query", step.QueriesString(hiUpd, FieldNameOption.System));
                    if (!client.Run())
                        throw new RetsClientException("Client failed to run: " + client.ResponseError);
                    response = client.ResponseText;
                    switch (client.RetsStatusCode)
                    {
                        case 0:
                            GroupCollection matches = regexCount.Match(response).Groups;
                            if (matches.Count > 1)
                            {
                                count = int.Parse(matches[1].Value);
                                if (count != 0)
                                    throw new RetsClientException("Server reported modifications in the future");
                            }
                            else throw new Exception("Incorrect or missing count");
                            break;

                        case 20201:
                            break;

                        default:
                            throw
                              new RetsClientException(string.Format("Server failed to respond. Status={0}: {1}",
                                client.RetsStatusCode, client.RetsStatusText));
                    }

                    // binary search for the last update
                    while ((hiUpd - loUpd).TotalSeconds > 30)
                    {
                        // Each probe halves the bracket: records after midUpd move loUpd up, none
                        // or status 20201 moves hiUpd down. A 48-hour bracket needs 13 probes to
                        // get under 30 seconds.
                        DateTime midUpd = loUpd.AddSeconds((hiUpd - loUpd).TotalSeconds / 2);
                        client.SetParameter("Query", step.QueriesString(midUpd, FieldNameOption.System));
                        if (!client.Run())
                            throw new RetsClientException("Client failed to run: " + client.ResponseError);
                        response = client.ResponseText;
                        switch (client.RetsStatusCode)
                        {
                            case 0:
                                GroupCollection matches = regexCount.Match(response).Groups;
                                if (matches.Count > 1)
                                {
                                    count = int.Parse(matches[1].Value);
                                    if (count == 0)
                                        hiUpd = midUpd;
                                    else
                                        loUpd = midUpd;
                                }
                                else throw new RetsClientException("Incorrect or missing count");
                                break;
                            case 20201:
                                hiUpd = midUpd;
                                break;
                            default:
                                throw
                                  new RetsClientException(string.Format("Server failed to respond. Status={0}: {1}",
                                    client.RetsStatusCode, client.RetsStatusText));
                        }
                    }
                    // loUpd is the last probe point that still reported records.
                    result = loUpd;
                }
            }
            catch (Exception ex)
            {
                // The error is logged but doesn't fail the task; the previous bound is kept.
                log.WriteLine("Unable to update incremental time: " + ex.Message);
                result = prevUpd;
            }
            return result;
        }


        // True - normal termination
        // False - error occurred and was reported to the log; no last update point can be saved.
        private bool RunStep(int stepIndex, TaskStep step)
        {
            // Stores the step in the shared field the helpers read, then wraps the work in audit,
            // statistics and performance output; stepIndex is one-based and used only for display.
            this.step = step;
            stepAudit = new SearchData(
              new Column<SearchColumn>(SearchColumn.Class, step.MetadataClassName),
              new Column<SearchColumn>(SearchColumn.Count, step.OutputWithCount),
              new Column<SearchColumn>(SearchColumn.Format, step.OutFormat),
              new Column<SearchColumn>(SearchColumn.Incremental, incrementalSince != null),
              new Column<SearchColumn>(SearchColumn.Limit, step.Limit),
              new Column<SearchColumn>(SearchColumn.Query, step.QueriesString(null, FieldNameOption.System))
            );
            stepSearchTransactions = 0;
            stepMediaTransactions = 0;
            ReportProgress("Started");
            log.WriteLine();
            log.WriteLine("    Running step \"{1}\"", DateTime.Now, step.Name);

            stepStats.Start();
            stepRecords = stepMedia = 0;
            // RunStep() does the work and returns false on any failure; statistics and audit are
            // recorded either way.
            bool result = RunStep();
            stepStats.Stop();

            // Step totals join the task totals before the audit and performance rows use them.
            taskRecords += stepRecords;
            taskMedia += stepMedia;

            stepAudit.Set(new Column<SearchColumn>(SearchColumn.Records, stepRecords));
            stepAudit.Set(new Column<SearchColumn>(SearchColumn.Media, stepMedia));
            stepAudit.Set(new Column<SearchColumn>(SearchColumn.Seconds, (int)stepStats.Span.TotalSeconds));
            stepAudit.Set(new Column<SearchColumn>(SearchColumn.SearchTransactions, stepSearchTransactions));
            stepAudit.Set(new Column<SearchColumn>(SearchColumn.MediaTransactions, stepMediaTransactions));
            taskAudit.AddSearch(stepAudit);

            if (Task.PerfMonToLog)
                log.WriteLine(
                    "Statistics for {0}. step {1}:"
                    + "\n    Records: \t {2}"
                    + "\n    Images: \t {3}"
                    + "\n    Total Bytes: \t {4:N0}"
                    + "\n    Record Bytes: \t {5:N0}"
                    + "\n    Image Bytes: \t {6:N0}"
                    + "\n    Total Time: \t {7}"
                    + "\n    Search Time: \t {8}"
                    + "\n    Media Time: \t {9}"
                    + "\n    Max Response Delay: \t {10}"
                    + "\n    Avg Response Delay: \t {11}"
                    + "\n    Max Records Delay: \t {12}"
                    + "\n    Avg Records Delay: \t {13}"
                    + "\n    Max Images Delay: \t {14}"
                    + "\n    Avg Images Delay: \t {15}"
                    + "\n    Avg Records per Sec: \t {16:N2}"
                    + "\n    Avg Images per Sec: \t {17:N2}"
                    + "\n    Avg Bytes per Sec: \t {18:N0}"
                    + "\n    Record Bytes per Sec: \t {19:N0}"
                    + "\n    Image Bytes per Sec: \t {20:N0}\n", stepIndex, step.Name, stepRecords, stepMedia,
                    stepStats.Bytes, stepSearchStats.Bytes, stepMediaStats.Bytes,
                    Format(stepStats.Span, 2), Format(stepSearchStats.Span, 2), Format(stepMediaStats.Span, 2),
                    Format(stepStats.MaxDelayTime, 2), Format(stepStats.AvgDelayTime, 2),
                    Format(stepSearchStats.MaxDelayTime, 2), Format(stepSearchStats.AvgDelayTime, 2),
                    Format(stepMediaStats.MaxDelayTime, 2), Format(stepMediaStats.AvgDelayTime, 2),
                    stepRecords / stepSearchStats.Span.TotalSeconds, stepMedia / stepMediaStats.Span.TotalSeconds,
                    stepStats.BytesPerSec, stepSearchStats.BytesPerSec, stepMediaStats.BytesPerSec, "");

            // Per-step performance rows are written unless the task asks for only the single run
            // row.
            if (!Task.PerfMonOneLine)
                // ReSharper disable once ExceptionNotDocumented
                WritePerfData(perfMonFilename,
                  DateTime.Now.ToString(fmtDate), Task.Name, stepIndex, stepRecords, stepMedia,
                  stepStats.Bytes, stepSearchStats.Bytes, stepMediaStats.Bytes,
                  stepStats.Span, stepSearchStats.Span, stepMediaStats.Span,
                  stepStats.MaxDelayTime, stepStats.AvgDelayTime,
                  stepSearchStats.MaxDelayTime, stepSearchStats.AvgDelayTime,
                  stepMediaStats.MaxDelayTime, stepMediaStats.AvgDelayTime,
                  stepRecords / stepSearchStats.Span.TotalSeconds, stepMedia / stepMediaStats.Span.TotalSeconds,
                  stepStats.BytesPerSec, stepSearchStats.BytesPerSec, stepMediaStats.BytesPerSec, "");
            log.WriteLine("    Step finished at {0}", DateTime.Now);
            log.WriteLine();
            ReportProgress(result ? "Finished" : "Failed");
            return result;
        }

        // True - normal termination
        // False - error occurred and was reported to the log; no last update point can be saved.
        private bool RunStep()
        {
            // Phase order: CreateDataFile, LoadXml for XML output, RequestData, then
            // RequestIndexes or LoadData, then LoadMedia. Each guarded phase goes through
            // StartPhase, and a phase skipped on resume copies its results back from the resume
            // snapshot.
            bool doMedia = step.DoMedia;
            bool requestDone = false;

            try
            {
                // When resuming, the saved mode flags replace the step's settings, since the XML
                // phase and earlier responses may have switched them off. Data are loaded only
                // with LoadData and a data file name.
                workData.doData = resuming ? resume.doData : step.LoadData && step.DataFileName.Length > 0;
                workData.useIndex = resuming ? resume.useIndex : step.DoIndex;
                workData.useOffset = resuming ? resume.useOffset : step.DoOffset;
                workData.offset = resuming ? resume.offset : 0;

                if (!workData.doData && !doMedia)
                {
                    log.WriteLine("Step {0} is configured to request no data nor media.", step.Name);
                    return true;
                }

                if (workData.doData)
                {
                    // A data file is created only when the phase runs; on resume the saved name is
                    // reused so rows are appended to the same file.
                    if (StartPhase(ResumeData.Phase.CreateDataFile))
                    {
                        workData.dataFileName = CreateOutputFile();
                        if (workData.dataFileName == null)
                            return false;
                    }
                    else
                        workData.dataFileName = resume.dataFileName;
                    if (!Testing)
                        log.WriteLine("Data file: {0}", workData.dataFileName);
                }

                // Search statistics start here and are stopped after the follow-up requests, and
                // again in finally.
                stepSearchStats.Start();
                taskSearchStats.Continue();
                string query = step.QueriesString(incrementalSince, FieldNameOption.System);

                client.Client.Timeout = step.SearchTimeout;
                client.SelectTransaction("SEARCH");
                client.SetParameter("SearchType", step.MetadataResourceName);
                client.SetParameter("Class", step.MetadataClassName);
                client.SetParameter("Format", step.SearchFormat());
                client.SetParameter("QueryType", "DMQL2");
                client.SetParameter("Query", query);
                // Limit is set only when LimitString returns text; a configured Offset wins,
                // otherwise offset paging starts at 1, and Count=1 asks for the count together
                // with data.
                string limit = step.LimitString(workData.offset, Testing);
                if (limit.Length > 0)
                    client.SetParameter("Limit", limit);
                if (step.Offset != -1)
                    client.SetParameter("Offset", step.Offset.ToString());
                else if (step.UseOffset)
                    client.SetParameter("Offset", "1");
                if (step.OutputWithCount)
                    client.SetParameter("Count", "1");
                // Keys must be in the select list for media and for index or offset follow-ups.
                SetSelectClause(workData.doData, doMedia, doMedia || workData.useIndex || workData.useOffset, FieldNameOption.System);

                if (workData.doData && step.OutFormat == SearchOutputFormat.Xml)
                {
                    if (StartPhase(ResumeData.Phase.LoadXml))
                    {
                        if (!requestDone)
                        {
                            log.WriteLine("Search query: {0}", query);
                            requestDone = true;
                        }
                        stepSearchTransactions++;
                        // With a payload name the request switches to standard names: format,
                        // select and query are rebuilt with FieldNameOption.Standard.
                        if (!string.IsNullOrEmpty(client.Client.PayloadName))
                        {
                            client.SetParameter("StandardNames", client.Client.PayloadName);
                            client.SetParameter("Format", client.Client.PayloadName);
                            client.SetParameter("Query", step.QueriesString(incrementalSince, FieldNameOption.Standard));
                            SetSelectClause(workData.doData, doMedia, doMedia || workData.useIndex || workData.useOffset, FieldNameOption.Standard);
                        }
                        if (!client.Run())
                        {
                            log.WriteLine("ERROR in step {0}. Client failed: {1}", step.Name, client.ResponseError);
                            return false;
                        }

                        // The raw XML is saved before the status is examined, so the file holds
                        // what the server sent even when the step then fails.
                        SaveXmlFile(workData.dataFileName);
                        switch (client.RetsStatusCode)
                        {
                            case 0:
                            case 20201:
                                log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                workData.useIndex = false;
                                break;

                            // Status 20208 (maximum records exceeded) is fatal only in incremental
                            // mode, where a partial pull can't be accepted; a full pull keeps the
                            // partial file.
                            case 20208:
                                if (incrementalSince != null)
                                {
                                    log.WriteLine("Error detected: not all data returned in incremental mode");
                                    log.WriteLine("ERROR downloading data: RETS Status code = {0}: {1}",
                                        client.RetsStatusCode, client.RetsStatusText);
                                    return false;
                                }
                                log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                break;

                            default:
                                log.WriteLine("Error detected: server failed the request");
                                log.WriteLine("Request: {0}", client.Parameters);
                                log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                return false;
                        }
                    }

                    // For subsequent requests for data skip XML
                    workData.doData = false;
                    workData.dataFileName = null;
                    // doData is now false, so the select becomes the media field list whatever the
                    // third argument; format and query go back to COMPACT and system names for the
                    // key requests.
                    SetSelectClause(workData.doData, doMedia, doMedia || workData.useIndex, FieldNameOption.System);
                    client.SetParameter("Format", "COMPACT");
                    client.SetParameter("StandardNames", (string)null);
                    client.SetParameter("Query", query);
                }

                // Duplicate filtering follows the step's UseOffset setting, while the key list is
                // kept for media or index loading.
                pd = new ProcessingData(doMedia || workData.useIndex, step.UseOffset);
                // Names what is fetched in log messages: keys when there is no data file, as with
                // media only or after XML.
                string dataIntent = workData.dataFileName == null ? "keys" : "data";

                if (workData.doData || doMedia)
                {
                    if (StartPhase(ResumeData.Phase.RequestData))
                    {
                        ReportProgress("Requesting " + dataIntent);
                        if (!requestDone)
                        {
                            log.WriteLine("Search query: {0}", query);
                            requestDone = true;
                        }
                        stepSearchTransactions++;
                        if (!client.Run())
                        {
                            log.WriteLine("ERROR in step {0}. Client failed: {1}", step.Name, client.ResponseError);
                            return false;
                        }

                        ReportProgress("Processing data");
                        if (step.OutFormat == SearchOutputFormat.Text && !step.LoadAllFields)
                            pd.SetRequestedFields(step.Fields);
                        // The first response goes to the data file, or nowhere when only keys are
                        // wanted; the next offset is one past the records accepted, so 250 rows
                        // give offset 251.
                        ProcessTextFile(workData.dataFileName, pd, ProcessingDataMode.initial, -1);
                        workData.offset = pd.RecordsProcessed + 1;

                        switch (client.RetsStatusCode)
                        {
                            case 0:
                                // Status 0: the pull is complete when testing, without MAXROWS, or
                                // with the step limit reached, and follow-ups are then disabled. A
                                // truncated response with no index or offset follow-up fails in
                                // incremental mode and is kept as partial otherwise.
                                if (Testing || !pd.MaxRows || step.Limit >= 0 && pd.RecordsProcessed >= step.Limit)
                                {
                                    if (workData.dataFileName != null)
                                        log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                                    log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                    workData.useIndex = workData.useOffset = false;
                                }
                                else if (!workData.useIndex && !workData.useOffset)
                                {
                                    if (workData.dataFileName != null)
                                        log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                                    log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                    if (incrementalSince != null)
                                    {
                                        log.WriteLine("Error detected: not all {0} returned in incremental mode", dataIntent);
                                        return false;
                                    }
                                }
                                break;

                            // 20201 means no records: the step ends successfully here and media
                            // are not attempted.
                            case 20201:
                                if (workData.dataFileName != null)
                                    log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                                log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                log.WriteLine("No data match the search criteria");
                                return true;

                            // 20208 fails an incremental pull only when no index or offset
                            // follow-up can fetch the rest.
                            case 20208:
                                if (!workData.useIndex && !workData.useOffset)
                                {
                                    if (workData.dataFileName != null)
                                        log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                                    log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                    if (incrementalSince != null)
                                    {
                                        log.WriteLine("Error detected: not all {0} returned in incremental mode", dataIntent);
                                        return false;
                                    }
                                }
                                break;

                            default:
                                if (workData.dataFileName != null)
                                    log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                                log.WriteLine("Error detected: server failed the request");
                                log.WriteLine("Request: {0}", client.Parameters);
                                log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                return false;
                        }
                        // Keys and media field order are stored for media loading and for a resume
                        // of later phases.
                        workData.keyList = pd.KeyList;
                        workData.fieldsForMedia = pd.FieldsForMedia;
                    }
                    else
                    {
                        // Skipped on resume: keys, offset and media fields come from the snapshot.
                        workData.keyList = resume.keyList;
                        workData.offset = resume.offset;
                        workData.fieldsForMedia = resume.fieldsForMedia;
                        workData.keyList = resume.keyList;
                    }
                }

                stepAudit.Set(new Column<SearchColumn>(SearchColumn.Indexed, false));
                // Index loading takes precedence over offset paging; at most one of them runs.
                if (workData.useIndex)
                {
                    if (StartPhase(ResumeData.Phase.RequestIndexes))
                    {
                        if (!LoadWithIndex(query, doMedia, dataIntent))
                            return false;
                    }
                    else
                    {
                        workData.keyList = resume.keyList;
                        workData.fieldsForMedia = resume.fieldsForMedia;
                    }
                }
                else if (workData.useOffset)
                {
                    if (StartPhase(ResumeData.Phase.LoadData))
                    {
                        if (!LoadWithOffset(query, doMedia))
                            return false;
                    }
                    else
                    {
                        workData.offset = resume.offset;
                        workData.keyList = resume.keyList;
                        workData.fieldsForMedia = resume.fieldsForMedia;
                    }
                }

                stepSearchStats.Stop();
                taskSearchStats.Stop();

                stepAudit.Set(new Column<SearchColumn>(SearchColumn.RetsStatusCode, client.RetsStatusCode));
                stepAudit.Set(new Column<SearchColumn>(SearchColumn.RetsStatusText, client.RetsStatusText));


                // Without media the step ends after the searches.
                if (!doMedia)
                    return true;

                // ReSharper disable once ExceptionNotDocumented
                if (StartPhase(ResumeData.Phase.LoadMedia))
                {
                    // We start media processing here to disable the timer at the end
                    try
                    {
                        stepMediaStats.Start();
                        taskMediaStats.Continue();
                        if (!LoadMedia(workData, workData.dataFileName))
                            return false;
                    }
                    finally
                    {
                        stepMediaStats.Stop();
                        taskMediaStats.Stop();
                    }

                    // Somehow the current RetsStatusCode is -1
                    if (client.RetsStatusCode < 0)
                        return true;

                    // The audit keeps the search status when media loading leaves a negative code;
                    // otherwise the media status replaces it.
                    stepAudit.Set(new Column<SearchColumn>(SearchColumn.RetsStatusCode, client.RetsStatusCode));
                    stepAudit.Set(new Column<SearchColumn>(SearchColumn.RetsStatusText, client.RetsStatusText));
                }
                return true;
            }
            catch (Exception ex)
            {
                log.WriteLine("ERROR in step {0}. {1}", step.Name, ExceptionHandler.ExceptionInfo(ex));
                return false;
            }
            finally
            {
                // Stopping every counter here covers early returns and exceptions alike.
                stepStats.Stop();
                stepSearchStats.Stop();
                stepMediaStats.Stop();
                taskSearchStats.Stop();
                taskMediaStats.Stop();
                // stepRecords takes the record count of the step's ProcessingData.
                if (pd != null)
                    stepRecords = pd.RecordsProcessed;

                // Test runs delete their data file, ignoring any deletion error.
                if (Testing)
                {
                    try
                    {
                        if (workData.dataFileName != null)
                            File.Delete(workData.dataFileName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the full key index (Select is the key field, no limit), removes keys already
        /// loaded, then requests the rest in batches by adding a key-list condition to the query. A
        /// failed index request fails in incremental mode and otherwise ends with partial data.
        /// Returns false only when an incremental pull would be incomplete or the server returns an
        /// unexpected status.
        /// </summary>
        private bool LoadWithIndex(string query, bool doMedia, string dataIntent)
        {
            stepAudit.Set(new Column<SearchColumn>(SearchColumn.Indexed, true));
            ReportProgress("Requesting key index");
            client.SetParameter("COUNT", "0");
            client.SetParameter("Limit", "NONE");
            client.SetParameter("Select", step.KeyField.SystemName);
            stepSearchTransactions++;
            if (!client.Run())
            {
                if (incrementalSince != null)
                {
                    if (workData.dataFileName != null)
                        log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                    log.WriteLine("Error detected: not all data returned in incremental mode");
                    log.WriteLine("ERROR while asking for full key index: {0}", client.ResponseError);
                    return false;
                }
                log.WriteLine("Not all data returned. Server failed to provide full key index: {0}", client.ResponseError);
                workData.useIndex = false;
            }
            else
            {
                ReportProgress("Loading key index");
                // The index response is written nowhere; index mode only collects keys.
                ProcessTextFile((StreamWriter)null, pd, ProcessingDataMode.index, -1);
                pd.AdjustKeysToLoad();
                if (client.RetsStatusCode != 0)
                {
                    log.WriteLine("Not all data returned. Server failed to provide full index key.");
                    log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                }
                else
                {
                    SetSelectClause(workData.doData, doMedia, doMedia, FieldNameOption.System);
                    // The block size is the number of keys already loaded, kept between 20 and
                    // 20000, and lowered to BatchSize when that is positive and smaller. Examples:
                    // 5 loaded keys give 20, 50000 give 20000, and BatchSize 500 caps either at
                    // 500.
                    int blockSize = Math.Min(Math.Max(20, pd.KeyList.Count), 20000);
                    if (blockSize > step.BatchSize && step.BatchSize > 0)
                        blockSize = (int)step.BatchSize;
                    string keyList;
                    string lastKeyList = "";
                    // Follow-up COLUMNS lines no longer re-locate the key field unless offset
                    // paging is on, so the positions from the first response stay in use.
                    pd.NeedsKeyList = false;
                    // Batches continue until keys run out or the step limit is reached.
                    while (step.Limit < 0 || pd.RecordsProcessed < step.Limit)
                    {
                        keyList = pd.GetBatchKeysString(blockSize);
                        if (string.IsNullOrEmpty(keyList))
                            break;
                        // A batch that wasn't cleared comes back unchanged; instead of being sent
                        // again it is dropped and the next batch is drawn.
                        if (keyList == lastKeyList)
                        {
                            pd.ClearBatch();
                            continue;
                        }
                        lastKeyList = keyList;
                        // The key condition is appended to the step's query, e.g. query Q, key
                        // field K and keys a,b give 'Q,(K=a,b)'.
                        client.SetParameter("Query", query + ",(" + step.KeyField.SystemName + "=" + keyList + ")");
                        stepSearchTransactions++;
                        if (!client.Run())
                        {
                            if (incrementalSince != null)
                            {
                                if (workData.dataFileName != null)
                                    log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                                log.WriteLine("Error detected: not all data returned in incremental mode");
                                log.WriteLine("ERROR while asking for more {1}: {0}", client.ResponseError, dataIntent);
                                return false;
                            }
                            // Outside incremental mode a failed batch is only logged; the batch
                            // isn't cleared, so the repeat check drops it on the next pass.
                            log.WriteLine("Not all data returned. Server failed to provide more {1}: {0}",
                                client.ResponseError, dataIntent);
                        }
                        else
                        {
                            ProcessTextFile(workData.dataFileName, pd, ProcessingDataMode.additional, step.Limit);
                            switch (client.RetsStatusCode)
                            {
                                case 0:
                                case 20201:
                                    break;

                                // 20208 keeps the batch and loops, and the repeat check then drops
                                // it.
                                case 20208:
                                    continue;

                                default:
                                    if (workData.dataFileName != null)
                                        log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                                    log.WriteLine("Error detected: server failed to send more {0}", dataIntent);
                                    log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                    return false;
                            }

                            // A truncated batch isn't cleared here either, so it is also dropped
                            // by the repeat check.
                            if (!pd.MaxRows)
                                pd.ClearBatch();
                        }
                    }
                }
            }
            if (workData.dataFileName != null)
                log.WriteLine("{0} records downloaded", pd.RecordsProcessed);

            workData.keyList = pd.KeyList;
            workData.fieldsForMedia = pd.FieldsForMedia;
            return true;
        }

        /// <summary>
        /// Pages through the result with Offset and Limit, starting after the first response, until
        /// a page has no MAXROWS, KeyList reaches the step limit, or too many rows repeat. Rows
        /// repeated from the current or previous page are rejected but still advance the offset.
        /// Returns false on failures in incremental mode, unexpected statuses, or a success rate
        /// below 20 percent.
        /// </summary>
        private bool LoadWithOffset(string query, bool doMedia)
        {
            int offset = workData.offset;
            // Seeds the duplicate filter with the keys already loaded.
            pd.SetKeys(workData.keyList);
            while (step.Limit < 0 || pd.KeyList.Count < step.Limit)
            {
                client.SetParameter("Offset", offset.ToString());
                client.SetParameter("Limit", step.LimitString(offset, Testing));
                if (!client.Run())
                {
                    if (incrementalSince != null)
                    {
                        if (workData.dataFileName != null)
                            log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                        log.WriteLine("Error detected: not all data returned in incremental mode");
                        log.WriteLine("ERROR while asking for data at offset {1}: {0}", client.ResponseError, offset);
                        return false;
                    }
                    log.WriteLine("Not all data returned. Server failed to provide data at offset {1}: {0}",
                        client.ResponseError, offset);
                }
                else
                {
                    ProcessTextFile(workData.dataFileName, pd, ProcessingDataMode.additional, step.Limit);
                    switch (client.RetsStatusCode)
                    {
                        case 0:
                        case 20201:
                            break;

                        case 20208:
                            if (!pd.MaxRows)
                                log.WriteLine("WARNING: Server indicates there are more data, but does not send MAXROWS.");
                            break;

                        default:
                            if (workData.dataFileName != null)
                                log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                            log.WriteLine("Error detected: server failed to send data at offset {0}", offset);
                            log.WriteLine("RETS Status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                            return false;
                    }
                }

                if (!pd.MaxRows)
                {
                    if (workData.dataFileName != null)
                        log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                    break;
                }

                // Example: a 100-row page with 85 repeats gives 15 percent and fails the step.
                if (pd.SuccessRate < 20)
                {
                    // Unless the error is caused by incorrect data type in input, this server simply does not support offsets.
                    if (workData.dataFileName != null)
                        log.WriteLine("{0} records downloaded", pd.RecordsProcessed);
                    log.WriteLine("Error: Too many repeating records received. Server does not support offset.");
                    return false;
                }

                // ReSharper disable once ExceptionNotDocumented
                Diagnostics.Trace("Task Runner", "{0} records downloaded from offset {1} with limit of {2}",
                    pd.RecordsProcessedInBatch, offset, step.LimitString(offset, Testing));

                // The offset moves by every row of the page, accepted or rejected, so offset 251
                // plus a 250-row page gives 501; saving it lets a resume continue here.
                offset += pd.RecordsProcessedInBatch;
                workData.offset = offset;
            }
            return true;
        }

        /// <summary>
        /// Chooses the Select list: media fields when no data are loaded, a null list when the step
        /// loads all fields, the download list when media or keys are needed, else the step's own
        /// fields.
        /// </summary>
        private void SetSelectClause(bool doData, bool doMedia, bool useKeys, FieldNameOption fieldNameOption)
        {
            client.SetParameter("Select", TaskStep.MakeString
              (!doData ? step.MediaFieldsList() :
              step.LoadAllFields ? null :
              doMedia ? step.DownloadFieldsList() :
              useKeys ? step.DownloadFieldsList() : step.Fields, fieldNameOption));
        }


        /// <summary>
        /// Maps the step's write option to a CreateTextFile code, with test runs using the same
        /// code as UniqueFile, and returns null after logging when no file could be created.
        /// </summary>
        private string CreateOutputFile()
        {
            ReportProgress("Creating data file");
            string fileName = RetsSimpleClient.CreateTextFile(DatedFileName(step.DataFileName),
              Testing ? 3 :
              step.DataFileOptions == FileWriteOptions.Append ? 2 :
              step.DataFileOptions == FileWriteOptions.Overwrite ? 1 :
              step.DataFileOptions == FileWriteOptions.UniqueFile ? 3 : 0);
            if (fileName.Length == 0)
                log.WriteLine("ERROR: Unable to create data file");

            return fileName.Length == 0 ? null : fileName;
        }

        /// <summary>
        /// A null file name sends output to a null writer, so lines are parsed but not stored;
        /// otherwise lines are appended to the file.
        /// </summary>
        private void ProcessTextFile(string fileName, ProcessingData pd, ProcessingDataMode mode, int limit)
        {
            if (fileName == null)
            {
                ProcessTextFile((StreamWriter)null, pd, mode, limit);
                return;
            }

            using (StreamWriter sw = File.AppendText(fileName))
                ProcessTextFile(sw, pd, mode, limit);
        }

        // limit<0 if not check limit is necessary
        private void ProcessTextFile(StreamWriter f, ProcessingData pd, ProcessingDataMode mode, int limit)
        {
            // Each response starts a new batch, resetting MaxRows and the per-batch counters.
            pd.PrepareBatch();
            string line;
            // Reads until the client returns null; lines past the limit are still read, draining
            // the response, but skipped.
            while ((line = client.ReadCompactLine()) != null)
            {
                if (mode == ProcessingDataMode.index)
                {
                    if (pd.KeysLoaded % 1000 == 0)
                        ReportProgress(string.Format("Loading index: {0} keys loaded", pd.KeysLoaded));
                }
                else
                {
                    // Limit is >= 0 if we process writing additional records
                    if (mode == ProcessingDataMode.additional && limit >= 0 && pd.RecordsProcessed >= limit)
                        continue;
                    // Progress is reported whenever the record count is a multiple of 100,
                    // including zero before the first record.
                    if (pd.RecordsProcessed % 100 == 0)
                        ReportProgress(string.Format("Processed {0} data lines", pd.RecordsProcessed));
                }
                FileWrite(f, pd.ProcessDataLine(line, client, step, mode));
            }
        }


        /// <summary>
        /// Appends the raw response bytes in reads of up to 1000 bytes until Read returns 0,
        /// reporting the running total after each read.
        /// </summary>
        private void SaveXmlFile(string fileName)
        {
            using (Stream FS = File.Open(fileName, FileMode.Append, FileAccess.Write))
            {
                var rcvBytes = new byte[1000];
                int bytesLoaded;
                var totBytes = 0;
                while ((bytesLoaded = client.Read(rcvBytes, 0, rcvBytes.Length)) > 0)
                {
                    FS.Write(rcvBytes, 0, bytesLoaded);
                    totBytes += bytesLoaded;
                    ReportProgress(string.Format("{0} bytes downloaded", totBytes));
                }
                log.WriteLine("{0} bytes downloaded", totBytes);
            }
        }

        /// <summary>
        /// Counters shared by RunTask and the step methods: the task-level ones span the run, the
        /// step-level ones are restarted for each step.
        /// </summary>
        private StatsSet stats;
        private Stats taskStats, taskSearchStats, taskMediaStats, stepStats, stepSearchStats, stepMediaStats;
        /// <summary>
        /// taskRecords and taskMedia accumulate over steps; stepRecords comes from ProcessingData
        /// and stepMedia from LoadMedia.
        /// </summary>
        private int taskRecords, stepRecords, stepSearchTransactions;
        private int taskMedia, stepMedia, stepMediaTransactions;
        private TaskData taskAudit;
        private SearchData stepAudit;
        /// <summary>
        /// The step being run, set by RunStep and read by the helpers.
        /// </summary>
        private TaskStep step;
        /// <summary>
        /// ProcessingData of the current step, created in RunStep() and used by the follow-up
        /// loaders.
        /// </summary>
        private ProcessingData pd;

        /// <exception cref="Exception">Exceptions from the client while writing media</exception>
        private bool LoadMedia(ResumeData workData, string dataFilename)
        {
            // Downloads each media selection of the step for all keys in batches of 10, storing
            // files, a locations file, or a location column in the data file. Failures set the
            // result to false, but the remaining selections still run; a batch that throws ends
            // only its own selection. When resuming, the saved selection and batch position are
            // picked up.
            bool success = true;
            string resoDelimiter;
            List<string[]> keys = workData.keyList;
            // DataDelimiter 1 selects comma, 2 pipe, anything else tab; only the comma case gets
            // quote handling in LocationWriter and for location values.
            switch (step.DataDelimiter)
            {
                case 1: resoDelimiter = ","; break;
                case 2: resoDelimiter = "|"; break;
                default: resoDelimiter = "\t"; break;
            }
            if (keys.Count > 0)
            {
                int mediaIndex = 0;
                if (resuming && resume.stepIndex == workData.stepIndex)
                    mediaIndex = resume.indexMediaBlock;
                for (; mediaIndex < step.Media.Count; mediaIndex++)
                {
                    workData.indexMediaBlock = mediaIndex;
                    MediaSelection selection = step.Media[mediaIndex];
                    log.WriteLine();
                    log.WriteLine("Downloading media: {0}", selection.MetadataObjectName);

                    string mediaIndexString = ":" + selection.MediaIndexes + ",";

                    LocationWriter locWriter = null;
                    string fileName = DatedFileName(selection.MediaFilenameFormat());

                    switch (selection.Storage)
                    {
                        // Only text data files can take a location column; the data file is
                        // rewritten through a LocationWriter, copying the count line unchanged and
                        // extending the header line with a column name.
                        case MediaSelection.StorageType.LocationInData:
                            if (step.OutFormat != SearchOutputFormat.Text)
                            {
                                log.WriteLine("Unable to append " + selection.MetadataObjectName + " locations to XML data file");
                                continue;
                            }
                            locWriter = new LocationWriter(dataFilename, resoDelimiter);
                            if (step.OutputWithCount)
                                locWriter.CopyLine();
                            if (step.TextOutputWithHeaders)
                                locWriter.AppendLine(selection.MetadataObjectName + " location");
                            break;

                        case MediaSelection.StorageType.LocationsFile:
                            // Same file name again means append, not overwrite.
                            foreach (MediaSelection m in step.Media)
                                if (m.LocationsFilename == selection.LocationsFilename)
                                {
                                    // The first selection using this file name finds itself and
                                    // overwrites; a later one finds the earlier selection first
                                    // and appends.
                                    locWriter = new LocationWriter(selection.LocationsFilename, m != selection);
                                    break;
                                }
                            break;

                        case MediaSelection.StorageType.MediaFiles:
                            // Replaces {SystemName} placeholders with positions in fieldsForMedia:
                            // with fields [K, P], 'img_{K}_{P}' becomes 'img_{0}_{1}', positions
                            // that match each key row passed to GetObjects.
                            for (int i = 0; i < workData.fieldsForMedia.Count; i++)
                                fileName = fileName.Replace("{" + workData.fieldsForMedia[i].SystemName + "}", "{" + i + "}");
                            break;
                    }

                    int locations = 0;
                    int i2 = 0;
                    // The saved key list and batch position apply only to the selection that was
                    // running when the saved run stopped.
                    if (resuming && resume.stepIndex == workData.stepIndex && resume.indexMediaBlock == workData.indexMediaBlock)
                    {
                        keys = resume.keyList;
                        i2 = resume.mediaBatchIndex;
                    }
                    // Batches of 10 keys, the last taking the remainder: 23 keys give batches
                    // starting at 0, 10 and 20, the last with 3 keys.
                    for (; i2 < keys.Count; i2 += 10)
                    {
                        workData.mediaBatchIndex = i2;
                        ReportProgress(string.Format("Media {0}/{1}: {2}/{3}",
                          mediaIndex + 1, step.Media.Count, i2, keys.Count));
                        int first = 10;
                        if (first + i2 > keys.Count)
                            first = keys.Count - i2;
                        string[] selectionList = new string[first];
                        for (int i3 = 0; i3 < first; i3++)
                            selectionList[i3] = keys[i3 + i2][0];

                        // Example: with MediaIndexes '*' the separator is ':*,', so keys k1 and k2
                        // give 'k1:*,k2' plus ':*,', trimmed to 'k1:*,k2:*'.
                        string mediaIds = string.Join(mediaIndexString, selectionList) + mediaIndexString;
                        mediaIds = mediaIds.TrimEnd(',');

                        int lineIndex = 0;
                        try
                        {
                            if (selection.Storage == MediaSelection.StorageType.MediaFiles)
                            {
                                string[][] batchKeys = new string[first][];
                                for (int i3 = 0; i3 < first; i3++)
                                    batchKeys[i3] = workData.keyList[i3 + i2];

                                int filesLoaded = -1;
                                int order = 0;
                                while (true)
                                {
                                    try
                                    {
                                        stepMediaTransactions++;
                                        // ReSharper disable once ExceptionNotDocumented
                                        filesLoaded = client.GetObjects(
                                            fileName,
                                            step.MetadataResourceName,
                                            selection.MetadataObjectName,
                                            mediaIds,
                                            batchKeys);
                                        break;
                                    }
                                    catch (WebException wex)
                                    {
                                        // Only timeouts with a RequestTimedOut subscriber may be
                                        // retried; statistics pause while the handler runs, and a
                                        // retry uses the handler's timeout and the next attempt
                                        // number.
                                        if (wex.Status != WebExceptionStatus.Timeout)
                                            throw;
                                        if (RequestTimedOut == null)
                                            throw;
                                        stats.Stop();
                                        var args =
                                          new RequestTimedOutEventArgs("GetMedia", client.Client.Timeout, step.SearchTimeout, order);
                                        // ReSharper disable once PossibleNullReferenceException
                                        RequestTimedOut(this, args);
                                        stats.Start();
                                        if (!args.Retry)
                                            throw;
                                        client.Client.Timeout = args.Timeout;
                                        order++;
                                        ReportProgress(string.Format("Media {0}/{1}: {2}/{3} - restarted with a timeout of {4} sec",
                                          mediaIndex + 1, step.Media.Count, i2, keys.Count, args.Timeout));
                                    }
                                }
                                // A negative file count marks failure, but later batches of this
                                // selection still run.
                                if (filesLoaded < 0)
                                {
                                    log.WriteLine("ERROR downloading media: RETS status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                                    success = false;
                                }
                                else
                                    locations += filesLoaded;
                            }
                            else
                            {
                                List<MediaLocationInfo> loc = client.GetObjectLocations(step.MetadataResourceName, selection.MetadataObjectName, mediaIds);
                                if (loc == null)
                                {
                                    log.WriteLine("ERROR getting media locations: RETS status code = {0}: {1}",
                                      client.RetsStatusCode, client.RetsStatusText);
                                    // Ten empty locations are appended for the failed batch.
                                    for (int i3 = 0; i3 < 10; i3++)
                                        locWriter.AppendLine("");
                                    success = false;
                                }
                                else if (selection.Storage == MediaSelection.StorageType.LocationsFile)
                                {
                                    foreach (MediaLocationInfo m in loc)
                                    {
                                        if (m.Location.Length > 0)
                                        {
                                            locWriter.WriteLine(m.RecordID + "\t" + m.Index + "\t" + m.Location + "\t" + m.Description);
                                            locations++;
                                        }
                                    }
                                }
                                else
                                {
                                    // Locations are sorted and grouped per key in batch order;
                                    // each key's locations form one comma-joined value, quoted
                                    // when the delimiter is a comma and the value has one. This
                                    // relies on the data file holding one row per key, in key
                                    // order.
                                    loc.Sort();
                                    for (lineIndex = 0; lineIndex < first; lineIndex++)
                                    {
                                        string currID = keys[lineIndex + i2][0];
                                        var currLoc = new StringBuilder();
                                        foreach (MediaLocationInfo m in loc)
                                            if (m.RecordID == currID)
                                            {
                                                currLoc.Append(",").Append(m.Location);
                                                locations++;
                                            }
                                        string locStr = currLoc.ToString();
                                        if (locStr.Length > 1)
                                            locStr = locStr.Substring(1);
                                        if (resoDelimiter == "," && locStr.Contains(","))
                                            locStr = '"' + locStr + '"';
                                        locWriter.AppendLine(locStr);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception ends this selection's batches and sets the result to
                            // false; the remaining selections continue.
                            log.WriteLine("Failed to retrieve media: {0}", ExceptionHandler.ExceptionInfo(ex));
                            log.WriteLine("RETS status code = {0}: {1}", client.RetsStatusCode, client.RetsStatusText);
                            success = false;
                            // All remaining rows are padded with empty locations, so no data rows
                            // are dropped from the data file.
                            if (selection.Storage == MediaSelection.StorageType.LocationInData)
                                for (; lineIndex < keys.Count - i2; lineIndex++)
                                    locWriter.AppendLine("");
                            break;
                        }
                    }

                    // Close releases the writer and returns a warning when the temporary copy
                    // can't be removed.
                    string status = locWriter?.Close();

                    if (status != null) log.WriteLine(status);
                    if (locations > 0)
                    {
                        stepMedia += locations;
                        switch (selection.Storage)
                        {
                            case MediaSelection.StorageType.MediaFiles:
                                log.WriteLine(string.Format("{0} {1} files stored at {2}", locations, selection.MetadataObjectName,
                                  fileName));
                                break;
                            case MediaSelection.StorageType.LocationsFile:
                                log.WriteLine(string.Format("{0} {1} locations collected in {2}", locations,
                                  selection.MetadataObjectName, selection.LocationsFilename));
                                break;
                            case MediaSelection.StorageType.LocationInData:
                                log.WriteLine(string.Format("{0} {1} locations added to data file", locations, selection.MetadataObjectName));
                                break;
                        }
                    }
                    else
                        log.WriteLine("No " + selection.MetadataObjectName + " found");
                }
            }
            else log.WriteLine("No records found for media download");

            return success;
        }


        // ReSharper disable once UnusedParameter.Local
        private bool WritePerfData(string filename, params object[] data)
        {
            // A null file name means performance data are off and counts as success. The values
            // are written as one tab-separated row, and any write error is logged as a warning and
            // returns false.
            if (filename == null)
                return true;
            try
            {
                using (StreamWriter sw = File.AppendText(filename))
                {
                    var strData = new string[data.Length];
                    for (var i = 0; i < data.Length; i++)
                        strData[i] = data[i].ToString();
                    sw.WriteLine(string.Join("\t", strData));
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.WriteLine("WARNING: Unable to store performance data: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Empty strings from ProcessDataLine mean nothing to write and are skipped, as is every
        /// line when there is no writer.
        /// </summary>
        private static void FileWrite(StreamWriter f, string line)
        {
            if (f != null && line.Length > 0)
                f.WriteLine(line);
        }

        // Formats a timespan to h:mm:ss.sssf
        // dec - how many decimals of a second to show
        // Drops the leading zeroes
        // Always shows minutes if hours are displayed
        // Always shows seconds if minutes are displayed
        // Drops seconds if shows only whole hours
        // Drops decimals and their separator if shows a whole number of seconds
        private static string Format(TimeSpan span, int dec)
        {
            // Examples with dec 2: 5.25 seconds prints as '0:00:05.250', loses its leading zeros
            // and colons to '5.250', is cut to '5.25' and gets ' sec'; 1 hour 2 minutes 3.5
            // seconds gives '1:02:03.50'.
            string result = string.Format("{0}:{1:d2}:{2:d2}.{3:d3}",
              (int)span.TotalHours, span.Minutes, span.Seconds, span.Milliseconds);
            int i = 0;
            for (; result[i] == '0' || result[i] == ':'; i++) { }
            // Stepping back one keeps a zero before the point for spans under a second, so 0.5
            // seconds gives '0.50 sec'.
            if (result[i] == '.') i--;
            result = result.Substring(i);

            // Cuts the point and all three digits when dec is 0 or less, otherwise 3 - dec digits;
            // dec 3 or more keeps milliseconds.
            if (dec < 3) result = result.Substring(0, result.Length - (dec <= 0 ? 4 : 3 - dec));

            if (result.IndexOf(':') < 0)
                result += " sec";

            return result;
        }
    
        /// <summary>
        /// Both placeholders use runTime, so every file of a run gets the same stamp; names without
        /// placeholders pass through unchanged.
        /// </summary>
        private string DatedFileName(string filename)
        {
            return filename.Replace("{date}", runTime.ToString(DateFormat)).Replace("{time}", runTime.ToString(TimeFormat));
        }
    }
}
