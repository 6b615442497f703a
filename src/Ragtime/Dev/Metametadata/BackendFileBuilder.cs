/*
 * Generates C# DTO source for the metadata model. Inside the namespace Ragtime.Metadata.Dto it
 * writes a partial class for each type in the owner's Types set, then an enum for each enum type
 * met while naming property types. Item picks the DataMember properties of a type, and Property
 * writes each one as an auto-property whose type text comes from GetTypeName. GetTypeName records
 * enums in _Enums as it goes, so every class must be written before the enum loop runs. _Enums
 * exists only while Run executes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Ragtime;
using Ragtime.Metadata;

namespace Ragtime.Dev.Metametadata
{
    class BackendFileBuilder : BackendBuilder<DevObject>
    {
        /// <summary>
        /// Collects the enum types that GetTypeName meets while classes are written. It is non-null
        /// only inside Run, so GetTypeName must only be reached from there.
        /// </summary>
        HashSet<Type> _Enums;

        public BackendFileBuilder(DevObject devObject)
          : base(devObject)
        {
        }

        public override void Run()
        {
            Preamble();
            using (WriteBlock($@"namespace Ragtime.Metadata.Dto", " {", "}"))
            {
                WriteLine($@"using System;");
                _Enums = new HashSet<Type>();
                foreach (var i in _.Types)
                    Item(i);
                foreach (var i in _Enums)
                    Enum(i);
                _Enums = null;
            }
        }

        void Item(Type type)
        {
            BlankLine();
            // A base clause is written only when the base type is itself generated; any other base
            // is dropped and the class stands alone.
            var basePart = _.Types.Contains(type.BaseType) ? ": " + type.BaseType.Name : "";

            var flags = BindingFlags.Public | BindingFlags.Instance;
            // Holds the names of the base type's public instance properties, so properties that a
            // generated base already declares are not written again on the derived class.
            var baseProperties = basePart == "" ? new HashSet<string>() : new HashSet<string>(type.BaseType?.GetProperties(flags).Select(b => b.Name) ?? Array.Empty<string>());

            GeneratedCodeAttribute();
            using (WriteBlock($@"public partial class {type.Name}{basePart}", " {", "}"))
            {
                // Only DataMember properties declared on this type and not on a generated base
                // are written, so inherited members are not repeated.
                var properties = type.GetProperties(flags)
                  .Where(b => b.GetCustomAttributes(false).OfType<DataMemberAttribute>().Any())
                  .Where(b => basePart == "" || b.DeclaringType == type)
                  .Where(b => !baseProperties.Contains(b.Name));

                foreach (var p in properties)
                    Property(p);
            }
        }

        void Property(System.Reflection.PropertyInfo property)
        {
            WriteLine($@"public {GetTypeName(property.PropertyType)} {property.Name} {{ get; set; }}");
        }

        void Enum(Type type)
        {
            BlankLine();
            GeneratedCodeAttribute();
            using (WriteBlock($@"public enum {type.Name}", " {", "}"))
            {
                // Each member is written with the @ prefix so names that are C# keywords stay
                // valid, and its value is cast to int.
                foreach (var value in type.GetEnumValues())
                    WriteLine($@"@{value} = {(int)value},");
            }
        }

        string GetTypeName(Type type)
        {
            Type elementType = null;
            // Arrays and Collection subclasses both become element[]. For a Collection, the
            // element type is the first generic argument of its base type. The call recurses, so
            // an array of arrays yields X[][].
            if (type.IsArray)
                elementType = type.GetElementType();
            else if (typeof(Collection).IsAssignableFrom(type))
                elementType = type.BaseType.GetGenericArguments()[0];

            if (elementType != null)
                return GetTypeName(elementType) + "[]";

            var name = FriendlyTypeName.GetBrief(type);

            // Generated types and enums are referenced by their last name segment because they sit
            // in the generated namespace; other types keep the brief name that FriendlyTypeName
            // gives.
            if (_.Types.Contains(type))
                name = name.Split('.').Last();
            else if (type.IsEnum)
            {
                _Enums.Add(type);
                name = name.Split('.').Last();
            }
            return name;
        }
    }
}
