/*
 * Shows an image decoded from a stream or a byte range; if decoding throws, the exception message
 * is drawn onto a new bitmap and shown instead. On each resize, an image narrower than the control
 * is centred at its natural height, and a wider one is stretched to fit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;

namespace CYLATRA.Utils.Forms
{
    public class PanImage : PictureBox
    {
        /// <summary>
        /// The bytes from index to index + count are wrapped in a MemoryStream and handed to the
        /// stream constructor.
        /// </summary>
        public PanImage(byte[] bytes, int index, int count) : this(new System.IO.MemoryStream(bytes, index, count)) { }
        public PanImage(System.IO.Stream stream)
        {
            try
            {
                Image = Image.FromStream(stream);
            }
            catch (Exception x)
            {
                //Display the error message.
                string message = x.Message;
                Graphics graphics = this.CreateGraphics();
                Font font = new Font("Arial", 10.0F);
                //Get the size of the text.
                Size textSize = graphics.MeasureString(message, font).ToSize();
                //Create an appropriately sized bitmap.
                Image = new Bitmap(textSize.Width + 20, textSize.Height + 10, graphics);
                //Get a graphics context for the bitmap.
                graphics = Graphics.FromImage(Image);
                //Clear the bitmap surface and draw the text.
                graphics.DrawString(message, font, new SolidBrush(Color.Black), new PointF(10, 5));

            }

            SizeChanged += AdjustHeight;
        }

        void AdjustHeight(object sender, EventArgs e)
        {
            if (Image.Width <= this.Width)
            {
                SizeMode = PictureBoxSizeMode.CenterImage;
                Height = Image.Height;
            }
            else
            {
                SizeMode = PictureBoxSizeMode.StretchImage;
                // Height is scaled by the same factor as the width: a 400x300 image in a 200-wide
                // box gets 300 * 200 / 400 = 150. Multiplying before dividing keeps integer
                // division from truncating 200 / 400 to 0.
                Height = Image.Height * Width / Image.Width;
            }

        }
    }
}
