/*
 * Generates TypeScript web code for a table-like entity and its children, recursively. Each part
 * comes from a replaceable factory delegate: Dto, ItemModel, TableViewer, EditGrid and the named
 * forms kept in More. The constructor installs defaults for all of them except ItemForm,
 * FolderForm and TablePartViewer. Entities that are not top level are wrapped in an exported
 * namespace named after the entity.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ragtime.Dev.EditGrid;
using Ragtime.Dev.TableViewer;
using Ragtime.Dev.ViewModel;
using Ragtime.Metadata;

namespace Ragtime.Dev.TableLike
{
    public class WebBuilder<T>: Dev.WebBuilder<T> where T : DevObject
    {
        public readonly ITableLike Entity;
        public Func<ITableLike, string> Namespace;
        public Func<ITableLike, bool> UiMethods;
        /// <summary>
        /// Maps form names to factories; the named properties below only read and write keys here.
        /// Reading a key that was never set, such as ItemForm, throws KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<string, Func<ITableLike, TsBuilder<T>>> More = new Dictionary<string, Func<ITableLike, TsBuilder<T>>>();
        public Func<ITableLike, DtoBuilder<T>> Dto;
        public Func<ITableLike, ItemModelBuilder<T>> ItemModel;

        public Func<ITableLike, TsBuilder<T>> ListForm
        {
            get => More["ListForm"];
            set => More["ListForm"] = value;
        }
        public Func<ITableLike, TsBuilder<T>> LookupForm
        {
            get => More["LookupForm"];
            set => More["LookupForm"] = value;
        }
        public Func<ITableLike, TsBuilder<T>> ItemForm
        {
            get => More["ItemForm"];
            set => More["ItemForm"] = value;
        }
        public Func<ITableLike, TsBuilder<T>> FolderForm
        {
            get => More["FolderForm"];
            set => More["FolderForm"] = value;
        }
        public Func<ITableLike, TsBuilder<T>> TablePartViewer
        {
            get => More["TablePartViewer"];
            set => More["TablePartViewer"] = value;
        }
        public Func<ITableLike, TableViewer.TsBuilder<T>> TableViewer;
        public Func<ITableLike, EditGrid.TsBuilder<T>> EditGrid;

        public WebBuilder(TsBuilder<T> owner, ITableLike data) : base(owner)
        {
            Entity = data;
            // A top-level entity gets null and so no namespace wrapper; any other entity is
            // wrapped in its own Name.
            Namespace = e => IsTopLevel(e) ? null : e.Name;
            UiMethods = e => IsTopLevel(e);
            Dto = e => Helper.NewDtoBuilder<T>(this, e);
            ItemModel = e => Helper.NewItemModelBuilder<T>(this, e);
            TableViewer = e => Helper.NewTableViewerBuilder<T>(this, e);
            EditGrid = e => Helper.NewEditGridBuilder<T>(this, e);
            ListForm = e => Helper.NewListFormBuilder<T>(this, e);
            LookupForm = e => Helper.NewLookupFormBuilder<T>(this, e);
        }


        public override void Run()
        {
            Run(Entity);
        }

        /// <summary>
        /// Requires every entity to be an Item; for anything else the as cast gives null and the
        /// property access throws.
        /// </summary>
        private static bool IsTopLevel(ITableLike entity) => (entity as Item).IsTopLevel;

        private void Run(ITableLike entity)
        {
            // An internal entity is skipped together with all of its children.
            if (entity.Internal) return;
            BlankLine(1);
            var ns = Namespace?.Invoke(entity);
            using (WriteScope(ns != null, () => Write($"export namespace {ns} {{"), RBrace, true))
            {
                BlankLine(1);
                TypeId(entity as IHasId);
                Icon(entity.Ui);
                // Setting a factory to null, or having it return null, skips that part.
                Dto?.Invoke(entity)?.Run();
                ItemModel?.Invoke(entity)?.Run();
                TableViewer?.Invoke(entity)?.Run();
                EditGrid?.Invoke(entity)?.Run();
                // Every form registered in More is run, including forms added under custom keys.
                foreach (var action in More.Values)
                    action?.Invoke(entity)?.Run();
                if(UiMethods?.Invoke(entity) ?? false)
                    Helper.NewUiMethodsTsBuilder<T>(this, Entity, true, false).Run();
                // Children are processed inside the current scope, so their namespaces nest in the
                // parent's.
                foreach (var e in entity.Children) Run(e);
            }
        }
    }
}
