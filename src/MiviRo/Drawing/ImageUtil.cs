using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Reflection;


namespace MiviRo.Drawing
{
    /// <summary>
    /// Wraps the Windows CE imaging COM interfaces and coredll AlphaBlend for loading and blending
    /// bitmaps.
    /// </summary>
    public class ImageUtil
    {
        /// <summary>
        /// Mirrors the native image info layout. Field order and types must not change. The four
        /// GuidPart fields hold the raw format GUID.
        /// </summary>
        public struct ImageInfo
        {
            public uint GuidPart1;
            public uint GuidPart2;
            public uint GuidPart3;
            public uint GuidPart4;
            public PixelFormatID pixelFormat;
            public uint Width;
            public uint Height;
            public uint TileWidth;
            public uint TileHeight;
            public double Xdpi;
            public double Ydpi;
            public uint Flags;
        }

        /// <summary>
        /// Filled by IBitmapImage.LockBits. Rows must be stepped by Stride, which can exceed Width
        /// times the pixel size.
        /// </summary>
        public struct BitmapData
        {
            public uint Width;
            public uint Height;
            public int Stride;
            public PixelFormatID PixelFormat;
            public IntPtr Scan0;
            public IntPtr Reserved;
        }

        public enum BufferDisposalFlag
        {
            BufferDisposalFlagNone = 0,
            BufferDisposalFlagGlobalFree = 1,
            BufferDisposalFlagCoTaskMemFree = 2,
            BufferDisposalFlagUnmapView = 3
        }

        public enum SourceConstantAlpha : byte
        {
            Transparent = 0x00,
            Opaque = 0xFF,
        };

        public enum BlendOperation : byte
        {
            AC_SRC_OVER = 0x00,
        };

        public enum BlendFlags : byte
        {
            Zero = 0x00,
        };

        public enum AlphaFormat : byte
        {
            AC_SRC_ALPHA = 0x01,
        };

        /// <summary>
        /// Four bytes in this order are passed by value to AlphaBlend; the layout must stay
        /// sequential.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct BlendFunction
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        public enum InterpolationHint
        {
            InterpolationHintDefault = 0,
            InterpolationHintNearestNeighbor,
            InterpolationHintBilinear,
            InterpolationHintAveraging,
            InterpolationHintBicubic,
        };

        public enum ImageLockMode : uint
        {
            ImageLockModeRead = 0x0001,
            ImageLockModeWrite = 0x0002,
            ImageLockModeUserInputBuf = 0x0004,
        };

        /// <summary>
        /// The low byte is an index, the second byte the bits per pixel, the higher bits flags.
        /// E.g. PixelFormat32bppPARGB = 11 | 32&lt;&lt;8 | Alpha | PAlpha | GDI = 0x000E200B.
        /// </summary>
        public enum PixelFormatID
        {
            PixelFormatIndexed = 0x00010000, // Indexes into a palette
            PixelFormatGDI = 0x00020000, // Is a GDI-supported format
            PixelFormatAlpha = 0x00040000, // Has an alpha component
            PixelFormatPAlpha = 0x00080000, // Pre-multiplied alpha
            PixelFormatExtended = 0x00100000, // Extended color 16 bits/channel
            PixelFormatCanonical = 0x00200000,
            PixelFormatUndefined = 0,
            PixelFormatDontCare = 0,
            PixelFormat1bppIndexed = (1 | (1 << 8) | PixelFormatIndexed | PixelFormatGDI),
            PixelFormat4bppIndexed = (2 | (4 << 8) | PixelFormatIndexed | PixelFormatGDI),
            PixelFormat8bppIndexed = (3 | (8 << 8) | PixelFormatIndexed | PixelFormatGDI),
            PixelFormat16bppRGB555 = (5 | (16 << 8) | PixelFormatGDI),
            PixelFormat16bppRGB565 = (6 | (16 << 8) | PixelFormatGDI),
            PixelFormat16bppARGB1555 = (7 | (16 << 8) | PixelFormatAlpha | PixelFormatGDI),
            PixelFormat24bppRGB = (8 | (24 << 8) | PixelFormatGDI),
            PixelFormat32bppRGB = (9 | (32 << 8) | PixelFormatGDI),
            PixelFormat32bppARGB = (10 | (32 << 8) | PixelFormatAlpha | PixelFormatGDI | PixelFormatCanonical),
            PixelFormat32bppPARGB = (11 | (32 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatGDI),
            PixelFormat48bppRGB = (12 | (48 << 8) | PixelFormatExtended),
            PixelFormat64bppARGB = (13 | (64 << 8) | PixelFormatAlpha | PixelFormatCanonical | PixelFormatExtended),
            PixelFormat64bppPARGB = (14 | (64 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatExtended),
            PixelFormatMax = 15
        }

        /// <summary>
        /// Members must stay in vtable order. The parameterless ones only hold their slots so that
        /// later methods land at the right offset; do not reorder or remove them.
        /// </summary>
        [ComVisible(true)]
        [GuidAttribute("327ABDA7-072B-11D3-9D7B-0000F81EF32E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [ComImportAttribute()]
        public interface IImagingFactory
        {
            UInt32 CreateImageFromStream();
            UInt32 CreateImageFromFile(
                String filename,
                out IImage image);

            UInt32 CreateImageFromBuffer(
                [MarshalAs(UnmanagedType.LPArray)] Byte[] buffer,
                UInt32 size,
                BufferDisposalFlag disposalFlag,
                out IImage image);

            UInt32 CreateNewBitmap(
                UInt32 width,
                UInt32 height,
                PixelFormatID pixelFormat,
                out IBitmapImage bitmap);


            UInt32 CreateBitmapFromImage(
                IImage image,
                UInt32 width,
                UInt32 height,
                PixelFormatID pixelFormat,
                InterpolationHint hints,
                out IBitmapImage bitmap);


            UInt32 CreateBitmapFromBuffer();
            UInt32 CreateImageDecoder();
            UInt32 CreateImageEncoderToStream();
            UInt32 CreateImageEncoderToFile();

            UInt32 GetInstalledDecoders();
            UInt32 GetInstalledEncoders();

            UInt32 InstallImageCodec();
            UInt32 UninstallImageCodec();

        } //IImagingFactory

        /// <summary>
        /// Same vtable ordering rule as IImagingFactory.
        /// </summary>
        [ComVisible(true)]
        [GuidAttribute("327ABDA9-072B-11D3-9D7B-0000F81EF32E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [ComImportAttribute()]
        public interface IImage
        {
            UInt32 GetPhysicalDimension(out Size size);
            UInt32 GetImageInfo(out ImageInfo info);
            UInt32 SetImageFlags(UInt32 flags);
            UInt32 Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr NULL);
            UInt32 PushIntoSink();
            UInt32 GetThumbnail(
                UInt32 thumbWidth,
                UInt32 thumbHeight,
                out IImage thumbImage);

        } //IImage

        /// <summary>
        /// Same vtable ordering rule; GetPalette and SetPalette only keep their slots.
        /// </summary>
        [GuidAttribute("327ABDAA-072B-11D3-9D7B-0000F81EF32E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [ComVisibleAttribute(true)]
        [ComImportAttribute()]
        public interface IBitmapImage
        {
            UInt32 GetSize(out Size size);
            UInt32 GetPixelFormatID(out PixelFormatID pixelFormat);
            UInt32 LockBits(ref Rectangle rect,
                ImageLockMode flags,
                PixelFormatID pixelFormat,
                out BitmapData lockedBitmapData);
            UInt32 UnlockBits(ref BitmapData lockedBitmapData);
            UInt32 GetPalette();
            UInt32 SetPalette();

        } //IBitmapImage

        
        [DllImport("coredll.dll")]
        protected static extern int AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest,
            IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blendFunction);

        /// <summary>
        /// Loads an image from a managed stream into a Bitmap element
        /// </summary>
        /// <param name="stream">A stream containing the input image data. Supports both jpg and png.</param>
        /// <param name="width">Desired width of image - zero for no scaling.</param>
        /// <param name="height">Desired height of image - zero for no scaling.</param>
        /// <returns></returns>
        public static unsafe Bitmap LoadImage(Stream stream, int width, int height)
        {
            // A null stream yields null.
            Bitmap retVal = null;
            if (stream != null)
            {
                // 1 get image data into array of bytes
                int len = (int)stream.Length;
                Byte[] bytes = new Byte[len];
                stream.Read(bytes, 0, len);
                // 2 create some COM objects
                uint hr = 0;
                // Creates the imaging factory from its class ID through COM activation.
                IImagingFactory factory =
                    (IImagingFactory)Activator.CreateInstance(
                    Type.GetTypeFromCLSID(new Guid(0x327abda8, 0x072b, 0x11d3, 0x9d, 0x7b, 0x00, 0x00, 0xf8, 0x1e, 0xf3, 0x2e)));

                IImage image = null;
                // the image decodes from the buffer as it is asked for: keep the buffer where it is
                GCHandle pinnedBytes = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                hr = factory.CreateImageFromBuffer(
                    bytes,
                    (uint)len,
                    BufferDisposalFlag.BufferDisposalFlagNone,
                    out image);

                IBitmapImage bits = null;
                // A width and height of 0 keep the source size. Premultiplied 32-bit ARGB makes
                // each pixel one int for the copy below.
                hr = factory.CreateBitmapFromImage(image, (uint)width, (uint)height, PixelFormatID.PixelFormat32bppPARGB, InterpolationHint.InterpolationHintBicubic, out bits);
                Size size = new Size();
                bits.GetSize(out size);
                Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
                BitmapData data;

                hr = bits.LockBits(ref rect, ImageLockMode.ImageLockModeRead, PixelFormatID.PixelFormat32bppPARGB, out data);
                // The target also uses 4 bytes per pixel, so each int copies one pixel unchanged.
                // Format32bppRgb has no alpha channel for the fourth byte.
                retVal = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                System.Drawing.Imaging.BitmapData toData = retVal.LockBits(new Rectangle(0, 0, size.Width, size.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                for (int y = 0; y < size.Height; y++)
                {
                    // Each side is addressed with its own Stride, since the two row pitches need
                    // not match.
                    int* src = (int*)((long)data.Scan0 + (y * data.Stride));
                    int* trg = (int*)((long)toData.Scan0 + (y * toData.Stride));
                    for (int x = 0; x < size.Width; x++)
                    {
                        *(trg + x) = *(src + x);
                    }
                }

                // Both bitmaps are unlocked before the COM objects are released.
                bits.UnlockBits(ref data);
                retVal.UnlockBits(toData);
                Marshal.ReleaseComObject(bits);
                Marshal.ReleaseComObject(image);
                Marshal.ReleaseComObject(factory);
                // The pin is freed only after the image is released, because the image may still
                // read from the buffer.
                pinnedBytes.Free();
            }
            return retVal;
        }

        /// <summary>
        /// Loads an image from a file into a Bitmap element
        /// </summary>
        /// <param name="filename">The image file; a relative name is resolved against the calling assembly's directory.</param>
        /// <returns></returns>
        public static Bitmap LoadImageFromFile(string filename)
        {
            // A name not starting with a backslash is treated as relative to the calling
            // assembly's directory. An empty name throws at filename[0].
            if (filename[0] != '\\')
                filename = Path.GetDirectoryName(Assembly.GetCallingAssembly().GetName().CodeBase) + @"\" + filename;
            return LoadImageFromFile(filename, 0, 0);
        }

        /// <summary>
        /// Loads an image from a file into a Bitmap element
        /// </summary>
        /// <param name="filename">The image file; a relative name is resolved against the calling assembly's directory.</param>
        /// <param name="width">Desired width of image - zero for no scaling.</param>
        /// <param name="height">Desired height of image - zero for no scaling.</param>
        /// <returns></returns>
        public static Bitmap LoadImageFromFile(string filename, int width, int height)
        {
            Bitmap retVal = null;
            if (filename[0] != '\\')
                filename = Path.GetDirectoryName(Assembly.GetCallingAssembly().GetName().CodeBase) + @"\" + filename;

            // A missing file returns null rather than throwing.
            if (File.Exists(filename))
            {
                using (FileStream file = File.Open(filename, FileMode.Open, FileAccess.Read))
                {
                    retVal = LoadImage(file, width, height);
                }
            }
            return retVal;
        }


        /// <summary>
        /// This method assumes that you are embedding the png with the 
        /// VS.NET project build action set to "Embedded Resource" 
        /// in which case, the name won't have a '/' or '\' but rather a '.'
        /// seperating the path parts. The first part is the default
        /// namespace, followed by directories in the project directory tree.
        /// </summary>
        /// <param name="name">The name of the image to load with directory structure.</param>
        /// <returns>A bitmap created from the stream of the png.</returns>
        public static Bitmap LoadImage(string name)
        {
            // The resource is looked up in the assembly that called this method. An unknown name
            // gives a null stream, and so a null bitmap.
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(name))
                return LoadImage(stream, 0, 0);
        }

        /// <summary>
        /// This method assumes that you are embedding the png with the 
        /// VS.NET project build action set to "Embedded Resource" 
        /// in which case, the name won't have a '/' or '\' but rather a '.'
        /// seperating the path parts. The first part is the default
        /// namespace, followed by directories in the project directory tree.
        /// </summary>
        /// <param name="name">The name of the image to load with directory structure.</param>
        /// <param name="width">Desired width of image - zero for no scaling.</param>
        /// <param name="height">Desired height of image - zero for no scaling.</param>
        /// <returns>A bitmap created from the stream of the png.</returns>
        public static Bitmap LoadImage(string name, int width, int height)
        {
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(name))
                return LoadImage(stream, width, height);
        }

        /// <summary>
        /// Loads an image from a managed stream into a Bitmap element
        /// </summary>
        /// <param name="stream">A stream containing the input image data. Supports both jpg and png.</param>
        /// <returns></returns>
        public static Bitmap LoadImage(Stream stream)
        {
            return LoadImage(stream, 0, 0);
        }

        /// <summary>
        /// Blends the source rectangle into the destination rectangle, stretching when their sizes
        /// differ. Returns false for a null Graphics or bitmap, or when AlphaBlend reports failure.
        /// </summary>
        public static bool DrawImage(Graphics g, Bitmap bitmap, Rectangle source, Rectangle dest, byte alpha)
        {
            int result = -1;
            if ((bitmap != null) && (g != null))
            {
                using (Graphics bmpG = Graphics.FromImage(bitmap))
                {
                    // Neither Graphics may be drawn on between GetHdc and ReleaseHdc. The handles
                    // are released before bmpG is disposed.
                    IntPtr gHdc = g.GetHdc();
                    IntPtr bmpHdc = bmpG.GetHdc();
                    BlendFunction blend = new BlendFunction();
                    // The constant alpha scales the whole image: 255 keeps per-pixel alpha only, 0
                    // draws nothing.
                    blend.SourceConstantAlpha = alpha;
                    blend.BlendOp = (byte)BlendOperation.AC_SRC_OVER;
                    blend.BlendFlags = (byte)BlendFlags.Zero;
                    // AC_SRC_ALPHA makes AlphaBlend use each source pixel's alpha byte, which it
                    // treats as premultiplied.
                    blend.AlphaFormat = (byte)AlphaFormat.AC_SRC_ALPHA;

                    result = AlphaBlend(gHdc, dest.Left, dest.Top, dest.Width, dest.Height,
                                        bmpHdc, source.Left, source.Top, source.Width, source.Height, blend);
                    bmpG.ReleaseHdc(bmpHdc);
                    g.ReleaseHdc(gHdc);
                }
            }
            return result > 0;
        }

        public static bool DrawImage(Graphics g, Bitmap bitmap, int x, int y)
        {
            // Opaque (255) leaves only the bitmap's own per-pixel alpha in effect.
            return DrawImage(g, bitmap, x, y, (byte)SourceConstantAlpha.Opaque);
        }

        public static bool DrawImage(Graphics g, Bitmap bitmap, int x, int y, byte alpha)
        {
            if (bitmap == null) return false;
            return DrawImage(g, bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                new Rectangle(x, y, bitmap.Width, bitmap.Height), alpha);
        }
        
    }
}
