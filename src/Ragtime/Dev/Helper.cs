/*
 * Extension methods that construct the generator sub-builders, each attached to an owner builder
 * or, for DbToolBuilder, to the dev object itself. Overloads share a name and differ by owner type
 * or by a trailing entity or callback argument, so C# picks the variant from the compile-time
 * types at the call site. Each method only constructs the builder, sets what it was given,
 * optionally runs a callback on it, and returns it. None of them calls Run; that stays with the
 * caller, as BackendFileBuilder does after NewTableLikeBuilder.
 */
using System;
using Ragtime;
using Ragtime.Dev.Calculation;
using Ragtime.Dev.Enum;
using Ragtime.Dev.EditGrid;
using Ragtime.Dev.Forms;
using Ragtime.Dev.Parameters;
using Ragtime.Dev.RuleSet;
using Ragtime.Dev.TableLike;
using Ragtime.Dev.TablePart;
using Ragtime.Dev.TableViewer;
using Ragtime.Dev.UiMethods;
using Ragtime.Dev.ViewModel;
using Ragtime.Metadata;

namespace Ragtime.Dev;

/// <summary>
/// Factory extensions that create the code builders for each generator area under a given owner
/// builder.
/// </summary>
public static class Helper
{
    /// <summary>
    /// The builder is only constructed here, so any setup falls to the caller.
    /// </summary>
    public static CalculationBuilder<T> NewCalculationBuilder<T>(this CsBuilder<T> owner)
        where T : DevObject
    {
        // The owner goes to the constructor, and T is inferred from the owner's type, so callers
        // need no type argument.
        return new CalculationBuilder<T>(owner);
    }

    /// <summary>
    /// The init callback runs on the new builder before it is returned, so the caller receives it
    /// fully set up.
    /// </summary>
    public static CalculationBuilder<T> NewCalculationBuilder<T>(this CsBuilder<T> owner, Action<CalculationBuilder<T>> init)
        where T : DevObject
    {
        var builder = new CalculationBuilder<T>(owner);
        // init is invoked directly, so a null init throws NullReferenceException here, unlike
        // NewItemModelBuilder. If init throws, the exception propagates and the builder is never
        // returned.
        init(builder);
        return builder;
    }

    public static Ragtime.Dev.Enum.TsBuilder<T> NewEnumBuilder<T>(this TsBuilder<T> owner, Ragtime.Metadata.Enum entity)
        where T : DevObject
    {
        // The fully qualified name selects the enum namespace's TsBuilder as the result type, and
        // the entity goes to its constructor rather than to a property.
        return new Ragtime.Dev.Enum.TsBuilder<T>(owner, entity);
    }

    /// <summary>
    /// Unlike the entity overload, this one leaves Entity unset unless init assigns it.
    /// </summary>
    public static ListFormBuilder<T> NewListFormBuilder<T>(this TsBuilder<T> owner, Action<ListFormBuilder<T>> init)
        where T : DevObject
    {
        var builder = new ListFormBuilder<T>(owner);
        init(builder);
        return builder;
    }

    /// <summary>
    /// Entity is set after construction, so the builder's constructor runs before any entity is
    /// present.
    /// </summary>
    public static ListFormBuilder<T> NewListFormBuilder<T>(this TsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        var builder = new ListFormBuilder<T>(owner);
        builder.Entity = entity;
        return builder;
    }

    public static LookupFormBuilder<T> NewLookupFormBuilder<T>(this TsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        // The lookup-form builder receives its entity through the constructor, unlike the
        // list-form builder above, which sets Entity afterwards.
        return new LookupFormBuilder<T>(owner, entity);
    }

    public static Parameters.AnalysisBuilder<T> NewParametersAnalysisBuilder<T>(this CsBuilder<T> owner, Parameter.Collection data)
        where T : DevObject
    {
        // This method takes the same parameter types as NewParametersBuilder on CsBuilder, so it
        // needs its own name, since C# cannot overload on return type alone.
        return new Parameters.AnalysisBuilder<T>(owner, data);
    }

    public static Parameters.CsBuilder<T> NewParametersBuilder<T>(this CsBuilder<T> owner, Parameter.Collection data)
        where T : DevObject
    {
        return new Parameters.CsBuilder<T>(owner, data);
    }

    /// <summary>
    /// Parameters are assigned as a property, unlike the constructor-taking CsBuilder overload.
    /// </summary>
    public static Parameters.TsBuilder<T> NewParametersBuilder<T>(this TsBuilder<T> owner, Parameter.Collection parameters)
        where T : DevObject
    {
        var builder = new Parameters.TsBuilder<T>(owner);
        builder.Parameters = parameters;
        return builder;
    }

    public static Ragtime.Dev.RuleSet.CsBuilder<T> NewRuleSetBuilder<T>(this CsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        return new Ragtime.Dev.RuleSet.CsBuilder<T>(owner, entity);
    }

    public static Ragtime.Dev.RuleSet.CsBuilder<T> NewRuleSetBuilder<T>(this CsBuilder<T> owner, ITableLike entity, Action<Ragtime.Dev.RuleSet.CsBuilder<T>> setup)
        where T : DevObject
    {
        var builder = new Ragtime.Dev.RuleSet.CsBuilder<T>(owner, entity);
        // setup runs after the constructor has received the entity, so it can read it. It is
        // called directly, so a null setup throws.
        setup(builder);
        return builder;
    }

    public static Ragtime.Dev.TableLike.AnalysisBuilder<T> NewTableLikeAnalysisBuilder<T>(this CsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        return new Ragtime.Dev.TableLike.AnalysisBuilder<T>(owner, entity);
    }

    public static Ragtime.Dev.TableLike.BackendBuilder<T> NewTableLikeBuilder<T>(this BackendBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        // The NewTableLikeBuilder overloads are told apart by the owner's compile-time type: a
        // BackendBuilder, WebBuilder or CliBuilder owner yields the matching TableLike builder.
        return new Ragtime.Dev.TableLike.BackendBuilder<T>(owner, entity);
    }

    public static Ragtime.Dev.TableLike.BackendBuilder<T> NewTableLikeBuilder<T>(this BackendBuilder<T> owner, ITableLike entity, Action<Ragtime.Dev.TableLike.BackendBuilder<T>> init)
        where T : DevObject
    {
        var builder = new Ragtime.Dev.TableLike.BackendBuilder<T>(owner, entity);
        // init lets the caller adjust the builder before running it, as BackendFileBuilder does
        // when it sets EmitMetadata and EmitTableMethods on a builder from the plain overload.
        init(builder);
        return builder;
    }

    /// <summary>
    /// Extends the top-level object itself instead of an owner builder.
    /// </summary>
    public static DbToolBuilder<T> NewDbToolBuilder<T>(this T devObject, ITableLike entity, string tranId)
        where T : DevObject
    {
        // T is inferred from the dev object's own type, and the transaction id is passed to the
        // constructor unchanged.
        return new DbToolBuilder<T>(devObject, entity, tranId);
    }

    public static Ragtime.Dev.TableLike.WebBuilder<T> NewTableLikeBuilder<T>(this WebBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        return new Ragtime.Dev.TableLike.WebBuilder<T>(owner, entity);
    }

    public static Ragtime.Dev.TableLike.WebBuilder<T> NewTableLikeBuilder<T>(this WebBuilder<T> owner, ITableLike entity, Action<Ragtime.Dev.TableLike.WebBuilder<T>> init)
        where T : DevObject
    {
        var builder = new Ragtime.Dev.TableLike.WebBuilder<T>(owner, entity);
        init(builder);
        return builder;
    }

    public static Ragtime.Dev.TableLike.CliBuilder<T> NewTableLikeBuilder<T>(this CliBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        return new Ragtime.Dev.TableLike.CliBuilder<T>(owner, entity);
    }

    public static Ragtime.Dev.TableLike.CliBuilder<T> NewTableLikeBuilder<T>(this CliBuilder<T> owner, ITableLike entity, Action<Ragtime.Dev.TableLike.CliBuilder<T>> init)
        where T : DevObject
    {
        var builder = new Ragtime.Dev.TableLike.CliBuilder<T>(owner, entity);
        init(builder);
        return builder;
    }

    public static Ragtime.Dev.TablePart.CsBuilder<T> NewTablePartBuilder<T>(this CsBuilder<T> owner, Ragtime.Metadata.TablePart entity, Ragtime.Metadata.Security security)
        where T : DevObject
    {
        // Security is passed to the table-part builder's constructor unchanged, alongside the
        // entity.
        return new Ragtime.Dev.TablePart.CsBuilder<T>(owner, entity, security);
    }

    public static Ragtime.Dev.TableViewer.CsBuilder<T> NewTableViewerBuilder<T>(this CsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        return new Ragtime.Dev.TableViewer.CsBuilder<T>(owner, entity);
    }

    public static Ragtime.Dev.TableViewer.TsBuilder<T> NewTableViewerBuilder<T>(this TsBuilder<T> owner, Action<Ragtime.Dev.TableViewer.TsBuilder<T>> init)
        where T : DevObject
    {
        // The table-viewer TsBuilder is built from the owner alone, so this overload leaves Entity
        // to init, while the next one assigns it directly.
        var builder = new Ragtime.Dev.TableViewer.TsBuilder<T>(owner);
        init(builder);
        return builder;
    }

    public static Ragtime.Dev.TableViewer.TsBuilder<T> NewTableViewerBuilder<T>(this TsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        var builder = new Ragtime.Dev.TableViewer.TsBuilder<T>(owner);
        builder.Entity = entity;
        return builder;
    }

    public static Ragtime.Dev.EditGrid.TsBuilder<T> NewEditGridBuilder<T>(this TsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        var builder = new Ragtime.Dev.EditGrid.TsBuilder<T>(owner);
        // The edit-grid builder gets its entity as a property after construction, like the
        // table-viewer entity overload.
        builder.Entity = entity;
        return builder;
    }

    /// <summary>
    /// Both flags default to false, so callers must enable static or instance methods explicitly.
    /// </summary>
    public static Ragtime.Dev.UiMethods.TsBuilder<T> NewUiMethodsTsBuilder<T>(this TsBuilder<T> owner, ITableLike entity, bool @static = false, bool instance = false)
        where T : DevObject
    {
        var builder = new Ragtime.Dev.UiMethods.TsBuilder<T>(owner);
        builder.Entity = entity;
        // The @ prefix lets the reserved word static serve as the parameter name, and its value
        // becomes the builder's Static flag.
        builder.Static = @static;
        builder.Instance = instance;
        return builder;
    }

    public static DtoBuilder<T> NewDtoBuilder<T>(this TsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        var builder = new DtoBuilder<T>(owner);
        // The result type is written unqualified here, while the init overload below names
        // Ragtime.Dev.ViewModel.DtoBuilder in full. The entity is assigned after construction.
        builder.Entity = entity;
        return builder;
    }

    public static Ragtime.Dev.ViewModel.DtoBuilder<T> NewDtoBuilder<T>(this TsBuilder<T> owner, Action<Ragtime.Dev.ViewModel.DtoBuilder<T>> init)
        where T : DevObject
    {
        var builder = new Ragtime.Dev.ViewModel.DtoBuilder<T>(owner);
        init(builder);
        return builder;
    }

    public static ItemModelBuilder<T> NewItemModelBuilder<T>(this TsBuilder<T> owner, ITableLike entity)
        where T : DevObject
    {
        var builder = new ItemModelBuilder<T>(owner);
        // This overload always assigns Entity, so the builder starts without one only if the
        // caller passes null.
        builder.Entity = entity;
        return builder;
    }

    /// <summary>
    /// A null init returns the builder with nothing set, Entity included.
    /// </summary>
    public static ItemModelBuilder<T> NewItemModelBuilder<T>(this TsBuilder<T> owner, Action<ItemModelBuilder<T>>? init)
        where T : DevObject
    {
        var builder = new ItemModelBuilder<T>(owner);
        // This is the only callback overload in this class that uses a null-conditional call; the
        // others throw on a null callback.
        init?.Invoke(builder);
        return builder;
    }
}
