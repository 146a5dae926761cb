/*
 * Lists a type's public instance properties and keeps both the plain list and the name-sorted list
 * in two size-limited memory caches keyed per type. For interface types it also walks the
 * inherited interfaces. The cached getters call the uncached ones on a miss. The sorted cache is
 * filled from the plain cache rather than straight from reflection. A null type gets a fresh empty
 * array and is never cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using RensazaCommon.Extensions.System.Collections.Generic;

namespace LanlaZa.Extensions.System
{
  public static class TypeExtensions
  {
    /// <summary>
    /// A cache with a SizeLimit needs every entry to carry a size, so both factories pass their
    /// entry to the sizing helper before they produce the value.
    /// </summary>
    private static readonly MemoryCache _OrderedPropertiesCache = new MemoryCache ( new MemoryCacheOptions ( ) { SizeLimit = 18 } );
    private static IList<PropertyInfo> _CreatePublicPropertiesCacheEntry ( ICacheEntry CacheEntry , Type Target )
    {
      RensazaCommon.Utilities.MicrosoftMemory.DefaultInitializeSizedCacheEntry ( CacheEntry );
      return Target.GetUncachedPublicProperties ( );
    }
    private static readonly MemoryCache _PublicPropertiesCache = new MemoryCache ( new MemoryCacheOptions ( ) { SizeLimit = 9 } );
    /// <summary>
    /// Sorting by name gives an order that doesn't depend on reflection order, and ToArray stores a
    /// finished array instead of a lazy query that would sort again on every read.
    /// </summary>
    private static IList<PropertyInfo> _CreateOrderedPropertiesCacheEntry ( ICacheEntry CacheEntry , Type Target )
    {
      RensazaCommon.Utilities.MicrosoftMemory.DefaultInitializeSizedCacheEntry ( CacheEntry );
      return Target.GetPublicProperties ( ).OrderBy ( x => x.Name ).ToArray ( );
    }

    public static IList<PropertyInfo> GetPublicProperties ( [NotNull] this Type This )
    {
      if ( This != null )
      {
        string Key = RensazaCommon.Utilities.MicrosoftMemory.GetorCreateCacheKey ( This );
        return _PublicPropertiesCache.GetOrCreate ( Key , ( CacheEntry ) => { return _CreatePublicPropertiesCacheEntry ( CacheEntry , This ); } );
      }
      return new PropertyInfo[ ] { };
    }
    public static IList<PropertyInfo> GetOrderedProperties ( [NotNull] this Type This )
    {
      if ( This != null )
      {
        string Key = RensazaCommon.Utilities.MicrosoftMemory.GetorCreateCacheKey ( This );
        return _OrderedPropertiesCache.GetOrCreate ( Key , ( CacheEntry ) => { return _CreateOrderedPropertiesCacheEntry ( CacheEntry , This ); } );
      }
      return new PropertyInfo[ ] { };
    }

    public static IList<PropertyInfo> GetUncachedOrderedProperties ( [NotNull] this Type This ) => This != null ? This.GetUncachedPublicProperties ( ).OrderBy ( x => x.Name ).ToArray ( ) : new PropertyInfo[ ] { };
    public static IList<PropertyInfo> GetUncachedPublicProperties ( [NotNull] this Type This )
    {
      if ( This == null )
      {
        return new PropertyInfo[ ] { };
      }

      // On an interface, Type.GetProperties returns only the properties that interface declares
      // itself, so the inherited interfaces are walked and merged here.
      if ( This.IsInterface )
      {
        List<PropertyInfo> Properties = new List<PropertyInfo> ( );

        This.GetAllInterfaces ( ).ForEach ( SubType =>
        {
          // Each interface's properties are inserted at the front. For IC : IB : IA the walk order
          // is IC, IB, IA, so the result lists IA's properties first and IC's last. Contains drops
          // properties that were already collected.
          Properties.InsertRange ( 0 , SubType.GetProperties ( BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Public ).Where ( x => !Properties.Contains ( x ) ) );
        }
        );
        return Properties;
      }
      return This.GetProperties ( BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Public );
    }
    public static IList<Type> GetAllInterfaces ( [NotNull] this Type This )
    {
      if ( This == null )
      {
        return new Type[ ] { };
      }

      // Breadth-first walk in which Considered is both the visited set and the result. It starts
      // with the type itself, so the result always includes that type.
      List<Type> Considered = new List<Type> ( );
      Queue<Type> Types = new Queue<Type> ( );

      Considered.Add ( This );
      Types.Enqueue ( This );

      while ( Types.Count > 0 )
      {
        Type Type = Types.Dequeue ( );
        Type.GetInterfaces ( ).ForEach ( SubType =>
        {
          if ( !Considered.Contains ( SubType ) )
          {
            Considered.Add ( SubType );
            Types.Enqueue ( SubType );
          }
        }
        );
      }

      return Considered;
    }
  }
}
