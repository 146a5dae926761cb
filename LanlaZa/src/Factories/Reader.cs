/*
 * Hands out readers chosen by their source and target types. Get returns null for file sources.
 * For stream sources it calls _GetStreamReader, which only supports targets assignable to
 * IDocument and builds a RensazaReader closed over the stream type through reflection. Other
 * source types give null, as does an InvalidCastException or KeyNotFoundException raised while the
 * reader is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using RensazaDocument.Interfaces;

using RensazaCommon.IO.Interfaces;
using LanlaZa.IO.Interfaces;

using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;

namespace LanlaZa.Factories
{
    public static class Reader
    {
        /// <summary>
        /// Looked up by reflection so GetRensazaReader can be closed over a stream type that is
        /// known only at run time.
        /// </summary>
        private static readonly MethodInfo _GetRensazaReaderMethodInfo =
            typeof(Reader).GetMethod("GetRensazaReader", BindingFlags.Public | BindingFlags.Static);

        public static IStreamReader<TStream, IDocument> GetRensazaReader<TStream>() where TStream : Stream
        {
            return new Rensaza.RensazaReader<TStream>();
        }

        private static IReader<TStream, T> _GetStreamReader<TStream, T>()
        {
            Type RensazaDocumentInterface = typeof(IDocument);
            Type T_Type = typeof(T);
            if (RensazaDocumentInterface.IsAssignableFrom(T_Type))
            {
                // The reader is built as IStreamReader<TStream, IDocument>; if it cannot be cast
                // to the requested IReader<TStream, T>, the resulting InvalidCastException is
                // caught in Get and becomes null.
                return (IReader<TStream, T>)_GetRensazaReaderMethodInfo.MakeGenericMethod(typeof(TStream)).Invoke(null, null);
            }

            // Target types outside IDocument are reported as not implemented, naming the target's
            // assembly-qualified type name.
            return ThrowHelper.Throw(
                ExceptionTypeTarget.NotImplementedException,
                ThrowHelper.GetMessage(ExceptionMessageTemplate.IndirectDefaultFormat, T_Type.AssemblyQualifiedName),
                nameof(_GetStreamReader));
        }

        public static IReader<TSource, TSink> Get<TSource, TSink>()
        {
            try
            {
                Type TSourceType = typeof(TSource);
                // File sources are tested first, so a source type that is both an IFile and a
                // Stream yields null and is not given a stream reader.
                if (typeof(IFile).IsAssignableFrom(TSourceType))
                    return null;
                else if (typeof(Stream).IsAssignableFrom(TSourceType))
                    return _GetStreamReader<TSource, TSink>();
            }
            catch (InvalidCastException) { }
            catch (KeyNotFoundException) { }
            return null;
        }
    }
}
