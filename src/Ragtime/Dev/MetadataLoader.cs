/*
 * Loads metadata objects by location and caches them by full name in a static dictionary that all
 * loaders share. DoLoad tries three sources in turn: the entity type in the unit's assembly, then
 * the metadata file, then the compressed metadata stored in a MetadataAttribute on the type in the
 * Roslyn compilation. It throws if all three fail.
 */
using Ragtime.Metadata;
using System.Collections.Concurrent;
using Ragtime.Dev.CodeInfo;
using Microsoft.CodeAnalysis;
using System.Reflection;
using System.Linq;
using System.IO;

namespace Ragtime.Dev
{
  public class MetadataLoader
  {
    private readonly IProject Project;
    public MetadataLoader(IProject project) => Project = project;
    /// <summary>
    /// The cache key is FullName alone, so later calls with a different unit or file get the first
    /// cached result. Under concurrent calls ConcurrentDictionary may run DoLoad more than once,
    /// but it keeps only one value.
    /// </summary>
    public IMetadataObject Load(MetadataLocation location) => _Loaded.GetOrAdd(location.FullName, key => DoLoad(location));
    public IMetadataObject Load(IMetadataObjectBase stub) => Load(new MetadataLocation
    {
      UnitName = Project.UnitName,
      FullName = stub.FullName,
      EntityTypeName = stub.EntityTypeName,
      FileName = stub.FileName,
    });
    private IMetadataObject DoLoad(MetadataLocation location)
    {
      if(Project.Assembly != null)
      { //Нормальный процесс - работа с уже существующей сборкой
        // The assembly is loaded by the location's unit name, not taken from Project.Assembly.
        // That property only decides whether this path is tried.
        var assembly = Assembly.Load(location.UnitName);
        var entityType = assembly.GetType(location.EntityTypeName);
        if(entityType != null)
          return Cataloque.Initialize(entityType) as IMetadataObject;
      }
      if(location.FileName != null && File.Exists(location.FileName))
      { //Загрузка метаданных из файла
        var metadata = Factory.LoadFromFile<IMetadataObject>(location.FileName, null,  true);
        Cataloque.Initialize(null, metadata);
        return metadata;
      }
      if(Project.Compilation is null == false)
      { //Загрузка метаданных из атрибута типа в компиляции
        var data = Project.Compilation.GetTypeByMetadataName(location.EntityTypeName);
        if(data is null == false)
        {
          var attribute = data.GetAttributes().FirstOrDefault(b => b.AttributeClass.ToString() == typeof(MetadataAttribute).FullName);
          if(attribute is null == false)
          {
            // The attribute's first constructor argument holds the compressed XML, which is
            // decompressed before parsing.
            var compressed = (string)attribute.ConstructorArguments[0].Value;
            var metadata = Factory.LoadFromXmlBytes<IMetadataObject>(Factory.Decompress(compressed), null, true);
            Cataloque.Initialize(null, metadata);
            return metadata;
          }
        }
      }
      throw new OperationError("374689CB9F93", $"Не удалось загрузить метаданные: {location.FullName}");
    }
    private static ConcurrentDictionary<string, IMetadataObject> _Loaded = new ConcurrentDictionary<string, IMetadataObject>();
  }
}
