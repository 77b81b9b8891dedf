using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace IRMeterLibrary
{
    /// <summary>
    /// System.Drawing.Bitmap地Lock/Unlock
    /// </summary>
    public class LockBitmap
    {
        /// <summary>
        /// Guards against locking twice and against copying back without a lock.
        /// </summary>
        private bool isLock = false;

        /// <summary>
        /// Holds a copy of the locked bits including row padding. Edits take effect only when
        /// UnlockBits copies them back.
        /// </summary>
        public byte[] Pixels
        {
            get;
            set;
        }
        public int Depth
        {
            get;
            private set;
        }
        public int Width
        {
            get;
            private set;
        }
        public int Height
        {
            get;
            private set;
        }

        private Bitmap source = null;
        private IntPtr Iptr = IntPtr.Zero;
        private BitmapData bitmapData = null;

        public LockBitmap(Bitmap source)
        {
            this.source = source;
        }



        /// <summary>
        /// Lock bitmap data
        /// </summary>
        public void LockBits()
        {
            try 
            {
                if (!isLock)
                {
                    isLock = true;
                    // Get width and height of bitmap
                    Width = source.Width;
                    Height = source.Height;

                    // Create rectangle to lock
                    Rectangle rect = new Rectangle(0, 0, Width, Height);

                    // get source bitmap pixel format size
                    Depth = System.Drawing.Image.GetPixelFormatSize(source.PixelFormat);

                    // Check if bpp (Bits Per Pixel) is 8, 24, or 32
                    if (Depth != 8 && Depth != 24 && Depth != 32)
                    {
                        throw new ArgumentException("Only 8, 24 and 32 bpp images are supported.");
                    }
                    // The bitmap stays locked until UnlockBits, so other access to the source
                    // fails in the meantime.
                    bitmapData = source.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, source.PixelFormat);

                    // Create byte array to copy pixel values, including row padding
                    Pixels = new byte[bitmapData.Stride * Height];
                    Iptr = bitmapData.Scan0;

                    // Copy data from pointer to array
                    Marshal.Copy(Iptr, Pixels, 0, Pixels.Length);
                }
            }
            catch(Exception ex)
            {
                // Rethrowing this way resets the stack trace. A failed lock leaves the flag false,
                // so a later call can lock again.
                isLock = false;
                throw ex;
            }
        }

        /// <summary>
        /// Unlock bitmap data
        /// </summary>
        public void UnlockBits()
        {
            try
            {
                if (isLock)
                {
                    // Copy data from byte array to pointer
                    Marshal.Copy(Pixels, 0, Iptr, Pixels.Length);

                    // Unlock bitmap data
                    source.UnlockBits(bitmapData);

                    isLock = false;
                }
            }
            catch (Exception ex) 
            {
                throw ex;
            }
        }

        /// <summary>
        /// Get the color of the specified pixel
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Color GetPixel(int x, int y)
        {
            Color clr = Color.Empty;

            // Get color components count
            int cCount = Depth / 8;

            // Get start index of the specified pixel
            int i = (y * bitmapData.Stride) + (x * cCount);

            // This checks only the end of the buffer. A negative x or y, or an x past the width
            // that still fits inside the row padding, is not rejected.
            if (i > Pixels.Length - cCount)
                throw new IndexOutOfRangeException();

            // Pixels are stored in B, G, R, A byte order.
            if (Depth == 32) // For 32 bpp get Red, Green, Blue and Alpha
            {
                byte b = Pixels[i];
                byte g = Pixels[i + 1];
                byte r = Pixels[i + 2];
                byte a = Pixels[i + 3]; // a
                clr = Color.FromArgb(a, r, g, b);
            }
            if (Depth == 24) // For 24 bpp get Red, Green and Blue
            {
                byte b = Pixels[i];
                byte g = Pixels[i + 1];
                byte r = Pixels[i + 2];
                clr = Color.FromArgb(r, g, b);
            }
            if (Depth == 8)
            // For 8 bpp get color value (Red, Green and Blue values are the same)
            {
                byte c = Pixels[i];
                clr = Color.FromArgb(c, c, c);
            }
            return clr;
        }

        /// <summary>
        /// Set the color of the specified pixel
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="color"></param>
        public void SetPixel(int x, int y, Color color)
        {
            // Writes are ignored while the bitmap is not locked. GetPixel has no such guard.
            if (isLock)
            {

                // Get color components count
                int cCount = Depth / 8;

                // Get start index of the specified pixel
                int i = (y * bitmapData.Stride) + (x * cCount);

                if (Depth == 32) // For 32 bpp set Red, Green, Blue and Alpha
                {
                    Pixels[i] = color.B;
                    Pixels[i + 1] = color.G;
                    Pixels[i + 2] = color.R;
                    Pixels[i + 3] = color.A;
                }
                if (Depth == 24) // For 24 bpp set Red, Green and Blue
                {
                    Pixels[i] = color.B;
                    Pixels[i + 1] = color.G;
                    Pixels[i + 2] = color.R;
                }
                if (Depth == 8)
                // For 8 bpp set color value (Red, Green and Blue values are the same)
                {
                    // In 8 bpp mode only the blue channel is stored, as the palette index or grey
                    // level.
                    Pixels[i] = color.B;
                }
            }
        }
    }


}
