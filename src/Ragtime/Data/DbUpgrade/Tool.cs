/*
 * Base class and factory for the schema tools: it maps a metadata type name to a closed generic
 * tool type, creates it by reflection, and supplies the shared helpers the tools use. GetMetadata
 * recovers a tool's metadata from attributes on the entity type, decompressing and parsing the
 * stored XML and then walking to the item by path. Each tool holds its own DataDefinition bound to
 * the provider current when it is built.
 */
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Data.DbUpgrade;
using Ragtime.Metadata;
using Ragtime.Unit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static Ragtime.Utils;

namespace Ragtime.Data.DbUpgrade
{
    public abstract class Tool
    {
        protected Provider Provider => Database.Current.Provider;
        /// <summary>
        /// Built when the tool is constructed, so a tool uses the provider that was current at that
        /// moment.
        /// </summary>
        protected readonly DataDefinition DD = new DataDefinition(Database.Current.Provider);

        public static ITool Create(Assembly assembly, Ragtime.Unit.MetadataObject @object)
        {
            // An object without an entity type name has nothing to manage and yields null.
            if (@object.EntityTypeName != null)
                return Create(assembly.GetType(@object.EntityTypeName, true), @object.MetadataTypeName);
            else
                return null;
        }

        public static ITool Create(IMetadataObject @object)
            => Create(Cataloque.GetType(@object.Id, true), @object.MetadataTypeName);

        /// <summary>
        /// Register kinds add a second type argument from a nested type: "AccReg" closes
        /// AccRegTool&lt;R, R.TotalsRecord&gt;, "HistoryReg" closes HistoryRegTool&lt;R,
        /// R.Last&gt;.
        /// </summary>
        public static ITool Create(Type recordType, string typeName)
        {
            Type openedT = null;
            var parms = new List<Type> { recordType };

            switch (typeName)
            {
                case "AccReg":
                    openedT = typeof(AccRegTool<,>);
                    parms.Add(recordType.GetNestedType("TotalsRecord"));
                    break;

                case "HistoryReg":
                    openedT = typeof(HistoryRegTool<,>);
                    parms.Add(recordType.GetNestedType("Last"));
                    break;

                case "DataClass":
                    openedT = typeof(DataClassTool<>);
                    break;

                case "Enum":
                    openedT = typeof(EnumTool<>);
                    break;

                case "InfoReg":
                    openedT = typeof(InfoRegTool<>);

                    break;

                case "RefObject":
                    openedT = typeof(RefObjectTool<>);
                    break;

                case "Trait":
                    openedT = typeof(TraitTool<>);
                    break;

                case "TablePart":
                    openedT = typeof(TablePartTool<>);
                    break;

                case "EntityCloud":
                case "Report":
                case "DataPort":
                case "Metametadata":
                case "Config":
                case "RmXQuery":
                case "RmRefBook":
                case "RmPd":
                case "CrossFilterDashboard":
                    // These kinds are known but have no tables to manage, so they fall through
                    // with openedT null and the method returns null.
                    break;

                default:
                    // Any name not listed is rejected rather than ignored.
                    throw new OperationError("45B692CB5294", $"Неизвестный тип объекта метаданных: {typeName}");
            }

            if (openedT != null)
                return System.Activator.CreateInstance(openedT.MakeGenericType(parms.ToArray())) as ITool;
            else
                return null;
        }

        public static ITool CreateTablePartTool(Type metadataObjectEntityType, string tablePartName)
        {
            // Table parts are nested types of the owner's entity type, found by name.
            var tablePartType = metadataObjectEntityType.GetNestedType(tablePartName);
            OperationError.ThrowIf(tablePartType == null, "4A942D5D50B4", () => $"Неверное имя табличной части: {metadataObjectEntityType.FullName}.{tablePartName}");

            var type = typeof(TablePartTool<>).MakeGenericType(new[] { tablePartType });
            return System.Activator.CreateInstance(type) as ITool;
        }

        public T GetMetadata<T>(Type entityType) where T : class
        {
            // The entity type carries the item attribute; the metadata itself is stored on the
            // type named by its ObjectType.
            var mia = entityType.GetCustomAttributes(false).OfType<MetadataItemAttribute>().FirstOrDefault();
            OperationError.ThrowIf(mia == null, "77DACDCE7FFC", "Атрибут MetadataItemAttribute не найден. Тип: " + entityType.FullName);

            var ma = mia.ObjectType.GetCustomAttributes(false).OfType<MetadataAttribute>().FirstOrDefault();
            OperationError.ThrowIf(ma == null, "97DC747559E4", "Атрибут MetadataAttribute не найден. Тип: " + mia.ObjectType.FullName);

            T result;
            // The attribute's value is compressed XML of the whole metadata object.
            var mobj = Factory.LoadFromXmlBytes<IMetadataObject>(Factory.Decompress(ma.Value), null, true);
            var path = mia.Path ?? "";

            // Some steps give the object's caption as the path of the object itself: its id tells.
            if (path == "" || mobj.Id == mia.Id)
                result = mobj as T;
            else
                result = mobj.GetItem(path) as T;

            // Fails when the path does not lead to an item of type T, as well as when the root is
            // of another type.
            OperationError.ThrowIf(result == null, "B08824416E54", $"Метаданные {typeof(T).FullName} не найдены. Тип: " + entityType.FullName);

            return result;
        }

    } // Tool

} // namespace Ragtime.Data.DbUpgrade
