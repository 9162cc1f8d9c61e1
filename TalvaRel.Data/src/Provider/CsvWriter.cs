/*
 * Writes the rows of a DbDataReader as delimited text to a file or to a caller's stream, and
 * raises a progress event after each row. GetFileLineCsvExpression formats one field, and Write
 * joins the fields into lines and calls OnRecordWritten after every row. A writer built from a
 * file name appends to an existing file without a new header, and it owns that stream until
 * Dispose. A writer built from a stream leaves that stream to the caller.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Text;

namespace TalvaRel.Data.Provider
{
    public class CsvWriter : IDisposable
    {
        /// <summary>
        /// This stays null for the stream constructor, and Write and Dispose both use that null to
        /// tell that the caller owns the stream.
        /// </summary>
        private string fileName;
        /// <summary>
        /// This is true when the file already existed at construction, and Write then skips the
        /// header row.
        /// </summary>
        private bool appendData;

        private Stream stream;
        private Encoding encoding;
        private bool includeHeader;
        private string delimiter;
        private string textQualifier;

        /// <summary>
        /// A field is wrapped in qualifiers when it holds the delimiter, the qualifier or a line
        /// break, and any qualifiers inside are doubled. For example, b,c becomes "b,c" and He said
        /// "hi" becomes "He said ""hi""". DBNull becomes an empty field.
        /// </summary>
        public static string GetFileLineCsvExpression(object value, string delimiter, string textQualifier)
        {
            if (value == DBNull.Value)
                return string.Empty;

            if (Objects.IsString(value))
            {
                var stringValue = (string)value;

                if (stringValue.Contains(delimiter) || stringValue.Contains(textQualifier) || stringValue.Contains("\r") || stringValue.Contains("\n"))
                {
                    return textQualifier + EscapeQuote(stringValue, textQualifier) + textQualifier;
                }
                else
                {
                    return EscapeQuote(stringValue, textQualifier);
                }
            }
            else
            {
                // A non-string value is formatted with ToString and then quoted by the same rule
                // as a string.
                var text = value.ToString();

                if (text.Contains(delimiter) || text.Contains(textQualifier) || text.Contains("\r") || text.Contains("\n"))
                    return textQualifier + EscapeQuote(text, textQualifier) + textQualifier;

                return EscapeQuote(text, textQualifier);
            }
        }
        private static string EscapeQuote(string value, string textQualifier)
        {
            // An empty qualifier means nothing is doubled, so the value passes through unchanged.
            if (!String.IsNullOrEmpty(textQualifier))
                return value.Replace(textQualifier, textQualifier + textQualifier);

            return value;
        }
        public CsvWriter(FileInfo fileInfo, Encoding encoding, bool includeHeader = true, string delimiter = ",", string textQualifier = "\"")
            : this(fileInfo.FullName, encoding, includeHeader, delimiter, textQualifier)
        {

        }

        public CsvWriter(string fileName, Encoding encoding, bool includeHeader = true, string delimiter = ",", string textQualifier = "\"")
        {
            this.fileName = fileName;
            this.encoding = encoding;
            this.includeHeader = includeHeader;
            this.delimiter = delimiter;
            this.textQualifier = textQualifier;

            // File.OpenWrite does not truncate the file, so moving to Length below makes new lines
            // follow the existing content instead of overwriting it.
            appendData = File.Exists(fileName);

            if (File.Exists(fileName))
                stream = File.OpenWrite(fileName);
            else
                stream = File.Create(fileName);

            if (appendData)
                stream.Position = stream.Length;

        }

        public CsvWriter(Stream stream, Encoding encoding, bool includeHeader = true, string delimiter = ",", string textQualifier = "\"")
        {
            this.stream = stream;
            this.encoding = encoding;
            this.includeHeader = includeHeader;
            this.delimiter = delimiter;
            this.textQualifier = textQualifier;
        }

        private void OnRecordWritten(CsvWriterRecordWrittenEventArgs e)
        {
            // The delegate is copied to a local so the null check and the loop see the same
            // handler list.
            var recordWritten = RecordWritten;

            if (recordWritten != null)
            {
                // Each handler runs on its own. A handler whose target needs marshalling is
                // invoked through ISynchronizeInvoke, and its exceptions are swallowed so one
                // failing handler neither stops the others nor aborts the write.
                foreach (CsvWriterRecordWrittenEventHandler targetedHandler in recordWritten.GetInvocationList())
                {
                    var syncronizableObject = targetedHandler.Target as System.ComponentModel.ISynchronizeInvoke;

                    try
                    {
                        if (syncronizableObject != null && syncronizableObject.InvokeRequired)
                        {
                            syncronizableObject.Invoke(targetedHandler, new object[] { this, e });
                        }
                        else
                        {
                            targetedHandler(this, e);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }

        /// <summary>
        /// recordCount is not checked against the reader. It is only passed on as RecordTotal in
        /// each progress event, and the rows are written until Read returns false.
        /// </summary>
        public void Write(DbDataReader dbDataReader, long recordCount)
        {
            long recordsWrotedMax = 0;
            long recordsWroted = 0;
            var startedAt = DateTime.Now;

            try
            {
                if (dbDataReader == null)
                    throw new NullReferenceException("DataReader was null.");

                // Disposing the StreamWriter also closes a stream opened from a file name, so Write
                // can run only once per such instance; a stream passed in by the caller is left open.
                using (var writer = new StreamWriter(this.stream, this.encoding, 1024, string.IsNullOrEmpty(this.fileName)))
                {
                    recordsWrotedMax = recordCount;

                    var fieldsCount = dbDataReader.FieldCount;
                    var lineValue = string.Empty;

                    // The header holds the column names, quoted by the same rule as the values,
                    // and it is written only for a new file or a caller's stream.
                    if (this.includeHeader && !this.appendData)
                    {
                        for (int n = 0; n < fieldsCount; n++)
                        {
                            lineValue += GetFileLineCsvExpression(dbDataReader.GetName(n), this.delimiter, this.textQualifier) + ((n < fieldsCount - 1) ? this.delimiter : string.Empty);
                        }
                        writer.WriteLine(lineValue);
                    }

                    while (dbDataReader.Read())
                    {
                        lineValue = string.Empty;

                        for (int n = 0; n < fieldsCount; n++)
                        {
                            lineValue += GetFileLineCsvExpression(dbDataReader[n], this.delimiter, this.textQualifier) + ((n < fieldsCount - 1) ? this.delimiter : string.Empty);
                        }
                        // The count is increased before the event, so the first event reports 1.
                        recordsWroted++;
                        writer.WriteLine(lineValue);
                        this.OnRecordWritten(new CsvWriterRecordWrittenEventArgs(this.fileName, recordsWroted, recordsWrotedMax, startedAt));
                    }

                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null reader, is rethrown wrapped, with the original
                // message added and kept as the inner exception.
                throw new Exception("Csv file writing failed. " + ex.Message, ex);
            }
        }

        public void Dispose()
        {
            // Only a stream opened from a file name is disposed here. Setting it to null makes a
            // second Dispose do nothing.
            if (!string.IsNullOrEmpty(this.fileName) && this.stream != null)
            {
                this.stream.Dispose();
                this.stream = null;
            }
        }

        public event CsvWriterRecordWrittenEventHandler RecordWritten;
    }

    public class CsvWriterRecordWrittenEventArgs : EventArgs
    {
        private long recordsTransferred;
        private long recordsTotal;
        private DateTime startedAt;
        private string fileName;

        public CsvWriterRecordWrittenEventArgs(string fileName, long recordsTransferred, long recordsTotal, DateTime startedAt)
        {
            this.fileName = fileName;
            this.recordsTransferred = recordsTransferred;
            this.recordsTotal = recordsTotal;
            this.startedAt = startedAt;
        }

        /// <summary>
        /// This is null when the writer was built from a stream.
        /// </summary>
        public string FileName => this.fileName;

        /// <summary>
        /// This is the number of rows written so far, counting the row that raised the event.
        /// </summary>
        public long RecordsTransferred => this.recordsTransferred;

        /// <summary>
        /// This is the recordCount passed to Write, which may differ from the number of rows
        /// actually read.
        /// </summary>
        public long RecordTotal => this.recordsTotal;

        public DateTime StartedAt => this.startedAt;
    }
}
