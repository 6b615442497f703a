namespace Ragtime.Data.Hierarchy {


using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using Ragtime.DataService;


/// <summary>
/// Сервис для работы с иерархическими данными
/// </summary>
[DataService.Service("Ragtime.Hierarchy.Service")]
public static class Service
  {

    /// <summary>
    /// Upper limit on tree depth.
    /// </summary>
    public const int MAX_DEPTH = 20;


    /// <summary>
    /// Получить в памяти дерево объектов, соответствующих результирующему запросу 
    /// </summary>
    /// <param name="id">
    /// Уникальный идентификатор дерева в памяти (нужно быть уверенным, что объекты по этому Id всегда одни и те же)
    /// </param>
    /// <param name="getTable">
    /// Функция, возвращающая таблицу
    /// </param>
    /// <param name="rootRef">
    /// Ссылка на корневой узел. Если не указан, корневой узел считается таковым, если ParentRef равен Guid.Empty
    /// </param>
    /// <param name="childRefs">
    /// Ссылки на детей (указываются, когда деревья подгружаются строка за строкой)
    /// </param>
    public static Tree GetTree(
      Guid id,
      Func<IQueryable<IHasHierarchy>> getTable,
      Guid? rootRef = null,
      Guid[] childRefs = null)
    {
      var hierarchy = GetHierarchy(id, getTable);

      return new Tree(hierarchy, rootRef ?? Guid.Empty, childRefs);
    }


    /// <summary>
    /// Забыть данные о дереве из памяти.
    /// Может понадобиться перезапустить сервис приложений, чтобы пересоздались обработчики событий
    /// после удаления информации из памяти.
    /// </summary>
    public static void Forget(Guid typeId)
    {
      // Clears the cached tree; the per-id lock object stays.
      MemoryCache.Remove(Key(typeId));
    }


    public static void Update(Guid id, Guid itemRef, Guid parentRef, bool isFolder, bool canHaveChildren)
    {
      lock (GetLock(id))
      {
        var key = Key(id);

        // Edits a copy of the cached dictionary under the per-id lock, so trees built from the
        // previous dictionary are left untouched; the item always gets the new values.
        var items = MemoryCache.Get<IDictionary<Guid, TreeItem>>(key);
        if (items != null)
        {
          items = new Dictionary<Guid, TreeItem>(items);

          var item = new TreeItem()
          {
            ParentRef = parentRef,
            IsFolder = isFolder,
            CanHaveChildren = canHaveChildren,
          };

          items[itemRef] = item;
        }

        // Re-storing restarts the sliding expiration; if nothing was cached, null is stored and
        // GetHierarchy later reloads from the table.
        MemoryCache.Set(key, e =>
        {
          e.Value = items;

          e.SlidingExpiration = TimeSpan.FromMinutes(15);
        });
      }
    }


    private static IReadOnlyDictionary<Guid, TreeItem> GetHierarchy(Guid id, Func<IQueryable<IHasHierarchy>> getTable)
    {
      // The lock stops concurrent callers with the same id from loading the table twice.
      lock (GetLock(id))
      {
        var key = Key(id);
        
        var result = MemoryCache.Get<IReadOnlyDictionary<Guid, TreeItem>>(key);
        if (result == null)
        {
          var q = getTable();

          var res = q
            .Select(_ => new { _.Ref, _.ParentRef, _.IsFolder, _.CanHaveChildren });

          // Ref must be unique in the query, otherwise ToDictionary throws.
          result = res.ToDictionary(
            (a) => a.Ref,
            (a) => new TreeItem() { ParentRef = a.ParentRef, IsFolder = a.IsFolder, CanHaveChildren = a.CanHaveChildren });

          // The entry is evicted after 15 minutes without access.
          MemoryCache.Set(key, e =>
          {
            e.Value = result;
            e.SlidingExpiration = TimeSpan.FromMinutes(15);
          });
        }

        return result;
      }
    }


    private static ConcurrentDictionary<Guid, object> _Locks = new ConcurrentDictionary<Guid, object>();


    private static object GetLock(Guid id)
    {
      // Holding one lock object per id means unrelated trees do not block each other.
      return _Locks.GetOrAdd(id, new object());
    }


    private static string Key(Guid id)
    {
      return $"8BADD3F5166A:{id}";
    }


    [Method]
    static void GetTreeSize(Call call)
    {
      var typeId = call.GetParam<Guid>("typeId");

      var size = 0;

      if (IsHierarchical(typeId))
      {
        var roots = call.GetParam<Guid[]>("roots");

        var tree = GetTree(
          typeId,
          () => RefObject.Data.Table<IHasHierarchy>(typeId));

        size = GetSize(tree, roots);
      }

      call.SetResult(size);
    }


    [Method]
    static void GetAllTreeNodes(Call call)
    {
      var typeId = call.GetParam<Guid>("typeId");

      var result = new Guid[0];

      if (IsHierarchical(typeId))
      {
        var roots = call.GetParam<Guid[]>("roots");

        var tree = GetTree(
          typeId,
          () => RefObject.Data.Table<IHasHierarchy>(typeId));

        result = GetAllTreeNodes(tree, roots).ToArray();
      }

      call.SetResult(result);
    }


    [Method]
    static void HasChildren(Call call)
    {
      var typeId = call.GetParam<Guid>("typeId");

      var hasChildren = false;

      if (IsHierarchical(typeId))
      {
        var refs = call.GetParam<Guid[]>("refs");

        var tree = GetTree(
          typeId,
          () => RefObject.Data.Table<IHasHierarchy>(typeId));

        // True if at least one of the given refs has children; an empty array gives false.
        hasChildren = refs.Any(a => tree.HasChildren(a));
      }

      call.SetResult(hasChildren);
    }


    private static bool IsHierarchical(Guid typeId)
    {
      // Types that are unknown or do not implement IHierarchical count as flat.
      return (Metadata.Cataloque.GetTableLike(typeId)  is Metadata.IHierarchical h)
        ? h.Hierarchical
        : false;
    }


    internal static int GetSize(Tree tree, Guid[] roots)
    {
      // Counts each root plus all its descendants recursively; two roots, one with three children
      // and no deeper levels, give 2 + 3 = 5.
      var size = roots.Length;
      foreach (var r in roots)
        size += GetSize(tree, tree.GetChildren(r));

      return size;
    }


    internal static List<Guid> GetAllTreeNodes(Tree tree, Guid[] roots)
    {
      // Roots come first, then each root's subtree depth-first; a node reachable from two given
      // roots is listed twice.
      var nodes = new List<Guid>(roots);
      foreach (var r in roots)
        nodes.AddRange(GetAllTreeNodes(tree, tree.GetChildren(r)));

      return nodes;
    }


  }
}
