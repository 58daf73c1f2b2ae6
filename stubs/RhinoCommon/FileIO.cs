// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.FileIO: the plug-in's part of the document file.
using System;
using System.IO;
using Rhino.Collections;

namespace Rhino.FileIO
{
    public class FileWriteOptions
    {
        /// <summary>
        /// IncludeHistory is always true in this stub; in Rhino it follows whether the file being
        /// saved includes construction history.
        /// </summary>
        internal FileWriteOptions() { IncludeHistory = true; }
        public bool IncludeHistory { get; private set; }
    }

    public class FileReadOptions
    {
        internal FileReadOptions(bool importMode) { ImportMode = importMode; }
        public bool ImportMode { get; private set; }
    }

    public class BinaryArchiveWriter
    {
        MemoryStream m_Stream = new MemoryStream();
        BinaryWriter m_Writer;

        internal BinaryArchiveWriter() { m_Writer = new BinaryWriter(m_Stream); }

        internal byte[] ToArray() { m_Writer.Flush(); return m_Stream.ToArray(); }

        public void WriteInt(int value) { m_Writer.Write(value); }
        public void WriteBool(bool value) { m_Writer.Write(value); }
        public void WriteGuid(Guid value) { m_Writer.Write(value.ToByteArray()); }
        public void WriteDictionary(ArchivableDictionary dictionary) { dictionary.Write(m_Writer); }
    }

    /// <summary>Reads what BinaryArchiveWriter wrote; reading past the end throws EndOfStreamException.</summary>
    public class BinaryArchiveReader
    {
        BinaryReader m_Reader;

        internal BinaryArchiveReader(byte[] data) { m_Reader = new BinaryReader(new MemoryStream(data)); }

        public int ReadInt() { return m_Reader.ReadInt32(); }
        public bool ReadBool() { return m_Reader.ReadBoolean(); }

        public Guid ReadGuid()
        {
            byte[] bytes = m_Reader.ReadBytes(16);
            if (bytes.Length < 16)
                throw new EndOfStreamException();
            return new Guid(bytes);
        }

        public ArchivableDictionary ReadDictionary() { return ArchivableDictionary.Read(m_Reader); }
    }
}
