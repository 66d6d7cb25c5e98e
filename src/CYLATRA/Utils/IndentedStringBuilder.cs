/*
 * Builds multi-line text in which every line carries the current indentation prefix, which grows
 * or shrinks by one indent unit. OpenGroup headers are held back and written, each one level
 * deeper, only when a later non-empty line arrives, so a group that receives no content leaves no
 * trace.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CYLATRA.Utils
{
    public class IndentedStringBuilder
    {
        private readonly StringBuilder sb;
        private string tabs;
        private readonly string indent;

        public IndentedStringBuilder() : this("\t")
        { }

        /// <summary>
        /// Pending headers are emptied once they are flushed, which lets CloseGroup tell an
        /// unwritten group from a written one.
        /// </summary>
        readonly List<string> headers = new List<string>();

        public IndentedStringBuilder(string indent)
        {
            this.indent = indent;
            tabs = "";
            sb = new StringBuilder();
        }

        /// <summary>
        /// Splits on '\n' and trims a trailing '\r', so "a\r\nb" gives two prefixed lines; null or
        /// empty input writes nothing.
        /// </summary>
        private void IndentedLine(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                var strs = s.Split('\n');
                foreach (var str in strs)
                {
                    sb.Append(tabs).AppendLine(str.TrimEnd('\r'));
                }
            }
        }

        private IndentedStringBuilder AddLine(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                foreach (var hdr in headers)
                {
                    IndentedLine(hdr);
                    // Headers A then B are written as "A" and "\tB", leaving the line itself two
                    // tabs deep.
                    Indent(true);
                }
                headers.Clear();
            }
            IndentedLine(s);
            return this;
        }

        public IndentedStringBuilder Line(string data)
        {
            AddLine(data);
            return this;
        }

        public IndentedStringBuilder Line(object data)
        {
            return Line(data.ToString());
        }

        /// <summary>
        /// Writes nothing, since empty lines are skipped.
        /// </summary>
        public IndentedStringBuilder Line()
        {
            return Line("");
        }

        public IndentedStringBuilder Line(string format, params object[] data)
        {
            return Line(string.Format(format, data));
        }

        public IndentedStringBuilder Indent()
        {
            return Indent(true);
        }

        /// <summary>
        /// Decreasing strips one indent width from the front, or clears the prefix when one level
        /// or less remains.
        /// </summary>
        public IndentedStringBuilder Indent(bool increase)
        {
            if (increase)
            {
                tabs += indent;
            }
            else if (tabs.Length > indent.Length)
            {
                tabs = tabs.Substring(indent.Length);
            }
            else
            {
                tabs = "";
            }
            return this;
        }

        public void OpenGroup(string format, params object[] data)
        {
            headers.Add(string.Format(format, data));
        }

        public void CloseGroup()
        {
            // A pending header is simply discarded; a header already written has its indentation
            // level removed instead.
            if (headers.Count > 0) headers.RemoveAt(headers.Count - 1);
            else Indent(false);
        }

        /// <summary>
        /// Get the current length of the string
        /// </summary>
        public int Length
        {
            get { return sb.Length; }
        }

        public override string ToString()
        {
            return sb.ToString();
        }
    }
}
