/*
 * Holds the constants and precomputed byte arrays that describe the file header: the padded
 * file-type tag, this assembly's version in 16 bytes, the eight-byte file-length field, the lowest
 * accepted version and the map from component interfaces to their keys. Static fields are set in
 * declaration order, so each initialiser may use only the fields above it.
 */
using LanlaZa.Rensaza.DataObjects;
using LanlaZa.Rensaza.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaDocument.Interfaces;
using LanlaZa.Rensaza.Enums;
using LanlaZa.Transcoders.RensazaDocument;
using LanlaZa.Transcoders.System;
using System;
using System.Collections.Generic;

namespace LanlaZa.Rensaza
{
    internal static class RensazaResources
    {
        /// <summary>
        /// Only its length is used: eight bytes, the size of the stored file-length field.
        /// </summary>
        public static readonly byte[] _FileSizeBytesPlaceholder = new byte[sizeof(ulong)];
        public static readonly byte[] _RensazaFileTypeBytes = _GetRensazaFileTypeBytes();
        public static readonly byte[] _RensazaAssemblyVersionBytes = _GetRensazaAssemblyVersionBytes();
        public static readonly ushort _MinimumFileLength = _GetMinimumFileLength();
        public static readonly ushort _RensazaHeaderByteLength = _GetRensazaHeaderByteLength();

        public static readonly Type _RensazaComponentMapType = typeof(IRensazaComponentMap);

        /// <summary>
        /// The reader refuses files whose stored version is below 5.4.
        /// </summary>
        public static readonly Version _LowestValidAssemblyVersion = new Version(5, 4);
        public static readonly Dictionary<Type, RensazaComponentKey> _ComponentKeyMap = new Dictionary<Type, RensazaComponentKey>()
        {
            { typeof(IModel),                       RensazaComponentKey.Model },
            { typeof(IContractMark),                RensazaComponentKey.ContractMark },
            { typeof(IContractMarkItem),            RensazaComponentKey.ContractMarkItem },
            { typeof(IDocumentMaterial),            RensazaComponentKey.DocumentMaterial },
            { typeof(IContractMarkItemGeometry),    RensazaComponentKey.MarkItemGeometry },
            { typeof(IAttributeSet),                RensazaComponentKey.AttributeSet }
        };

        public const byte _DefaultPaddingTarget = sizeof(uint);

        public const string _RensazaFileType = "RENSAZA_";

        private static byte[] _GetRensazaAssemblyVersionBytes()
        {
            byte[] AssemblyVersionBytes = new byte[16];
            VersionTranscoder._Transcode(typeof(RensazaResources).Assembly.GetName().Version, AssemblyVersionBytes);

            return AssemblyVersionBytes;
        }
        private static byte[] _GetRensazaFileTypeBytes()
        {
            ulong FileTypeByteLength = StringTranscoder._EvalBytesToWrite(_RensazaFileType);
            // Padding is always 1 to 4 bytes: an encoded length of 10 gets 2, giving 12, while 12
            // gets a full 4, giving 16.
            ulong PaddingByteLength = _DefaultPaddingTarget - (FileTypeByteLength % _DefaultPaddingTarget);

            byte[] FileTypeBytes = new byte[FileTypeByteLength + PaddingByteLength];
            StringTranscoder._Transcode(_RensazaFileType, FileTypeBytes, FileTypeByteLength);

            return FileTypeBytes;
        }
        /// <summary>
        /// Header length plus another 16 and 8 bytes, i.e. the tag length plus 48; a 12-byte tag
        /// gives a header of 36 and a minimum of 60.
        /// </summary>
        private static ushort _GetMinimumFileLength()
        {
            int AssemblyByteLength = 16;
            int FileSizeByteLength = sizeof(ulong);

            // The header length is worked out here, as its field is initialised after this one.
            return (ushort)(_GetRensazaHeaderByteLength() + AssemblyByteLength + FileSizeByteLength);
        }
        private static ushort _GetRensazaHeaderByteLength() => (ushort)(_RensazaAssemblyVersionBytes.Length + _RensazaFileTypeBytes.Length + sizeof(ulong));
    }
}
