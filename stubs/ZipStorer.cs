/*
 * Stand-in for the outside ZipStorer zip library, which no package registry here serves. It holds
 * only the members that SendEMailOptions calls and hands the work on to the framework's ZipArchive.
 */
using System.Collections.Generic;
using System.Text;

namespace System.IO.Compression
{
    public class ZipStorer : IDisposable
    {
        public enum Compression
        {
            Deflate
        }

        public class ZipFileEntry
        {
            public string FilenameInZip;
        }

        public bool EncodeUTF8 { get; set; }

        private Stream stream;
        private ZipArchive archive;
        private string comment;

        /// <summary>
        /// Writes a new archive into the stream; the comment becomes the archive's comment. The
        /// stream is closed when the archive is disposed.
        /// </summary>
        public static ZipStorer Create(Stream stream, string comment)
        {
            ZipStorer zip = new ZipStorer();
            zip.stream = stream;
            zip.comment = comment;
            zip.archive = new ZipArchive(stream, ZipArchiveMode.Create, true, Encoding.UTF8);
            return zip;
        }

        public static ZipStorer Open(string path, FileAccess access)
        {
            ZipStorer zip = new ZipStorer();
            zip.stream = File.Open(path, FileMode.Open, access);
            zip.archive = new ZipArchive(zip.stream, ZipArchiveMode.Read, true);
            return zip;
        }

        public void AddFile(Compression method, string pathname, string filenameInZip, string comment)
        {
            ZipArchiveEntry entry = archive.CreateEntry(filenameInZip, CompressionLevel.Optimal);
            using (Stream source = File.OpenRead(pathname))
            using (Stream target = entry.Open())
            {
                source.CopyTo(target);
            }
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> entries = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                entries.Add(new ZipFileEntry { FilenameInZip = entry.FullName });
            }
            return entries;
        }

        /// <summary>
        /// Writes one entry to the path, creating its folder; true when that succeeds.
        /// </summary>
        public bool ExtractFile(ZipFileEntry zfe, string filename)
        {
            ZipArchiveEntry entry = archive.GetEntry(zfe.FilenameInZip);
            if (entry == null)
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            using (Stream source = entry.Open())
            using (Stream target = File.Create(filename))
            {
                source.CopyTo(target);
            }
            return true;
        }

        public void Dispose()
        {
            archive.Dispose();
            // The framework's ZipArchive writes no archive comment, so it is set in the end of
            // central directory record: its last two bytes hold the comment length.
            if (stream.CanWrite && !string.IsNullOrEmpty(comment))
            {
                byte[] text = Encoding.UTF8.GetBytes(comment);
                stream.Seek(-2, SeekOrigin.End);
                stream.Write(BitConverter.GetBytes((ushort)text.Length), 0, 2);
                stream.Write(text, 0, text.Length);
            }
            stream.Dispose();
        }
    }
}
