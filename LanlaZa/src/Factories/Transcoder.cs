/*
 * Maps .NET and model types to byte transcoders, and exposes them through typed getters and
 * type-driven helpers. Singleton transcoders for primitives and common types live in static
 * fields, while other getters build a new transcoder on each call. A static dictionary, built from
 * these getters and keyed by exact Type, backs Get<T>, the non-generic EvalBytesToRead and
 * EvalBytesToWrite, and the internal _Transcode. Enum types never appear in that dictionary:
 * Get<T> sends them to a size-limited memory cache, which builds each transcoder by invoking
 * GetEnumTranscoder<T> through reflection. The dictionary's initializer reads the singleton
 * fields, so those fields must initialize first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using RensazaCommon.ObjectModel.Interfaces;
using RensazaCommon.ObjectModel.Memory.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaDocument.Collections.Interfaces;
using RensazaDocument.Interfaces;
using RensazaGeometry.Collections.Interfaces;
using RensazaGeometry.Interfaces;
using RensazaGLTF.Version2.Specification.Interfaces;
using LanlaZa.Rensaza;
using LanlaZa.Rensaza.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.System;
using LanlaZa.Transcoders.System.Collections;
using LanlaZa.Transcoders.System.Numerics;
using LanlaZa.Transcoders.RensazaCommon.ObjectModel;
using LanlaZa.Transcoders.RensazaCommon.ObjectModel.Memory;
using LanlaZa.Transcoders.RensazaDocument;
using LanlaZa.Transcoders.RensazaDocument.Collections;
using LanlaZa.Transcoders.RensazaGeometry.Collections;
using LanlaZa.Transcoders.RensazaGLTF.Version2.Specification;
using DefaultByteTranscoder = LanlaZa.Transcoders.Interfaces.IByteTranscoder<string>;
using RensazaComponentMapTranscoder = LanlaZa.Transcoders.Rensaza.RensazaComponentMapTranscoder;
using System.Text;
using static RensazaCommon.Utilities.ThrowHelper;

namespace LanlaZa.Factories
{
    /// <summary>
    /// Every static field here initializes once, in textual order, on first use of the class. An
    /// exception in any initializer, such as the GetMethod lookup for GetEnumTranscoder, leaves the
    /// whole class unusable through a TypeInitializationException.
    /// </summary>
    public static class Transcoder
    {
        #region Methods
        #region Transcoders

        #region Get

        /// <summary>
        /// Builds a new instance on every call. Get&lt;T&gt; reaches this only through reflection,
        /// so that an unconstrained T can meet the Enum constraint, and then caches the result.
        /// </summary>
        public static IByteTranscoder<T> GetEnumTranscoder<T>() where T : Enum
        {

            return new EnumTranscoder<T>();
        }
        
        /// <summary>
        /// This getter and the other getters that return a field hand out one shared instance per
        /// process. It is the same instance the type dictionary holds, so every caller reuses it.
        /// </summary>
        public static IByteTranscoder<bool> GetBooleanTranscoder()
        {

            return _BooleanTranscoder;
        }

        public static IByteTranscoder<byte> GetByteTranscoder()
        {

            return _ByteTranscoder;
        }

        public static IByteTranscoder<char> GetCharTranscoder()
        {

            return _CharTranscoder;
        }

        public static IByteTranscoder<DateTime> GetDateTimeTranscoder()
        {

            return _DateTimeTranscoder;
        }

        public static IByteTranscoder<decimal> GetDecimalTranscoder()
        {

            return _DecimalTranscoder;
        }

        public static IByteTranscoder<double> GetDoubleTranscoder()
        {

            return _DoubleTranscoder;
        }

        public static IByteTranscoder<Guid> GetGuidTranscoder()
        {

            return _GuidTranscoder;
        }

        public static IByteTranscoder<IReadOnlyCollection<Guid>> GetGuidCollectionTranscoder()
        {

            return _GuidCollectionTranscoder;
        }

        public static IByteTranscoder<short> GetInt16Transcoder()
        {

            return _Int16Transcoder;
        }

        public static IByteTranscoder<int> GetInt32Transcoder()
        {

            return _Int32Transcoder;
        }

        public static IByteTranscoder<long> GetInt64Transcoder()
        {

            return _Int64Transcoder;
        }

        public static IByteTranscoder<sbyte> GetSByteTranscoder()
        {

            return _SByteTranscoder;
        }

        public static IByteTranscoder<float> GetSingleTranscoder()
        {

            return _SingleTranscoder;
        }

        public static IByteTranscoder<string> GetStringTranscoder()
        {

            return _StringTranscoder;
        }

        public static IByteTranscoder<Type> GetTypeTranscoder()
        {

            return _TypeTranscoder;
        }

        public static IByteTranscoder<Version> GetVersionTranscoder()
        {

            return _VersionTranscoder;
        }

        public static IByteTranscoder<ushort> GetUInt16Transcoder()
        {

            return _UInt16Transcoder;
        }

        public static IByteTranscoder<uint> GetUInt32Transcoder()
        {

            return _UInt32Transcoder;
        }

        public static IByteTranscoder<ulong> GetUInt64Transcoder()
        {

            return _UInt64Transcoder;
        }

        public static IByteTranscoder<System.Numerics.Vector3> GetVector3Transcoder()
        {

            return _Vector3Transcoder;
        }

        public static IByteTranscoder<System.Numerics.Vector2> GetVector2Transcoder()
        {

            return _Vector2Transcoder;
        }

        public static IByteTranscoder<IColour> GetIColourTranscoder()
        {

            return _IColourTranscoder;
        }

        public static IByteTranscoder<ISolidColour> GetISolidColourTranscoder()
        {

            return _ISolidColourTranscoder;
        }

        public static IByteTranscoder<ISectionMarker<int>> GetInt32SectionMarkerTranscoder()
        {

            return _Int32SectionMarkerTranscoder;
        }

        public static IByteTranscoder<ISectionMarker<long>> GetInt64SectionMarkerTranscoder()
        {

            return _Int64SectionMarkerTranscoder;
        }

        public static IByteTranscoder<ISectionMarker<uint>> GetUInt32SectionMarkerTranscoder()
        {

            return _UInt32SectionMarkerTranscoder;
        }

        public static IByteTranscoder<ISectionMarker<ulong>> GetUInt64SectionMarkerTranscoder()
        {

            return _UInt64SectionMarkerTranscoder;
        }

        /// <summary>
        /// Like the attribute set and collection, vertex, triangle, map, geometry and key getters,
        /// this one creates a new transcoder on each call. The dictionary keeps only the instance
        /// made when it was built, so Get&lt;IMaterial&gt;() and this method return different
        /// objects.
        /// </summary>
        public static IByteTranscoder<IMaterial> GetIMaterialTranscoder()
        {

            return new IMaterialTranscoder();
        }

        public static IByteTranscoder<IPBRMetallicRoughness> GetIPBRMetallicRoughnessTranscoder()
        {

            return new IPBRMetallicRoughnessTranscoder();
        }

        public static IByteTranscoder<IRensazaComponent> GetIRensazaComponentTranscoder()
        {

            return _IRensazaComponentTranscoder;
        }

        public static IByteTranscoder<IAttribute> GetIAttributeTranscoder()
        {

            return _IAttributeTranscoder;
        }

        public static IByteTranscoder<ISet<IAttribute>> GetIAttributeSetTranscoder()
        {

            return new IAttributeSetTranscoder();
        }

        public static IByteTranscoder<ICollection<IAttribute>> GetIAttributeCollectionTranscoder()
        {

            return new IAttributeCollectionTranscoder();
        }

        /// <summary>
        /// Any TCoordinate that meets the constraint works here, but the dictionary holds only the
        /// IReadOnlyCoordinate2D and IReadOnlyCoordinate3D closures. For any other coordinate type,
        /// Get&lt;IReadOnlyVertexCollection&lt;...&gt;&gt;() is reported as a missing key, while
        /// this getter still succeeds.
        /// </summary>
        public static IByteTranscoder<IReadOnlyVertexCollection<TCoordinate>> GetIReadOnlyVertexCollectionTranscoder<TCoordinate>() where TCoordinate : IReadOnlyCoordinate
        {

            return new IReadOnlyVertexCollectionTranscoder<TCoordinate>();
        }

        public static IByteTranscoder<IReadOnlyTriangleCollection<TCoordinate>> GetIReadOnlyTriangleCollectionTranscoder<TCoordinate>() where TCoordinate : IReadOnlyCoordinate
        {

            return new IReadOnlyTriangleCollectionTranscoder<TCoordinate>();
        }

        /// <summary>
        /// Also registered under the concrete RensazaComponentMap type, so a map passed as an
        /// object, or looked up by its class, resolves here.
        /// </summary>
        public static IByteTranscoder<IReadOnlyRensazaComponentMap> GetReadOnlyRensazaComponentMapTranscoder()
        {

            return new RensazaComponentMapTranscoder();
        }

        public static IByteTranscoder<IContractMarkItemGeometry> GetContractMarkItemGeometryTranscoder()
        {

            return new IContractMarkItemGeometryTranscoder();
        }

        public static IByteTranscoder<IModelComponentKey> GetModelComponentKeyTranscoder()
        {

            return new Transcoders.Rensaza.ModelComponentKeyTranscoder();
        }

        public static IByteTranscoder<IContractMarkComponentKey> GetContractMarkComponentKeyTranscoder()
        {

            return new Transcoders.Rensaza.ContractMarkComponentKeyTranscoder();
        }

        public static IByteTranscoder<IContractMarkItemComponentKey> GetContractMarkItemComponentKeyTranscoder()
        {

            return new Transcoders.Rensaza.ContractMarkItemComponentKeyTranscoder();
        }

        #endregion

        #region _Get

        /// <summary>
        /// Returns the same transcoder class as GetModelComponentKeyTranscoder, typed for the
        /// concrete ModelComponentKey, so that class converts to both the interface-typed and the
        /// concrete-typed transcoder. The dictionary registers it under the concrete type so that a
        /// lookup by a key object's runtime class resolves.
        /// </summary>
        internal static IByteTranscoder<ModelComponentKey> _GetModelComponentKeyTranscoder()
        {
            
            return new Transcoders.Rensaza.ModelComponentKeyTranscoder();
        }

        internal static IByteTranscoder<ContractMarkComponentKey> _GetContractMarkComponentKeyTranscoder()
        {

            return new Transcoders.Rensaza.ContractMarkComponentKeyTranscoder();
        }

        internal static IByteTranscoder<ContractMarkItemComponentKey> _GetContractMarkItemComponentKeyTranscoder()
        {

            return new Transcoders.Rensaza.ContractMarkItemComponentKeyTranscoder();
        }

        /// <summary>
        /// The same transcoder class is registered under the mutable map interface, typed for
        /// IRensazaComponentMap.
        /// </summary>
        internal static IByteTranscoder<IRensazaComponentMap> _GetRensazaComponentMapTranscoder()
        {

            return new RensazaComponentMapTranscoder();
        }

        #endregion

        #region _Transcode

        /// <summary>
        /// Looks up the exact ValueType, then calls Transcode through dynamic binding, because the
        /// dictionary stores the non-generic IByteTranscoder and the value type is known only at
        /// run time. The span is copied with ToArray, because a ReadOnlySpan is a ref struct and
        /// cannot be passed through a dynamic call. The result is read by Item1 and Item2, so the
        /// bound Transcode must return a two-element tuple; Item1 comes back boxed as object.
        /// </summary>
        internal static (object Value, ulong BytesReadCount) _Transcode([NotNull] Type ValueType, [NotNull] ReadOnlySpan<byte> Value)
        {

            try
            {
                dynamic Result = ((dynamic)_Transcoders[ValueType]).Transcode(Value.ToArray());
                return (Result.Item1, Result.Item2);
            }
            catch (KeyNotFoundException)
            {
                // The try also covers the Transcode call, so a KeyNotFoundException thrown inside
                // the transcoder itself is reported here as well, under ValueType's
                // assembly-qualified name.
                return ThrowHelper.Throw(ExceptionTypeTarget.KeyNotFound,
                                         ThrowHelper.GetMessage(ExceptionMessageTemplate.Std2ArgumentTemplate, ValueType.AssemblyQualifiedName),
                                         nameof(_Transcode));
            }
        }
        #endregion
        #endregion

        #region Get

        /// <summary>
        /// Resolution is by exact type: enums go to the cache and everything else goes to the
        /// dictionary. For example, Get&lt;int&gt;() finds typeof(int), takes the shared Int32
        /// transcoder and casts it to IByteTranscoder&lt;int&gt;.
        /// Get&lt;List&lt;IAttribute&gt;&gt;() fails even though List implements
        /// ICollection&lt;IAttribute&gt;, because the lookup does not walk interfaces.
        /// </summary>
        public static IByteTranscoder<T> Get<T>()
        {

            try
            {
                return typeof(T).GetTypeInfo().IsEnum ? _GetorCreateEnumTranscoder<T>() : (IByteTranscoder<T>)_Transcoders[typeof(T)];
            }
            catch (KeyNotFoundException)
            {
                return ThrowHelper.Throw(ExceptionTypeTarget.KeyNotFound,
                                         ThrowHelper.GetMessage(ExceptionMessageTemplate.Std2ArgumentTemplate, typeof(T).AssemblyQualifiedName),
                                         nameof(Get));
            }
        }

        #region _GetorCreateEnumTranscoder

        /// <summary>
        /// SizeLimit 128 limits the sum of entry sizes, not the number of entries. With a limit
        /// set, MemoryCache throws for an entry that carries no Size, so each entry made here first
        /// goes through DefaultInitializeSizedCacheEntry. Once the cache is full, a new entry may
        /// not be kept, and that enum's transcoder is then rebuilt by reflection on the next call.
        /// </summary>
        private static readonly MemoryCache _EnumTranscodersCache = new MemoryCache(new MemoryCacheOptions() { SizeLimit = 128 });
        /// <summary>
        /// GetMethod with only a name and binding flags expects a single match. Adding another
        /// public static overload named GetEnumTranscoder would make this throw
        /// AmbiguousMatchException during type initialization.
        /// </summary>
        private static readonly MethodInfo _GetEnumTranscoderMethodInfo = typeof(Transcoder).GetMethod(nameof(GetEnumTranscoder), BindingFlags.Public | BindingFlags.Static);

        /// <summary>
        /// The cache key combines typeof(T) with this method's name, so each enum type gets its own
        /// entry. GetOrCreate does not lock, so two threads that miss at the same time may each
        /// build a transcoder, and callers can receive different instances for the same enum.
        /// </summary>
        private static IByteTranscoder<T> _GetorCreateEnumTranscoder<T>()
        {

            return _EnumTranscodersCache.GetOrCreate<IByteTranscoder<T>>(MicrosoftMemory.GetorCreateCacheKey(typeof(T), nameof(_GetorCreateEnumTranscoder)),
                                                                         CreateEnumTranscoder);

            IByteTranscoder<T> CreateEnumTranscoder(ICacheEntry CacheEntry)
            {

                MicrosoftMemory.DefaultInitializeSizedCacheEntry(CacheEntry);
                // T has no Enum constraint here, so GetEnumTranscoder<T> cannot be called
                // directly. MakeGenericMethod closes it over T at run time, and Invoke with a null
                // target and null arguments runs the static, parameterless method. This code is
                // reached only after Get<T> has checked IsEnum, so the constraint holds.
                return (IByteTranscoder<T>)_GetEnumTranscoderMethodInfo.MakeGenericMethod(typeof(T)).Invoke(null, null);
            }
        }
        #endregion
        #endregion

        #region Transcode

        #region Text

        /// <summary>
        /// This property is process-wide and any caller can set it; a change is seen by every
        /// thread that reads it afterwards. The default UTF8Encoding is created with
        /// encoderShouldEmitUTF8Identifier set to false, so its preamble is empty and it produces
        /// no byte-order mark.
        /// </summary>
        public static Encoding TextEncoding { get; set; } = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);

        #endregion

        #region Transcode<T>

        /// <summary>
        /// Each overload resolves its transcoder through Get&lt;T&gt;, so enums work here. A type
        /// missing from the dictionary is reported as a missing key before any bytes are touched.
        /// </summary>
        public static byte[] Transcode<T>([NotNull] T Value)
        {

            return Get<T>().Transcode(Value);
        }
        /// <summary>
        /// Writes into the caller's Target instead of allocating an array, and returns the ulong
        /// that the transcoder gives back for the write.
        /// </summary>
        public static ulong Transcode<T>([NotNull] T Value, [NotNull] Span<byte> Target)
        {

            return Get<T>().Transcode(Value, Target);
        }

        /// <summary>
        /// Returns the decoded value together with the count of bytes consumed, so a caller can
        /// slice past this value to read the next one from the same buffer.
        /// </summary>
        public static (T Value, ulong BytesRead) Transcode<T>([NotNull] ReadOnlySpan<byte> Value)
        {

            return Get<T>().Transcode(Value);
        }
        #endregion

        #region EvalBytesToRead

        /// <summary>
        /// Forwards to the Type overload, which reads only the dictionary, so unlike
        /// Transcode&lt;T&gt; this fails for enum types.
        /// </summary>
        public static ulong EvalBytesToRead<T>([NotNull] ReadOnlySpan<byte> Value)
        {

            return EvalBytesToRead(typeof(T),
                                   Value);
        }

        public static ulong EvalBytesToRead([NotNull] Type ValueType, [NotNull] ReadOnlySpan<byte> Value)
        {

            // Checked first because the Dictionary indexer throws ArgumentNullException for a null
            // key, which the KeyNotFoundException handler below would not catch.
            AssertArgumentNotNull(ValueType, null, nameof(EvalBytesToRead));
            try
            {
                return _Transcoders[ValueType].EvalBytesToRead(Value);
            }
            catch (KeyNotFoundException)
            {
                return ThrowHelper.Throw(ExceptionTypeTarget.KeyNotFound,
                                         ThrowHelper.GetMessage(ExceptionMessageTemplate.Std2ArgumentTemplate, ValueType.AssemblyQualifiedName),
                                         nameof(EvalBytesToRead));
            }
        }
        #endregion

        #region EvalBytesToWrite

        /// <summary>
        /// The key is Value's runtime class, not the type the caller declared. A boxed int finds
        /// typeof(int), but an object whose class merely implements IColour finds no entry, since
        /// only the interface is registered. The (Type, object) overload lets the caller name the
        /// registered type instead.
        /// </summary>
        public static ulong EvalBytesToWrite([NotNull] object Value)
        {

            // The result of AssertArgumentNotNull is used for GetType, so a null Value is rejected
            // before GetType or the lookup runs.
            Type ValueType = AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite)).GetType();
            try
            {
                return _Transcoders[ValueType].EvalBytesToWrite(Value);
            }
            catch (KeyNotFoundException)
            {
                return ThrowHelper.Throw(ExceptionTypeTarget.KeyNotFound,
                                         ThrowHelper.GetMessage(ExceptionMessageTemplate.Std2ArgumentTemplate, ValueType.AssemblyQualifiedName),
                                         nameof(EvalBytesToWrite));
            }
        }

        /// <summary>
        /// No check here ties Value to ValueType; the transcoder chosen by ValueType receives Value
        /// as given.
        /// </summary>
        public static ulong EvalBytesToWrite([NotNull] Type ValueType, [NotNull] object Value)
        {

            AssertArgumentNotNull(ValueType, null, nameof(EvalBytesToWrite));
            try
            {
                return _Transcoders[ValueType].EvalBytesToWrite(Value);
            }
            catch (KeyNotFoundException)
            {
                return ThrowHelper.Throw(ExceptionTypeTarget.KeyNotFound,
                                         ThrowHelper.GetMessage(ExceptionMessageTemplate.Std2ArgumentTemplate, ValueType.AssemblyQualifiedName),
                                         nameof(EvalBytesToWrite));
            }
        }
        #endregion
        #endregion

        #region _Transcoders

        /// <summary>
        /// These fields must stay above _Transcoders. Static initializers run in textual order, and
        /// the dictionary's initializer calls getters that return these fields, which would still
        /// be null if the dictionary were declared first.
        /// </summary>
        private static readonly IByteTranscoder<bool> _BooleanTranscoder = new BooleanTranscoder();
        private static readonly IByteTranscoder<byte> _ByteTranscoder = new ByteTranscoder();
        private static readonly IByteTranscoder<char> _CharTranscoder = new CharTranscoder();
        private static readonly IByteTranscoder<double> _DoubleTranscoder = new DoubleTranscoder();
        private static readonly IByteTranscoder<short> _Int16Transcoder = new Int16Transcoder();
        private static readonly IByteTranscoder<int> _Int32Transcoder = new Int32Transcoder();
        private static readonly IByteTranscoder<long> _Int64Transcoder = new Int64Transcoder();
        private static readonly IByteTranscoder<sbyte> _SByteTranscoder = new SByteTranscoder();
        private static readonly IByteTranscoder<float> _SingleTranscoder = new SingleTranscoder();
        private static readonly IByteTranscoder<ushort> _UInt16Transcoder = new UInt16Transcoder();
        private static readonly IByteTranscoder<uint> _UInt32Transcoder = new UInt32Transcoder();
        private static readonly IByteTranscoder<ulong> _UInt64Transcoder = new UInt64Transcoder();
        private static readonly IByteTranscoder<DateTime> _DateTimeTranscoder = new DateTimeTranscoder();
        private static readonly IByteTranscoder<decimal> _DecimalTranscoder = new DecimalTranscoder();
        private static readonly IByteTranscoder<Guid> _GuidTranscoder = new GuidTranscoder();
        private static readonly IByteTranscoder<IReadOnlyCollection<Guid>> _GuidCollectionTranscoder = new GuidCollectionTranscoder();
        private static readonly IByteTranscoder<string> _StringTranscoder = new StringTranscoder();
        private static readonly IByteTranscoder<Type> _TypeTranscoder = new TypeTranscoder();
        private static readonly IByteTranscoder<Version> _VersionTranscoder = new VersionTranscoder();
        private static readonly IByteTranscoder<System.Numerics.Vector3> _Vector3Transcoder = new Vector3Transcoder();
        private static readonly IByteTranscoder<System.Numerics.Vector2> _Vector2Transcoder = new Vector2Transcoder();
        private static readonly IByteTranscoder<ISolidColour> _ISolidColourTranscoder = new ISolidColourTranscoder();
        private static readonly IByteTranscoder<IColour> _IColourTranscoder = new IColourTranscoder();
        private static readonly IByteTranscoder<ISectionMarker<int>> _Int32SectionMarkerTranscoder = new Int32ISectionMarkerTranscoder();
        private static readonly IByteTranscoder<ISectionMarker<long>> _Int64SectionMarkerTranscoder = new Int64ISectionMarkerTranscoder();
        private static readonly IByteTranscoder<ISectionMarker<uint>> _UInt32SectionMarkerTranscoder = new UInt32ISectionMarkerTranscoder();
        private static readonly IByteTranscoder<ISectionMarker<ulong>> _UInt64SectionMarkerTranscoder = new UInt64ISectionMarkerTranscoder();
        private static readonly IByteTranscoder<IRensazaComponent> _IRensazaComponentTranscoder = new IRensazaComponentTranscoder();
        private static readonly IByteTranscoder<IAttribute> _IAttributeTranscoder = new IAttributeTranscoder();
        #endregion
        #endregion
        #region Fields

        /// <summary>
        /// Keyed by exact Type, with one transcoder per key built when the class initializes;
        /// nothing in this class writes to it afterwards. The RensazaComponentMap and
        /// IReadOnlyRensazaComponentMap keys each call GetReadOnlyRensazaComponentMapTranscoder, so
        /// they hold two distinct instances of the same class. No enum type is listed, which is why
        /// only Get&lt;T&gt; handles enums. In this indexer form, a duplicate key replaces the
        /// earlier value instead of throwing.
        /// </summary>
        private static readonly Dictionary<Type, IByteTranscoder> _Transcoders = new Dictionary<Type, IByteTranscoder>()
        {

            [typeof(IColour)] = GetIColourTranscoder(),
            [typeof(ISolidColour)] = GetISolidColourTranscoder(),
            [typeof(IMaterial)] = GetIMaterialTranscoder(),
            [typeof(IPBRMetallicRoughness)] = GetIPBRMetallicRoughnessTranscoder(),
            [typeof(RensazaComponentMap)] = GetReadOnlyRensazaComponentMapTranscoder(),
            [typeof(IRensazaComponentMap)] = _GetRensazaComponentMapTranscoder(),
            [typeof(IContractMarkItemGeometry)] = GetContractMarkItemGeometryTranscoder(),
            [typeof(IModelComponentKey)] = GetModelComponentKeyTranscoder(),
            [typeof(IContractMarkComponentKey)] = GetContractMarkComponentKeyTranscoder(),
            [typeof(IContractMarkItemComponentKey)] = GetContractMarkItemComponentKeyTranscoder(),
            [typeof(ModelComponentKey)] = _GetModelComponentKeyTranscoder(),
            [typeof(ContractMarkComponentKey)] = _GetContractMarkComponentKeyTranscoder(),
            [typeof(ContractMarkItemComponentKey)] = _GetContractMarkItemComponentKeyTranscoder(),
            [typeof(IReadOnlyRensazaComponentMap)] = GetReadOnlyRensazaComponentMapTranscoder(),
            [typeof(IReadOnlyVertexCollection<IReadOnlyCoordinate2D>)] = GetIReadOnlyVertexCollectionTranscoder<IReadOnlyCoordinate2D>(),
            [typeof(IReadOnlyVertexCollection<IReadOnlyCoordinate3D>)] = GetIReadOnlyVertexCollectionTranscoder<IReadOnlyCoordinate3D>(),
            [typeof(IReadOnlyTriangleCollection<IReadOnlyCoordinate2D>)] = GetIReadOnlyTriangleCollectionTranscoder<IReadOnlyCoordinate2D>(),
            [typeof(IReadOnlyTriangleCollection<IReadOnlyCoordinate3D>)] = GetIReadOnlyTriangleCollectionTranscoder<IReadOnlyCoordinate3D>(),
            [typeof(IAttribute)] = GetIAttributeTranscoder(),
            [typeof(ISet<IAttribute>)] = GetIAttributeSetTranscoder(),
            [typeof(ICollection<IAttribute>)] = GetIAttributeCollectionTranscoder(),
            [typeof(IRensazaComponent)] = GetIRensazaComponentTranscoder(),
            [typeof(Guid)] = GetGuidTranscoder(),
            [typeof(IReadOnlyCollection<Guid>)] = GetGuidCollectionTranscoder(),
            [typeof(Type)] = GetTypeTranscoder(),
            [typeof(Version)] = GetVersionTranscoder(),
            [typeof(string)] = GetStringTranscoder(),
            [typeof(int)] = GetInt32Transcoder(),
            [typeof(uint)] = GetUInt32Transcoder(),
            [typeof(long)] = GetInt64Transcoder(),
            [typeof(decimal)] = GetDecimalTranscoder(),
            [typeof(bool)] = GetBooleanTranscoder(),
            [typeof(char)] = GetCharTranscoder(),
            [typeof(sbyte)] = GetSByteTranscoder(),
            [typeof(byte)] = GetByteTranscoder(),
            [typeof(short)] = GetInt16Transcoder(),
            [typeof(ulong)] = GetUInt64Transcoder(),
            [typeof(ushort)] = GetUInt16Transcoder(),
            [typeof(float)] = GetSingleTranscoder(),
            [typeof(double)] = GetDoubleTranscoder(),
            [typeof(ISectionMarker<int>)] = GetInt32SectionMarkerTranscoder(),
            [typeof(ISectionMarker<long>)] = GetInt64SectionMarkerTranscoder(),
            [typeof(ISectionMarker<uint>)] = GetUInt32SectionMarkerTranscoder(),
            [typeof(ISectionMarker<ulong>)] = GetUInt64SectionMarkerTranscoder(),
            [typeof(System.Numerics.Vector3)] = GetVector3Transcoder(),
            [typeof(System.Numerics.Vector2)] = GetVector2Transcoder(),
            [typeof(DateTime)] = GetDateTimeTranscoder()
        };
        #endregion
    }
}
