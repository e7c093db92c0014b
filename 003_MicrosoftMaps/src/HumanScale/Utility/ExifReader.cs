using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Reads a limited set of EXIF image data from IFD and Binary image fields.
    /// </summary>
    /// <remarks>
    /// Strings, whole numbers, floating point numbers and signed or unsigned fractions can be read.
    /// </remarks>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Exif")]
    public class ExifReader
    {
        /// <summary>
        /// The input stream to read image from.
        /// </summary>
        private Stream input;

        /// <summary>
        /// A BigEndian/LittleEndian indicator for the stream.
        /// </summary>
        private bool bigendian;

        /// <summary>
        /// Byte size of a single data item for each tag type.
        /// </summary>
        private int[] sizes = new int[] { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };

        /// <summary>
        /// Element type used to store the data items of each tag type.
        /// </summary>
        private Type[] types = new Type[]
        {
            null,
            typeof(byte), typeof(byte), typeof(ushort), typeof(uint), typeof(uint),
            typeof(sbyte), typeof(byte), typeof(short), typeof(int), typeof(int),
            typeof(float), typeof(double)
        };

        /// <summary>
        /// Byte size of the element type for each tag type.
        /// </summary>
        private int[] sizeOfType = new int[] { 0, 1, 1, 2, 4, 4, 1, 1, 2, 4, 4, 4, 8 };

        /// <summary>
        /// Stream positions of the image file directories already read.
        /// </summary>
        private List<long> visitedDirectories = new List<long>();

        /// <summary>
        /// Initializes a new instance of the ExifReader class.
        /// </summary>
        /// <param name="input">The stream to read metadata from.</param>
        private ExifReader(Stream input)
        {
            this.input = input;
        }

        /// <summary>
        /// Reads the metadata associated with the inputted JPEG image.
        /// </summary>
        /// <param name="input">The stream that contains the raw JPEG data.</param>
        /// <returns>A collection of metadata for the file read.</returns>
        public static Dictionary<int, object> ReadJpeg(Stream input)
        {
            // Each call gets a fresh reader, because byte order and the visited directories are
            // per-stream state.
            ExifReader exifReader = new ExifReader(input);
            return exifReader.ReadJpeg();
        }

        /// <summary>
        /// Reads the metadata associated with the inputted TIFF image.
        /// </summary>
        /// <param name="input">The stream that contains the raw TIFF data.</param>
        /// <returns>A collection of metadata for the file read.</returns>
        public static Dictionary<int, object> ReadTiff(Stream input)
        {
            ExifReader exifReader = new ExifReader(input);
            return exifReader.ReadTiff();
        }

        /// <summary>
        /// Reads the image meta data for the specified image format, and returns
        /// the meta data as an object.
        /// </summary>
        /// <returns>A collection of metadata for the file read.</returns>
        private Dictionary<int, object> ReadJpeg()
        {
            Dictionary<int, object> metadata = new Dictionary<int, object>();

            // check if this is a valid Jpeg image
            if (input.ReadByte() != 0xff)
            {
                return metadata;
            }

            // Start of Image
            if (input.ReadByte() != 0xd8)
            {
                return metadata;
            }

            // *** loop through JPEG
            while (input.Position < input.Length)
            {
                // scan past the chunk
                bool last = false;

                int c;

                // Repeated 0xff bytes are fill before a marker code, so they are skipped until the
                // marker byte itself.
                while ((c = input.ReadByte()) == 0xff)
                {
                    last = true;
                }

                // A 0 after 0xff is not a marker, and reaching non-marker data ends the scan.
                if (last && c != 0)
                {
                    // JPEG segment lengths are always big-endian, whatever byte order an earlier
                    // EXIF block set.
                    bigendian = true;

                    // The stored segment length includes its own two bytes, so 2 is subtracted to
                    // get the payload size.
                    int size = ReadShort() - 2;

                    if (c == 0xe1)
                    {
                        // Exif
                        long next = input.Position;

                        Dictionary<int, object> exif = ReadExif();

                        foreach (KeyValuePair<int, object> value in exif)
                        {
                            // A tag that a later EXIF segment repeats takes the later value.
                            metadata[value.Key] = value.Value;
                        }

                        input.Seek(next + size, SeekOrigin.Begin);
                    }
                    else
                    {
                        input.Seek(size, SeekOrigin.Current);
                    }
                }
                else
                {
                    break;
                }
            }

            return metadata;
        }

        /// <summary>
        /// Reads a 16-bit signed short and switches its endian given the current value of bigendian.
        /// </summary>
        /// <returns>The 16-bit signed value read.</returns>
        private int ReadShort()
        {
            int c1 = input.ReadByte();
            int c2 = input.ReadByte();

            if (bigendian)
            {
                // For big-endian data, bytes 0x01 0x02 give 258. In little-endian order they would
                // give 513.
                return (c1 * 256) + c2;
            }
            else
            {
                return c1 + (256 * c2);
            }
        }

        /// <summary>
        /// Reads a 32-bit integer and switches its endian given the current value of bigendian.
        /// </summary>
        /// <returns>The 32-bit integer read.</returns>
        private int ReadInt()
        {
            int c1 = ReadShort();
            int c2 = ReadShort();

            if (bigendian)
            {
                // The two halves are read in file order and combined according to the same byte
                // order.
                return (c1 * 65536) + c2;
            }
            else
            {
                return c1 + (65536 * c2);
            }
        }

        /// <summary>
        /// Reads EXIF image file format metadata.
        /// </summary>
        /// <returns>A collection of metadata for the file read.</returns>
        private Dictionary<int, object> ReadExif()
        {
            // Check for "Exif" header followed by two padding bytes
            if (input.ReadByte() != 0x45)
            {
                return new Dictionary<int, object>();
            }

            if (input.ReadByte() != 0x78)
            {
                return new Dictionary<int, object>();
            }

            if (input.ReadByte() != 0x69)
            {
                return new Dictionary<int, object>();
            }

            if (input.ReadByte() != 0x66)
            {
                return new Dictionary<int, object>();
            }

            // These two padding bytes follow the "Exif" header and are skipped without being
            // checked.
            input.ReadByte();
            input.ReadByte();

            return ReadTiff();
        }

        /// <summary>
        /// Reads the image meta data for the specified image format, and returns
        /// the meta data as an object.
        /// </summary>
        /// <returns>The meta data for the current image format type.</returns>
        private Dictionary<int, object> ReadTiff()
        {
            // To cache the position of TIFF image header in stream.
            int tiffStart = (int)input.Position;

            // Read little or big endian indicator.
            int b1 = input.ReadByte();
            // Two identical bytes mark the byte order. Anything else means this is not a TIFF
            // header.
            int b2 = input.ReadByte();

            if (b1 == 0x49 && b2 == 0x49)
            {
                // Little endian
                bigendian = false;
            }
            else if (b1 == 0x4d && b2 == 0x4d)
            {
                // Big endian
                bigendian = true;
            }
            else
            {
                return new Dictionary<int, object>();
            }

            // Check for magic number 42.
            if (ReadShort() != 42)
            {
                return new Dictionary<int, object>();
            }

            // Read offset to first IFD.
            int ifd = ReadInt();

            // Read tags in first IFD and all chained IFDs.
            return ReadTags(tiffStart, ifd);
        }

        /// <summary>
        /// Reads all metadata on a tiff file.
        /// </summary>
        /// <param name="tiffStart">The start point of the tiff file.</param>
        /// <param name="ifd">The image file directory.</param>
        /// <returns>A collection of the tiff file's metadata.</returns>
        private Dictionary<int, object> ReadTags(int tiffStart, int ifd)
        {
            Dictionary<int, object> metadata = new Dictionary<int, object>();

            // Directory offsets are relative to the TIFF header, not to the stream start.
            long position = (long)ifd + tiffStart;

            // Offsets outside the stream are ignored. Remembering each directory already read
            // stops a directory that points back to itself or to an ancestor from recursing
            // forever.
            if (position < 0 || position >= input.Length || visitedDirectories.Contains(position))
            {
                return metadata;
            }

            visitedDirectories.Add(position);

            input.Seek(position, SeekOrigin.Begin);

            // Number of TIFF tag entries in this IFD.
            int count = ReadShort();

            // Each entry is 12 bytes. The reader reseeks before each entry because reading a value
            // can move the stream elsewhere.
            int data = (int)input.Position;

            while (count-- > 0)
            {
                input.Seek(data, SeekOrigin.Begin);
                data += 12;

                int tag = ReadShort();

                // If an IFD repeats a tag, the later entry overwrites the earlier one.
                object value = metadata[tag] = ReadTagValue(tiffStart);

                // Check for insideIFD and go in that directory.
                if (value is uint)
                {
                    // For these tags, a single unsigned value is treated as an offset to another
                    // directory. The number is replaced by that directory's dictionary.
                    if (tag == 34665 || tag == 34853 || tag == 40965)
                    {
                        ifd = (int)((uint)value);
                        metadata[tag] = ReadTags(tiffStart, ifd);
                    }
                }
            }

            return metadata;
        }

        /// <summary>
        /// Reads the tag values at the specified metadata index, and returns the meta data as an object.
        /// </summary>
        /// <param name="tiffStart">The start point of the tiff file.</param>
        /// <returns>The meta data value contained at the position.</returns>
        private object ReadTagValue(int tiffStart)
        {
            // Read type of tag value
            int type = ReadShort();

            // Throw away invalid tags
            if (type < 0 || type >= sizes.Length)
            {
                // An unknown type yields null for the tag rather than aborting the directory.
                return null;
            }

            // Determine size indicated byte size of a single data item of this type
            int itemSize = sizes[type];

            if (itemSize <= 0)
            {
                return null;
            }

            // Read number of data items in this tag
            int itemCount = ReadInt();

            if (itemCount <= 0)
            {
                return null;
            }

            // Determine number of bytes for all data items
            long byteCount = (long)itemCount * itemSize;

            // Computing in long keeps itemCount × itemSize from overflowing before the range
            // check.
            if (byteCount > int.MaxValue)
            {
                return null;
            }

            int length = (int)byteCount;

            // If the length is 4 bytes or less, then the value is stored immediately,
            // otherwise it is stored at an offset.
            if (length > 4)
            {
                // The next four bytes indicate the offset
                long offset = (long)ReadInt() + tiffStart;

                if (offset < 0 || offset > input.Length)
                {
                    return null;
                }

                input.Seek(offset, SeekOrigin.Begin);

                // A value that would run past the end of the stream yields null instead of a short
                // read.
                if (length > input.Length - input.Position)
                {
                    return null;
                }
            }

            // Read raw data array
            byte[] buffer = new byte[length];
            input.Read(buffer, 0, length);

            // For strings, read to itemCount - 1 to drop the terminating null character.
            if (type == 2)
            {
                // Strings are read as UTF-8, and itemCount - 1 bytes drops the terminating null. A
                // count of 1 gives an empty string.
                return Encoding.UTF8.GetString(buffer, 0, itemCount - 1);
            }

            // Switch bytes if file endian is different from machine endian, number by number (a ratio holds two)
            itemSize = sizeOfType[type];
            if (bigendian == BitConverter.IsLittleEndian && itemSize > 1)
            {
                int j = 0;

                while (j < length)
                {
                    int k = j;
                    int l = j + itemSize - 1;

                    while (k < j + itemSize / 2)
                    {
                        byte b = buffer[k];
                        buffer[k] = buffer[l];
                        buffer[l] = b;
                        k++;
                        l--;
                    }

                    j += itemSize;
                }
            }

            // Get type of item to create array of
            Type dataType = types[type];

            // Create array of specified type for storing items
            Array dataArray = Array.CreateInstance(dataType, length / sizeOfType[type]);

            // Copy items from raw data array to array of specified type
            Buffer.BlockCopy(buffer, 0, dataArray, 0, length);

            // Return ratios as an array of ExifRatio
            if (type == 5 || type == 10)
            {
                // Consecutive element pairs form each fraction: element 2i is the numerator and
                // element 2i + 1 is the denominator.
                ExifRatio[] ratioArray = new ExifRatio[itemCount];

                if (type == 5)
                {
                    for (int i = 0; i < itemCount; i++)
                    {
                        ratioArray[i] = new ExifRatio((uint)dataArray.GetValue(2 * i), (uint)dataArray.GetValue((2 * i) + 1));
                    }
                }
                else
                {
                    for (int i = 0; i < itemCount; i++)
                    {
                        ratioArray[i] = new ExifRatio((int)dataArray.GetValue(2 * i), (int)dataArray.GetValue((2 * i) + 1));
                    }
                }

                dataArray = ratioArray;
            }

            // If only one item, return it
            if (itemCount == 1)
            {
                // A single item is returned unwrapped, so callers get a scalar rather than a
                // one-element array.
                return dataArray.GetValue(0);
            }

            // Return array of specified type
            return dataArray;
        }
    }
}
