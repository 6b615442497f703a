using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Ragtime;
using Ragtime.Metadata;

namespace Ragtime.Dev.CodeInfo
{
    [DebuggerDisplay("{Comment}: {Type}")]
    public class Field
    {
        /// <summary>
        /// Идентификатор.
        /// </summary>
        public Guid Id;
        /// <summary>
        /// Комментаий.
        /// </summary>
        public string Comment;
        /// <summary>
        /// Тип значения в исходном коде. 
        /// </summary>
        public string Type;
        /// <summary>
        /// Полный  тип объекта, на который ссылается поле.
        /// </summary>
        public string RefToType;
        public string LinkToType;
        public string VirtualPath;
        public string VirtualPathSource;
        public FieldUi Ui;
    }

    [DebuggerDisplay("{Caption}")]
    public class FieldUi
    {
        /// <summary>
        /// Только для чтения.
        /// </summary>
        public bool ReadOnly;
        /// <summary>
        /// Заголовок.
        /// </summary>
        public string Caption;
        /// <summary>
        /// Описание.
        /// </summary>
        public string Description;
        /// <summary>
        /// Формат.
        /// </summary>
        public Ragtime.Metadata.Format Format;
        /// <summary>
        /// Точность.
        /// </summary>
        public int? Precision;
        /// <summary>
        /// Скрывать.
        /// </summary>
        public FieldHide Hidden;
    }

    [DebuggerDisplay("{ObjectLocation.FullName}:{ItemPath}")]
    public class Metadata
    {
        /// <summary>
        /// Идентификатор.
        /// </summary>
        public Guid ItemId;
        /// <summary>
        /// Путь к элементу.
        /// </summary>
        public string ItemPath;
        /// <summary>
        /// Местоположение.
        /// </summary>
        public MetadataLocation ObjectLocation;
    }

    [DebuggerDisplay("{FullName}")]
    public class MetadataLocation
    {
        /// <summary>
        /// Полное имя, можно для поиска.
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Имя типа метаданных.
        /// </summary>
        public string EntityTypeName { get; set; }
        /// <summary>
        /// Файл.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Компонент.
        /// </summary>
        public string UnitName { get; set; }
    }

    [DebuggerDisplay("{Name}")]
    public class Method
    {
        /// <summary>
        /// Специальный признак.
        /// </summary>
        public string Tag;
        /// <summary>
        /// Наименование.
        /// </summary>
        public string Name;
        /// <summary>
        /// Тип возвращаемого значения.
        /// </summary>
        public string ReturnType;
        /// <summary>
        /// Параметры.
        /// </summary>
        public Parameter[] Parameters;
    }

    [DebuggerDisplay("{Name}")]
    public class Parameter
    {
        /// <summary>
        /// Тип
        /// </summary>
        public string Type;
        /// <summary>
        /// Наименование.
        /// </summary>
        public string Name;
    }

    public class Root
    {
        /// <summary>
        /// Типы объектов.
        /// </summary>
        public Dictionary<string, Type> Types;
        /// <summary>
        /// Поля и свойства-константы.
        /// </summary>
        public Field[] Fields;
        /// <summary>
        /// Сборка -> итоговое имя
        /// </summary>
        public Dictionary<string, string> Aliases;
        /// <summary>
        /// Методы типов.
        /// </summary>
        public Method[] Methods;
    }

    [DebuggerDisplay("{Name}")]
    public class Type
    {
        /// <summary>
        /// Наименование типа.
        /// </summary>
        public string Name;
        /// <summary>
        /// Внутреннее наименование.
        /// </summary>
        public string InternalName;
        /// <summary>
        /// Базовый тип.
        /// </summary>
        public Type Base;
        /// <summary>
        /// Аргументы типа.
        /// </summary>
        public Type[] Arguments;
        /// <summary>
        /// Если массив, то его элемент.
        /// </summary>
        public Type Element;
        /// <summary>
        /// Метаданные.
        /// </summary>
        public Metadata Metadata;
    }

    internal class TypeBuilder
    {
        public readonly IProject Project;

        public TypeBuilder(IProject project) => Project = project;

        public Type Run(ITypeSymbol symbol) => Run(symbol, false);

        private Type Run(ITypeSymbol symbol, bool nested)
        {
            if (symbol == null) return null;
            if (nested && (GetInternalName(symbol) == "System.Object" || GetInternalName(symbol) == "System.Array")) return null;

            // Results are cached per project by full display name, so recursive references to a
            // type already being built reuse the cached entry.
            return Project.Cached("TypeBuilder", GetFullName(symbol), () => {
                var result = new Type();
                result.Name = symbol.ToString();
                result.InternalName = GetInternalName(symbol);
                switch (result.InternalName)
                {
                    case "System.Object":
                    // Object and Array are dropped only as base, argument or element types;
                    // requested directly they are still built.
                    case "System.Array": /* нет смысла создавать типы для простейших, это базовые классы, их сохранять не нужно */
                        if (nested) return null;
                        break;
                }
                result.Base = Run(symbol.BaseType, true);
                if (symbol is INamedTypeSymbol named && named.IsGenericType)
                    result.Arguments = named.TypeArguments.Select(t => Run(t, true)).ToArray();
                if (symbol is IArrayTypeSymbol array)
                    result.Element = Run(array.ElementType, true);
                result.Metadata = BuildMetadata(symbol);
                return result;
            });
        }

        private Metadata BuildMetadata(ITypeSymbol symbol)
        {
            if (symbol == null) return null;
            var aMetadata = symbol.GetAttributes().FirstOrDefault(b => b.AttributeClass.ToString() == typeof(MetadataItemAttribute).FullName);
            if (aMetadata == null) return null;
            // Constructor argument order for the metadata attribute is fixed: 0 is the type
            // holding the location attribute, 1 the id, 2 the item path.
            var id = (string)aMetadata.ConstructorArguments[1].Value;
            return new Metadata()
            {
                ObjectLocation = BuildLocation(aMetadata),
                ItemId = id.IsNullOrEmpty() ? Guid.Empty : new Guid(id),
                ItemPath = (string)aMetadata.ConstructorArguments[2].Value
            };
        }

        private MetadataLocation BuildLocation(AttributeData aItem)
        {
            /* Берём класс, в котором описан метод, и в нём ищем аннотацию MetadataLocation. */
            var symbol = (ITypeSymbol)aItem.ConstructorArguments[0].Value;
            // An error type means the referenced class did not resolve during compilation, so its
            // attributes cannot be read.
            OperationError.ThrowIf(symbol is IErrorTypeSymbol, "72EF651ABFCB", () => "Проблема с типом: " + symbol);
            var aClass = symbol.GetAttributes().FirstOrDefault(b => b.AttributeClass.ToString() == typeof(MetadataLocationAttribute).FullName);
            OperationError.ThrowIf(aClass == null, "FEAB0715AE2F", () => "Атрибут не найден: MetadataLocationAttribute. Тип: " + symbol);
            return new MetadataLocation()
            {
                UnitName = (string)aClass.ConstructorArguments[0].Value,
                FullName = (string)aClass.ConstructorArguments[1].Value,
                EntityTypeName = (string)aClass.ConstructorArguments[2].Value,
                FileName = (string)aClass.ConstructorArguments[3].Value
            };
        }

        private string GetFullName(ISymbol t)
        {
            return t.ToDisplayString(new SymbolDisplayFormat(
                typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
                genericsOptions: SymbolDisplayGenericsOptions.IncludeTypeParameters));
        }

        private string GetInternalName(ISymbol t)
        {
            // Top-level types and symbols without a container use the plain qualified display
            // name.
            if (IsRootNamespace(t) || t.ContainingSymbol == null)
                return GetFullName(t);

            // MetadataName keeps the generic arity suffix, for example List`1, matching
            // reflection-style names.
            var b = new StringBuilder(t.MetadataName);
            var start = t;
            t = t.ContainingSymbol;

            for (; !IsRootNamespace(t); t = t.ContainingSymbol)
            {
                // Nested types are joined with '+' and namespaces with '.', so Outer.Inner in
                // namespace A.B becomes A.B.Outer+Inner.
                if (t is ITypeSymbol && start is ITypeSymbol)
                    b.Insert(0, '+');
                else
                    b.Insert(0, '.');
                b.Insert(0, t.OriginalDefinition.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat));
            }
            return b.ToString();
        }

        private static bool IsRootNamespace(ISymbol symbol)
        {
            return symbol is INamespaceSymbol t && t.IsGlobalNamespace;
        }
    }
}
