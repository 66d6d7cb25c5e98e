/*
 * Prints a change table, such as the one MdDiff.CollectChanges builds, as a bordered grid across
 * as many pages as needed. BeginPrint resets the line and page counters and creates the pen and
 * brush. Each PrintPage event then sizes the columns for the rows that may fit, draws the header
 * and as many rows as fit within the margins, and leaves currentLine at the first row for the next
 * page. For a page range, earlier pages are laid out without drawing so that currentLine reaches
 * the right row.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Data;

namespace Zendavan.Rets.Client
{
    public class MdDiffPrinter : PrintDocument
    {
        DataTable table;

        Font font;
        Font hdFont;

        /// <summary>
        /// Index of the next table row to print; carries over from one page to the next.
        /// </summary>
        int currentLine;
        /// <summary>
        /// Number of the page about to be laid out; starts at 1 in BeginPrint and rises by one for
        /// each page laid out, drawn or not.
        /// </summary>
        int currentPage;

        Pen pen;
        Brush brush;

        /// <summary>
        /// NoClip lets text show past its layout rectangle instead of being cut at its edge.
        /// </summary>
        static StringFormat sfmin = new StringFormat(StringFormatFlags.NoClip);

        public MdDiffPrinter(MdDiff diff) : this(diff.CollectChanges())
        { }


        public MdDiffPrinter(DataTable table)
        {
            this.table = table;
            this.font = new Font("Arial", 10);
            this.hdFont = new Font(font, FontStyle.Bold);

            this.BeginPrint += new PrintEventHandler(pDoc_BeginPrint);            
            this.PrintPage += new PrintPageEventHandler(pDoc_PrintPage);
        }

        public Font Font
        {
            get { return font; }
            set { font = value; this.hdFont = new Font(font, FontStyle.Bold); }
        }

        /// <summary>
        /// Returns one width per column for the rows starting at currentLine, trying fits in turn:
        /// spread spare room, shrink the Position column, scale the input columns, and finally
        /// scale everything.
        /// </summary>
        int[] CalculateColumnWidths(Graphics gr, int width, int height)
        {
            // Estimates how many rows may land on this page by assuming one text line per row,
            // capped at the end of the table.
            int maxItems = Math.Min(currentLine + height / (int)font.GetHeight(gr), table.Rows.Count);
            int[] ret = new int[table.Columns.Count];

            //find the size of the column headers
            for (int i = 0; i < table.Columns.Count; i++)
                ret[i] = (int)Math.Ceiling(gr.MeasureString(table.Columns[i].ToString(), hdFont).Width);

            //find the size of the second column
            int extra = ret[1];

            // One pixel is reserved for each grid line: one before every column plus one at the
            // end.
            width -= table.Columns.Count + 1;

            for (int i = currentLine; i < maxItems; i++)
            {
                DataRow row = table.Rows[i];
                for (int j = 0; j < table.Columns.Count; j++)
                    ret[j] = Math.Max(ret[j], (int)Math.Ceiling(gr.MeasureString(row[j].ToString(), font, int.MaxValue, sfmin).Width));

                // extra tracks the widest single ':'-separated segment of the Position column, or
                // its header, which is the narrowest that column can get, since it is printed with
                // ':' replaced by spaces and can wrap there.
                string[] s2 = row[1].ToString().Split(':');
                foreach (string sub in s2)
                    extra = Math.Max(extra, (int)gr.MeasureString(sub, font).Width);
            }

            int sum = 0;
            foreach (int i in ret)
                sum += i;

            // Example: 600 pixels available, contents needing 500 and 2 input columns, so each
            // input column gains 50.
            if (sum < width)
            {
                int justWhite;
                // Spare room goes only to the input columns, which start at index 3.
                justWhite = (width - sum) / (ret.Length - 3);

                for (int i = 3; i < ret.Length; i++)
                    ret[i] += justWhite;
                
                return ret;
            }

            // If narrowing Position toward its widest segment is enough, Position takes the whole
            // shortfall and the total comes out exactly at width.
            if (sum - ret[1] + extra < width)
            {
                ret[1] -= sum - width;
                return ret;
            }

            // With more than one input column, when the three fixed columns are narrower than one
            // equal share of the width, they keep their size and only the input columns are scaled
            // by (width - min) / (sum - min).
            if (ret.Length > 4)
            {
                int min;
                if ((min = ret[0] + ret[1] + ret[2]) < width / (ret.Length - 3))
                {
                    float rev = (width - min) * 1.0f / (sum - min);
                    for (int i = 3; i < ret.Length; i++)
                        ret[i] = (int)(ret[i] * rev);
                    return ret;
                }
            }

            {
                // Next try: Position narrowed to its widest segment, and the input columns scaled
                // into the room the fixed columns leave.
                int min = ret[0] + extra + ret[2];

                if (min < width - ret[0])
                {
                    float rev = (width - min) * 1.0f / (sum - min);
                    ret[1] = extra;
                    for (int i = 3; i < ret.Length; i++)
                        ret[i] = (int) (ret[i] * rev);
                    return ret;
                }
            }

            //the extremely short list
            {
                // Last resort: every column is scaled by the same factor, width / sum.
                float rev = width * 1.0f / sum;
                for (int i = 0; i < ret.Length; i++)
                    ret[i] = (int)(ret[i] * rev);
                return ret;
            }
        }

        /// <summary>
        /// Handles a page range by laying out pages before FromPage without drawing them and
        /// stopping after ToPage. Example with FromPage 3 and ToPage 4: the first event lays out
        /// pages 1 and 2 unseen, then draws page 3; the second draws page 4, after which
        /// currentPage is 5 and printing ends.
        /// </summary>
        void pDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (PrinterSettings.PrintRange == PrintRange.AllPages)
                pDoc_PrintPage(sender, e, true);
            else
            {
                if (currentPage <= PrinterSettings.ToPage)
                {
                    if (currentPage < PrinterSettings.FromPage)
                    {
                        while (currentPage < PrinterSettings.FromPage)
                        {
                            pDoc_PrintPage(sender, e, false);
                            // The table ran out before FromPage was reached, so nothing is drawn.
                            if (!e.HasMorePages) return;
                        }
                    }

                    pDoc_PrintPage(sender, e, true);
                    if (currentPage > PrinterSettings.ToPage)
                        e.HasMorePages = false;
                }
            }
        }


        /// <summary>
        /// Lays out one page from currentLine, drawing only when draw is true, so skipped pages
        /// still advance currentLine and currentPage.
        /// </summary>
        void pDoc_PrintPage(object sender, PrintPageEventArgs e, bool draw)
        {
            currentPage++;
            bool firstLine = true;

            int y = e.MarginBounds.Y;
            // Widths are recomputed on every page, from the rows that page may show.
            int[] w = CalculateColumnWidths(e.Graphics, e.MarginBounds.Width, e.MarginBounds.Height);

            // l holds each column's left edge; each step adds one pixel for the grid line between
            // columns.
            int[] l = new int[w.Length + 1];
            l[0] = e.MarginBounds.X;
            for (int i = 0; i < w.Length; i++)
                l[i + 1] = l[i] + 1 + w[i];

            int height = (int)Math.Ceiling(hdFont.GetHeight()) + 1;
            if (draw)
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    Rectangle rt = new Rectangle(l[i], y, w[i], height);
                    e.Graphics.DrawString(table.Columns[i].ToString(), new Font(font, FontStyle.Bold), brush, rt, sfmin);
                    // Widening by one makes the border cover the pixel gap before the next column.
                    rt.Width++;
                    e.Graphics.DrawRectangle(pen, rt);
                }

            y += height;

            while (currentLine < table.Rows.Count)
            {
                height = 1;
                // A row is as tall as its tallest cell once text wraps to its column width.
                for (int i = 0; i < table.Columns.Count; i++)
                    height = (int)Math.Max(height, e.Graphics.MeasureString(table.Rows[currentLine][i].ToString(), font, w[i], sfmin).Height);

                if (height + y >= e.MarginBounds.Y + e.MarginBounds.Height)
                {
                    // A row that does not fit on an otherwise empty page is cut to the remaining
                    // space, so printing always moves forward instead of pushing the same row onto
                    // page after page.
                    if (firstLine)
                        height = e.MarginBounds.Y + e.MarginBounds.Height - y - 1;
                    else
                    {
                        // currentLine is not advanced, so the next page starts with this row.
                        e.HasMorePages = true;
                        return;
                    }
                }

                if (draw)
                {
                    for (int col = 0; col < table.Columns.Count; col++)
                    {
                        Rectangle rt = new Rectangle(l[col], y, w[col], height + 1);
                        // Position's ':' separators are drawn as spaces so the text can wrap
                        // between segments, the same split CalculateColumnWidths measures.
                        if (col != 1)
                            e.Graphics.DrawString(table.Rows[currentLine][col].ToString(), font, brush, rt, sfmin);
                        else
                            e.Graphics.DrawString(table.Rows[currentLine][col].ToString().Replace(':', ' '), font, brush, rt, sfmin);
                        rt.Width++;
                        e.Graphics.DrawRectangle(pen, rt);
                    }
                }

                firstLine = false;

                y += height + 1;
                currentLine++;
            }
            e.HasMorePages = false;
        }

        /// <summary>
        /// Runs once at the start of each print job, so printing the document again starts from the
        /// first row.
        /// </summary>
        void pDoc_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            currentLine = 0;
            currentPage = 1;

            brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            pen = new System.Drawing.Pen(System.Drawing.Color.Black);
        }
    }
}
