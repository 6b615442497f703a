/*
 * Writes a TypeScript interface named Dto for an entity: a JSDoc line, an optional extends clause
 * naming the base entity's Dto through an import symbol, then one optional property per
 * non-internal field and table part. Setting Entity fills Fields, TableParts and Base, and Run
 * reads them, so Entity must be set before the text is produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime.Dev.ViewModel
{
    public class DtoBuilder<T> : TsBuilder<T> where T : DevObject
    {
        public string Base;

        public DtoBuilder(TsBuilder<T> owner) : base(owner) { }

        public ITableLike Entity
        {
            set
            {
                Fields = value.Fields;
                TableParts = value.Children.OfType<Ragtime.Metadata.TablePart>();
                // Base holds a symbol marker, not a name; it becomes the symbol's value when the
                // template's symbols are replaced.
                if (value.Base != null)
                    Base = Symbol(new ImportSymbol(value.Base.FullName, "Dto"));
            }
        }

        /// <summary>
        /// Описания полей.
        /// </summary>
        public IEnumerable<FieldBase> Fields
        {
            get => _Fields;
            // Internal fields are dropped here once, so Run never sees them.
            set => _Fields = value.Where(b => !b.Internal).ToArray();
        }
        private FieldBase[] _Fields = new FieldBase[0];

        /// <summary>
        /// Табличные части.
        /// </summary>
        public IEnumerable<Ragtime.Metadata.TablePart> TableParts { get; set; }

        public override void Run()
        {
            BlankLine(1);
            JsDoc("Dto-запись");
            // RBrace writes the closing brace when the scope is disposed, after the body at one
            // deeper indent.
            using (WriteScope(Declaration, RBrace))
            {
                if (Fields != null)
                    foreach (var field in Fields)
                        Field(field);
                if (TableParts != null)
                    foreach (Ragtime.Metadata.TablePart tablePart in TableParts)
                        Field(tablePart);
            }
        }

        void Declaration()
        {
            Write($"export interface Dto ");
            if (Base != null)
                Write($"extends {Base} ");
            WriteLine($"{{");
        }

        void Field(FieldBase field)
        {
            JsDoc(field.Doc);
            WriteLine($"{field.Name}?: {GetTypeName(field.ValueType)};");
            if (field.IsPresentable)
            {
                // A presentable field also gets a text property, ColName plus Presentation, typed
                // string[] for array values.
                var presentationType = field.ValueType.IsArray ? "string[]" : "string";
                WriteLine($"{field.ColName}Presentation?: {presentationType};");
            }
        }

        void Field(Ragtime.Metadata.TablePart tablePart)
        {
            // Internal table parts are skipped here, since the TableParts setter does not filter
            // them.
            if (!tablePart.Internal)
            {
                JsDoc(tablePart.Doc);
                WriteLine($"{tablePart.NamePlural}?: {tablePart.Name}.Dto[];");
            }
        }
    }
}
