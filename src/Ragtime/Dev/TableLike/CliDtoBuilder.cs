/*
 * Generates CLI DTO classes and their COM interop counterparts for a table-like entity. Setting
 * Entity also fills Fields, keeping only non-internal fields, and TableParts from that entity. The
 * COM names fall back to values derived from Entity.FullName unless set explicitly. RunCs writes a
 * partial DTO class that implements the COM interface and nests DTOs for all children. RunCom
 * writes the COM interface and an empty co-class that derives from the DTO.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Ragtime.Metadata;

namespace Ragtime.Dev.TableLike
{
    public class CliDtoBuilder<DevObject> : Dev.CliBuilder<DevObject> where DevObject : Dev.DevObject
    {
        private ITableLike _Entity;
        public ITableLike Entity
        {
            get => _Entity;
            // Entity must be set before the other members are used; setting it replaces any Fields
            // or TableParts assigned earlier.
            set
            {
                _Entity = value;
                Fields = value.Fields;
                TableParts = value.Children.OfType<Ragtime.Metadata.TablePart>();
            }
        }

        private string _ComInterfaceName;
        public string ComInterfaceName
        {
            // The default is "I_" plus the flattened full name, the same form the table-part
            // members below use to refer to child interfaces.
            get => _ComInterfaceName ?? ("I_" + ComFlatten(Entity.FullName));
            set => _ComInterfaceName = value;
        }

        public string ComInterfaceFullName => ComNamespaceName + "." + ComInterfaceName;

        private string _CoClassName;
        public string CoClassName
        {
            // The empty-string fallback applies only if ComFlatten returns null.
            get => _CoClassName ?? ComFlatten(Entity.FullName) ?? "";
            set => _CoClassName = value;
        }

        private string _ProgId;
        public string ProgId
        {
            get => _ProgId ?? GetProgId(Entity.FullName);
            set => _ProgId = value;
        }

        private FieldBase[] _Fields = new FieldBase[0];
        public IEnumerable<FieldBase> Fields
        {
            get => _Fields;
            // Internal fields are dropped at assignment and the rest are copied into an array, so
            // later reads never see internal fields.
            set => _Fields = value.Where(_=>!_.Internal).ToArray();
        }

        public IEnumerable<Ragtime.Metadata.TablePart> TableParts { get; set; }

        public CliDtoBuilder(Dev.CliBuilder<DevObject> owner) : base(owner) {}

        public void RunCs()
        {
            BlankLine(1);
            XmlDoc(Entity.Doc);
            using (WriteBlock($"public partial class {Entity.Name}: {ComInterfaceFullName}", " {", "}"))
            {
                if (Fields != null)
                    foreach (var f in Fields) CsField(f);
                if (TableParts != null)
                    foreach (var tp in TableParts) CsField(tp);
                foreach (var e in Entity.Children)
                {
                    var builder = new CliDtoBuilder<DevObject>(this) { Entity = e };
                    // Each child builder works out its own default names from the child's
                    // FullName; explicit names set on this builder are not passed on.
                    builder.RunCs();
                }
            }
        }

        public void RunCom()
        {
            BlankLine(1);
            XmlDoc(Entity.Doc);
            ComInterfaceAttributes(ComInterfaceName);
            using (WriteBlock($"public partial interface {ComInterfaceName}", " {", "}"))
            {
                if (Fields != null)
                    foreach (var field in Fields) ComInterfaceField(field);
                if (TableParts != null)
                    foreach (var tp in TableParts) ComInterfaceField(tp);
            }

            BlankLine(1);
            CoClassAttributes(CoClassName, ProgId);
            // The body is empty because the co-class inherits every member from the DTO class,
            // which already implements the interface.
            using (WriteBlock($"public partial class {CoClassName}: {Entity.FullName}, {ComInterfaceName}", " {", "}")) { }
        }

        private void CsField(FieldBase field)
        {
            var csType = GetTypeName(field.ValueType);
            var comType = GetComTypeName(field.ValueType);
            BlankLine(1);
            XmlDoc(field.Doc);
            WriteLine($"public {csType} {field.Name} {{ get; set; }}");
            if (field.IsPresentable)
            {
                var type = field.ValueType.IsArray ? "string[]" : "string";
                // A presentable field gets a companion {ColName}Presentation property, typed
                // string[] for array values and string otherwise; the interface declares the same
                // property.
                WriteLine($"public {type} {field.ColName}Presentation {{ get; set; }}");
            }
            // If the COM type name differs, the public property cannot satisfy the interface
            // member. An explicit implementation is written instead, converting with Cs2Com on get
            // and Com2Cs on set.
            if (comType != csType)
                WriteLine(
                    $"{comType} {ComInterfaceFullName}.{field.Name} {{ get => {Cs2Com(field.Name, field.ValueType, false)}; set => {field.Name} = {Com2Cs("value", field.ValueType, false)}; }}");
        }

        private void CsField(Ragtime.Metadata.TablePart tablePart)
        {
            BlankLine(1);
            XmlDoc(tablePart.Doc);
            WriteLine($"public {tablePart.Name}[] {tablePart.NamePlural} {{ get; set; }}");
            // The public property is typed as an array of nested DTO classes, while the interface
            // expects an array of interfaces. This interface member is therefore implemented
            // explicitly as its own auto-property.
            WriteLine(
                $"{ComNamespaceName}.I_{ComFlatten(tablePart.FullName)}[] {ComNamespaceName}.{ComInterfaceName}.{tablePart.NamePlural} {{ get; set; }}");
        }

        private void ComInterfaceField(FieldBase field)
        {
            var comType = GetComTypeName(field.ValueType);
            BlankLine(1);
            XmlDoc(field.Doc);
            WriteLine($"{comType} {field.Name} {{ get; set; }}");
            if (field.IsPresentable)
            {
                var type = field.ValueType.IsArray ? "string[]" : "string";
                WriteLine($"{type} {field.ColName}Presentation {{ get; set; }}");
            }
        }

        private void ComInterfaceField(Ragtime.Metadata.TablePart tablePart)
        {
            BlankLine(1);
            XmlDoc(tablePart.Doc);
            WriteLine($"I_{ComFlatten(tablePart.FullName)}[] {tablePart.NamePlural} {{ get; set; }}");
        }
    }
}
