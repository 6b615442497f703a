/*
 * Provides a process-wide registry keyed by type, where each type holds either one service stored
 * by Set or a list built by Add. The first Set or Add for a type fixes its kind, and a later call
 * of the other kind throws OperationError. Get reads a single service, while GetList returns the
 * list or wraps a single service in a one-element array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Ragtime
  {
  public static class Services
    {
    public static T Get<T>(bool throwException = true)
      {
      if(_Items.TryGetValue(typeof(T), out var item))
        return GetSingle<T>(item);

      if(throwException)
        throw new OperationError("{E9B1C1F6CBBE", "Service not found: " + typeof(T).FullName);

      // With throwException false, a missing service yields default, which is null for reference
      // types.
      return default;
      }

    public static IReadOnlyList<T> GetList<T>()
      {
      if(_Items.TryGetValue(typeof(T), out var item))
        return GetList<T>(item);

      // An unregistered type gives an empty list, not an error.
      return Array.Empty<T>();
      }

    private static T GetSingle<T>(Item item)
      {
      OperationError.ThrowIf(item.Type == ServiceType.List, "6433672E49D7", "Get<" + typeof(T).FullName + ">() called, GetList() expected");
      return ((Item<T>) item).SingleValue;
      }

    private static IReadOnlyList<T> GetList<T>(Item item)
      {
      if(item.Type == ServiceType.List)
        return ((Item<T>) item).ListValue;
      else
        return new [] { ((Item<T>) item).SingleValue };
      }

    public static void Set<T>(T value)
      {
      // GetOrAdd returns the stored Item, so concurrent first calls end up sharing one entry.
      var item = _Items.GetOrAdd(typeof(T), _ => new Item<T> {
        Type = ServiceType.Single
        });

      OperationError.ThrowIf(item.Type != ServiceType.Single, "3A7F105A10B1", "Service for " + typeof(T).FullName + ": Set() called, Add() expected ");

      ((Item<T>) item).SingleValue = value;
      }

    public static void Add<T>(T value)
      {
      var item = _Items.GetOrAdd(typeof(T), _ => new Item<T> {
        Type = ServiceType.List,
        ListValue = new()
        });

      OperationError.ThrowIf(item.Type != ServiceType.List, "425312C772ED", "Service for " + typeof(T).FullName + ": Add() called, Set() expected ");

      ((Item<T>) item).ListValue.Add(value);
      }

    private enum ServiceType { Single, List }

    private abstract class Item
      {
      public ServiceType Type;
      }

    private class Item<T>: Item
      {
      public T           SingleValue;
      public List<T>     ListValue;
      }

    private static readonly ConcurrentDictionary<Type, Item> _Items = new();
    }
  }
