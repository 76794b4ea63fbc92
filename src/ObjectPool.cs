/*
 * Keeps a static, per-type pool of reusable objects. A type is registered with an allocator and a
 * cleanup callback. GetPooledObject hands out a released instance or a freshly allocated one, and
 * ReleasePooledObject cleans an instance and stores it for reuse. Per-type counts of allocations,
 * reuses and releases can be logged with DumpPoolStats.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ObjectPool
{
    private class PoolDefinition
    {
        public Func<object> Allocator;
        public Action<object> Cleanup;

        public List<object> pooledObjects;

        public int allocations;
        public int releases;
        public int reuses;
    }

    static Dictionary<Type, PoolDefinition> pools = new Dictionary<Type, PoolDefinition>();

    public static void RegisterPool<T>( Func<object> Allocator, Action<object> Cleanup )
    {
        PoolDefinition def = new PoolDefinition();
        def.Allocator = Allocator;
        def.Cleanup = Cleanup;
        def.pooledObjects = new List<object>();
        // Registering the same T again replaces its definition, discarding its pooled objects and
        // counters.
        pools[typeof(T)] = def;
    }

    public static T GetPooledObject<T>()
    {
        T result = default( T );

        // The pool is looked up by the compile-time T, so an unregistered type throws
        // KeyNotFoundException, and releases must use the same T as the gets.
        PoolDefinition definition = pools[typeof(T)];

        if( definition.pooledObjects.Count > 0 )
        {
            // Takes the most recently released object, so reuse is last-in, first-out.
            result = (T)definition.pooledObjects[ definition.pooledObjects.Count - 1 ];
            definition.pooledObjects.RemoveAt(definition.pooledObjects.Count - 1);
            definition.reuses++;
        }

        // Also covers a null entry taken from the pool, which then falls through to a fresh
        // allocation.
        if( result == null )
        {
            result = (T)definition.Allocator();
            definition.allocations++;
        }

        return result;
    }

    public static void ReleasePooledObject<T>( T o )
    {
        PoolDefinition definition = pools[typeof(T)];
        definition.Cleanup(o);
        definition.releases++;
        definition.pooledObjects.Add(o);
    }

    public static void DumpPoolStats()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine( "ObjectPool Statistics:" );
        if( pools.Keys.Count == 0 )
        {
            builder.AppendLine( "  No registered object pools" );
        }
        else
        {
            foreach( Type type in pools.Keys )
            {
                PoolDefinition pool = pools[type];
                builder.AppendFormat( "  {0}: allocs: {1}; reuses: {2}; releases: {3}\n", type.ToString(), pool.allocations, pool.reuses, pool.releases );
            }
        }
        Debug.Log( builder.ToString() );
    }
}
