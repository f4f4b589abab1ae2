using System.IO;

namespace Leaf.Controls.Drawing.EncodingFormats
{
    /// <summary>
    /// There is one implementation per library format. IsRecognizedFormat lets a caller check a
    /// stream before calling Load.
    /// </summary>
    public interface ILibraryFormat
    {
        /// <summary>
        /// Determines if the stream is of the correct format
        /// </summary>
        bool IsRecognizedFormat(Stream stream);
        /// <summary>
        /// Saves a singleIcon library of the given format to the stream
        /// </summary>
        void Save(MultiIcon singleIcon, Stream stream);
        /// <summary>
        /// Returns a MultiIcon Container of the given format
        /// </summary>
        MultiIcon Load(Stream stream);
    }
}
