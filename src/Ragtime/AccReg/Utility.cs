/*
 * Holds register metadata shared by the AccReg helpers: the register definition looked up for M
 * from Cataloque, and column declarations derived from its fields. Static fields are built once
 * per type argument M. Dimension columns are made not null, and measure columns not null with
 * default 0. Each instance carries its own Prefix for naming temporary tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ragtime;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Data;
using Ragtime.RefObject;
using Ragtime.Metadata;
using Ragtime.Data;

namespace Ragtime.AccReg
{
    public abstract class Utility<M>
    {
        /// <summary>
        /// A GUID without hyphens, new for each instance, so temporary tables built by separate
        /// instances get separate names.
        /// </summary>
        protected string Prefix = System.Guid.NewGuid().ToString().Replace("-", "");
        
        /// <summary>
        /// Serves as the open upper bound when no end date is given.
        /// </summary>
        public static readonly DateTime MAX_DATE = new DateTime(3999, 01, 01);
        
        public static readonly Ragtime.Metadata.AccReg Metadata = Cataloque.GetItem<Ragtime.Metadata.AccReg>(typeof(M), true);
        
        /// <summary>
        /// Keyed by field name. The dimension and measure arrays below take their base declarations
        /// from here, so each of those fields needs an entry.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, IColumnDeclaration> Columns = Metadata.Fields.Select(a => new { Field = a, Column = new ColumnDeclarationBuilder(a).Build() }).ToDictionary(a => a.Field.Name, a => a.Column);
        public static readonly IReadOnlyList<Field> DimensionFields = Metadata.Dimensions.GetFields();
        public static readonly IColumnDeclaration[] DimensionColumns = DimensionFields.Select(a => {
            var builder = new ColumnDeclarationBuilder(Columns[a.Name]);
            builder.Null = false;
            return builder.Build();
        }).ToArray();
        public static readonly IReadOnlyList<Field> MeasureFields = Metadata.Measures.GetFields();
        public static readonly IColumnDeclaration[] MeasureColumns = MeasureFields.Select(a => {
            var builder = new ColumnDeclarationBuilder(Columns[a.Name]);
            builder.Null = false;
            builder.ExplicitDefault = "0";
            return builder.Build();
        }).ToArray();


        public static Field PeriodField => Metadata.PeriodField;
        public static string TotalsTableName => Utility<M>.Metadata.Storage.Name + "_Totals";
        public static IColumnDeclaration PeriodColumn => Columns[PeriodField.Name];
    }
}
