using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Ragtime.Data;

namespace Ragtime.Metadata.Dto
{
	[GeneratedCode("Ragtime", "0")]
	public enum AccRegType
	{
		None,
		BalanceAndTurnover,
		Turnover
	}

	[GeneratedCode("Ragtime", "0")]
	public enum AggFunction
	{
		None,
		sum,
		min,
		max,
		avg,
		count,
		stdevp
	}

	[GeneratedCode("Ragtime", "0")]
	public enum ChartDataType
	{
		Auto,
		excluded,
		category,
		series,
		time
	}

	[GeneratedCode("Ragtime", "0")]
	public enum ChartType
	{
		None,
		GroupedColumn,
		StackedColumn,
		NormalizedColumn,
		GroupedBar,
		StackedBar,
		NormalizedBar,
		Line,
		Scatter,
		Bubble,
		Pie,
		Doughnut,
		Area,
		StackedArea,
		NormalizedArea
	}

	[GeneratedCode("Ragtime", "0")]
	public enum DateGranularity
	{
		Max,
		Year,
		Quarter,
		Month,
		Day = 5,
		Hour,
		Minute,
		Second
	}

	[GeneratedCode("Ragtime", "0")]
	public enum DeleteSemantics
	{
		Kill,
		Delete
	}

	[GeneratedCode("Ragtime", "0")]
	public enum FieldFulltextLookup
	{
		@false,
		Exact,
		@true
	}

	[GeneratedCode("Ragtime", "0")]
	public enum FieldHide
	{
		@false,
		Form,
		List,
		@true,
		WhenGroupOpen,
		WhenGroupClosed
	}

	[GeneratedCode("Ragtime", "0")]
	public enum FieldNoValueAction
	{
		None,
		Error,
		ErrorIfNotDraft,
		Auto
	}

	[GeneratedCode("Ragtime", "0")]
	public enum FieldTooLongAction
	{
		Error,
		Truncate
	}

	[GeneratedCode("Ragtime", "0")]
	public enum Format
	{
		None,
		currency,
		fixedPoint,
		year,
		shortDate,
		shortDateShortTime,
		shortDateTime,
		timeHMmSsMs,
		timeHMmSs,
		timeHMm,
		timeMmSs,
		timeMmSsMs,
		boolean
	}

	[GeneratedCode("Ragtime", "0")]
	public enum HierarchyType
	{
		None,
		Items,
		ItemsAndFolders,
		Hybrid
	}

	[GeneratedCode("Ragtime", "0")]
	public enum StateModelType
	{
		TransitionFirst,
		StateFirst
	}
}
