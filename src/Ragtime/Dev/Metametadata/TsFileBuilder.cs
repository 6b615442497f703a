/*
 * Generates the TypeScript file for the metadata model. It writes an exported interface for each
 * type in Types, in which every DataMember property is optional, followed by two functions that
 * fetch catalogue items through the data service. GetUnknownTypeName lets the base type mapping
 * name model types by their simple name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Ragtime;
using Ragtime.Metadata;

namespace Ragtime.Dev.Metametadata
{
    class TsFileBuilder : TsBuilder<DevObject>
    {
        public TsFileBuilder(DevObject devObject)
          : base(devObject)
        {
        }

        public override void Run()
        {
            // Aliases is reset to a single entry on each run, so entries from an earlier run do
            // not carry over.
            Aliases.Clear();
            Aliases.Add("Ragtime.Metadata");

            Preamble();
            Header();

            foreach (var i in _.Types)
                Item(i);

            BlankLine();
            WriteLine($@"export function GetItems<T = any>(fullName: string): Promise<T[]> {{ return {Lib.Ragtime.DataService.Call}('Ragtime.Metadata.Cataloque', 'GetItems', {{ fullName }}); }}");
            WriteLine($@"export function GetItem<T>(id: string, throwException: boolean = true): Promise<T> {{ return {Lib.Ragtime.DataService.Call}('Ragtime.Metadata.Cataloque', 'GetItem', {{ id, throwException }}); }}");
        }

        protected override string GetUnknownTypeName(Ragtime.TypeInfo type)
        {
            var t = type.Type;
            // Model types map to their simple name; any other type returns null.
            return _.Types.Contains(t) ? t.Name : null;
        }

        void Item(Type type)
        {
            BlankLine();
            using (WriteBlock($@"export interface {type.Name}", " {", "}"))
            {
                // Inherited properties are included too, because the interfaces are written
                // without extends clauses.
                var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                  .Where(b => b.GetCustomAttributes(false).OfType<DataMemberAttribute>().Any());

                foreach (var p in properties)
                    Property(p);
            }
        }

        void Property(System.Reflection.PropertyInfo property)
        {
            WriteLine($@"{property.Name}?: {GetTypeName(Ragtime.TypeInfo.Create(property.PropertyType))};");
        }
    }
}
