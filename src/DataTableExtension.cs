using System.IO;

namespace PrivoNix
{
    /// <summary>
    /// Separators of the text data tables, and the 7-bit integer of their binary rows.
    /// </summary>
    public static class DataTableExtension
    {
        public static readonly char[] DataSplitSeparators = new char[] { '\t' };
        public static readonly char[] DataTrimSeparators = new char[] { '\"' };

        public static int Read7BitEncodedInt32(this BinaryReader binaryReader)
        {
            return binaryReader.Read7BitEncodedInt();
        }
    }
}
