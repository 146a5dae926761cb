/*
 * Picks a writer implementation from the source and sink type arguments. For stream sinks, it
 * tests which interface the source type implements and invokes a matching generic factory method,
 * held by reflection, closed over the sink type. For file sinks, it looks up a factory in a
 * dictionary keyed by source type. Get turns cast and lookup failures into a default (null)
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaDocument.Interfaces;
using RensazaGLTF.Version2.Interop.Interfaces;
using LanlaZa.GLTF.Version2;
using LanlaZa.GLTF.Version2.Interfaces;
using LanlaZa.IO.Interfaces;
using LanlaZa.Rensaza;

namespace LanlaZa.Factories
{
  public static class Writer
  {


    /// <summary>
    /// Each MethodInfo is closed over TStream with MakeGenericMethod at call time, because
    /// _GetStreamWriter only learns which concrete writer it needs after testing TSource at run
    /// time.
    /// </summary>
    private static readonly MethodInfo _GetRensazaWriterMethodInfo = typeof ( Writer ).GetMethod ( nameof ( GetRensazaWriter ) , BindingFlags.Static | BindingFlags.Public );
    public static IRensazaGLTFWriter<TStream> GetRensazaGLTFWriter<TStream> ( ) where TStream : Stream
    {
      return new RensazaGLTFWriter<TStream> ( );
    }
    
    
    private static readonly MethodInfo _GetRensazaGLTFWriterMethodInfo = typeof ( Writer ).GetMethod ( nameof ( GetRensazaGLTFWriter ) , BindingFlags.Static | BindingFlags.Public );
    public static IGLBWriter<IAssetContainer , TStream> GetGLBWriter<TStream> ( ) where TStream : Stream
    {
      return new GLBWriter<TStream> ( );
    }


    private static readonly MethodInfo _GetGLBWriterMethodInfo = typeof ( Writer ).GetMethod ( nameof ( GetGLBWriter ) , BindingFlags.Static | BindingFlags.Public );
    public static IStreamWriter<IDocument , TStream> GetRensazaWriter<TStream> ( ) where TStream : Stream => new RensazaWriter<TStream> ( );
    private static IWriter<TSource , TStream> _GetStreamWriter<TSource , TStream> ( )
    {
      Type SourceType = typeof ( TSource );
      // The checks run in this order, so a source that is both a document and an asset container
      // gets the Rensaza writer.
      if ( typeof ( IDocument ).IsAssignableFrom ( SourceType ) )
      {
        return (IWriter<TSource , TStream>) _GetRensazaWriterMethodInfo.MakeGenericMethod ( typeof ( TStream ) ).Invoke ( null , null );
      }
      else
      if ( typeof ( IReadOnlyDocumentElement ).IsAssignableFrom ( SourceType ) || typeof ( IEnumerable<IReadOnlyDocumentElement> ).IsAssignableFrom ( SourceType ) )
      {
        return (IWriter<TSource , TStream>) _GetRensazaGLTFWriterMethodInfo.MakeGenericMethod ( typeof ( TStream ) ).Invoke ( null , null );
      }
      else
      if ( typeof ( IAssetContainer ).IsAssignableFrom ( SourceType ) )
      {
        return (IWriter<TSource , TStream>) _GetGLBWriterMethodInfo.MakeGenericMethod ( typeof ( TStream ) ).Invoke ( null , null );
      }
      else
      {
        // When nothing matches, an InvalidCastException is raised, which Get catches and turns
        // into a default result.
        return ThrowHelper.Throw ( ExceptionTypeTarget.InvalidCastException , ThrowHelper.GetMessage ( ExceptionMessageTemplate.CannotFindStreamWriterFor_1 , SourceType.AssemblyQualifiedName ) );
      }
    }


    private static readonly Dictionary<Type , Func<object>> _FileWriters = new Dictionary<Type , Func<object>> ( );
    /// <summary>
    /// Returns default when the sink is neither a file nor a stream, when the file source type is
    /// not registered, or when the produced writer can't be cast to IWriter&lt;TSource, TSink&gt;.
    /// </summary>
    public static IWriter<TSource , TSink> Get<TSource , TSink> ( )
    {
      try
      {
        Type SinkType = typeof ( TSink );
        if ( typeof ( RensazaCommon.IO.Interfaces.IFile ).IsAssignableFrom ( SinkType ) )
        {
          if ( _FileWriters.TryGetValue ( typeof ( TSource ) , out Func<object> Value ) )
          {
            return (IWriter<TSource , TSink>) Value.Invoke ( );
          }
          return default;
        }
        else
        if ( typeof ( Stream ).IsAssignableFrom ( SinkType ) )
        {
          return _GetStreamWriter < TSource , TSink > ( );
        }
      }
      catch ( InvalidCastException )
      {

      }
      catch ( KeyNotFoundException )
      {

      }
      return default;
    }
  }
}
