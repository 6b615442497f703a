using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using LinqToDB;
using Ragtime.Metadata;
using Ragtime.RefObject;
namespace Ragtime.AccReg
{
    public abstract class WriterBase<M, T> : Utility<M> where M: class, IItem where T: class, ITotalsItem, new()
    {
		protected readonly IAssistent<M, T> Assistent;
        public WriterBase(IAssistent<M, T> assistent)
        {
            Assistent = assistent;
        }
		protected AccRegType RegType => Metadata.Type;
		protected IEnumerable<T> GetTotalsForSlice(IEnumerable<M> slice)
		{
			var dimensions = slice.First();
            Func<DateTime, T> newTotal = period =>
            {
                return Assistent.NewTotal(period, dimensions);
            };


            // группируем движения в разрезе периодов
            var grouped = new Dictionary<DateTime, T>();
            foreach(var motion in slice)
            {
                // подготавливаем запись под обороты
                var dt = motion.Period.Truncate(DateGranularity.Month);
                var target = grouped.TryGetValue(dt);
                if(target is null)
                {
                    target = newTotal(dt);
                    grouped.Add(dt, target);
                }
                SumTurnover(target, motion);

                if(RegType == AccRegType.BalanceAndTurnover)
                {
                    // подготавливаем запись под остатки
                    dt = dt.AddMonths(1);
                    target = grouped.TryGetValue(dt);
                    if(target is null)
                    {
                        target = newTotal(dt);
                        grouped.Add(dt, target);
                    }
                    SumBalance(target, motion);
                }

            }

            if(grouped.Count == 0) return Enumerable.Empty<T>();

            // читаем существующие итоги
            SortedList<DateTime, T> saved;
            if(RegType == AccRegType.Turnover)
            {
                var from = grouped.Keys.Min();
                var to = grouped.Keys.Max();
                saved = ReadTotals(dimensions, from, to);
            }
            else
            {
                saved = ReadTotals(dimensions, DateTime.MinValue, MAX_DATE);
                if(saved.Count == 0) saved.Add(MAX_DATE, newTotal(MAX_DATE));
            }

            // объединяем таблицы
            HashSet<DateTime> rewrite = new HashSet<DateTime>();
            foreach(var period in grouped.Keys)
            {
                rewrite.Add(period);
                var motion = grouped[period];
                if(!saved.ContainsKey(period))
                {
                    if(RegType == AccRegType.BalanceAndTurnover)
                    {
                        var prev = saved.Keys.LastOrDefault(a => a < period);
                        if(prev != default)
                            saved.Add(period, Assistent.CloneTotal(period, saved[prev], cloneTurnover: false));
                        else
                            saved.Add(period, newTotal(period));
                    }
                    else
                    {
                        saved.Add(period, newTotal(period));
                    }
                }
                SumTurnover(saved[period], motion);
                if(RegType == AccRegType.BalanceAndTurnover)
                    foreach(var m in saved.Keys.Where(a => a >= period))
                    {
                        SumBalance(saved[m], motion);
                        rewrite.Add(m);
                    }
            }

            return rewrite.Select(a => saved[a]);

        }
		protected virtual SortedList<DateTime, T> ReadTotals(M dimensions, DateTime from, DateTime to)
		{
			var result = Assistent.GetTotals(dimensions).Where(_ => _.Period >= from && _.Period <= to).ToSortedList(a => a.Period, a => a);
			return result;
		}
		protected void SumTurnover(T target, M source)
        {
			if(source.ItemType == ItemType.Expence)
				Assistent.AddExpence(target, source);
			else
				Assistent.AddReceipt(target, source);
        }
		protected void SumTurnover(T target, T source) => Assistent.AddTurnover(target, source);
		protected void SumBalance(T target, M source)
		{
			var sign = (source.ItemType == ItemType.Expence) ? -1 : 1;
			Assistent.AddBalance(target, source, sign);
		}
		protected void SumBalance(T target, T source) => Assistent.AddBalance(target, source);
		protected M[] Invert(M[] data)
        {
            foreach(var v in data) Assistent.Invert(v);
            return data;
        }
		protected void Complete(IRefObject owner, DateTimeOffset moment, Guid userRef, StateModel.TransitionInstance transition, IReadOnlyList<M> records)
		{

			string docNo = (owner as RefObject.IDocument)?.DocNo;
			DateTime docDate = (owner as RefObject.IDocument)?.DocDate ?? DateTime.MinValue;
			int ownerEdition = (owner as RefObject.IHasEditions)?.Edition ?? 0;
			foreach(var m in records)
			{
				m.Id = Guid.NewGuid();
				m.OwnerRef = owner.Ref;
				m.OwnerTypeId = owner.GetMetadata().Id;
				m.OwnerTypeCaption = owner.GetMetadata().Ui.Caption;
				m.OwnerEdition = ownerEdition;
				m.DocNo = docNo;
				m.DocDate = docDate;

				m.CreateDate = moment;
				m.CreateUserRef = userRef;

				if(transition is not null)
				{
					if(String.IsNullOrEmpty(m.OwnerStatusName))
						m.OwnerStatusName = Ragtime.Presentation.Service.Get(owner.GetMetadata().StateField, transition.Transition.ToState.Value);
					if(m.TransitionRef == Guid.Empty) m.TransitionRef = transition.TransitionRef;
				}
			}

		}

		public List<M> Aggregate(IEnumerable<M> records, Predicate<M> predicate = null)
		{
			var aggregated = new Dictionary<byte[], M>(new ByteArrayComparer());
			foreach(var i in records)
			{
				var key = Assistent.GetAggKey(i);
				if(aggregated.TryGetValue(key, out var temp))
					Assistent.AddMeasure(temp, i);
				else
					aggregated.Add(key, Assistent.CloneMotion(i));
			}
			var result = aggregated.Values.Where(a => !Assistent.IsEmpty(a));
			if(predicate != null) result = result.Where(a => predicate(a));
			return result.ToList();
		}



    }
}
namespace Ragtime.AccReg
{
	public interface IAssistent<M, T> where M : class, IItem where T : class, new()
	{
		IEnumerable<M> OrderByDimensions(IEnumerable<M> records);
		IQueryable<M> OrderByDimensions(IQueryable<M> records);
		IQueryable<T> GetTotals(M dimensions);
		T NewTotal(DateTime period, M dimensions);
		T CloneTotal(DateTime period, T source, bool cloneTurnover);
		M CloneMotion(M source);
		void AddExpence(T target, M source);
		void AddReceipt(T target, M source);
		void AddTurnover(T target, T source);
		void AddBalance(T target, M source, int sign);
		void AddBalance(T target, T source);
		void AddMeasure(M target, M source);
		void Invert(M m);
		byte[] GetAggKey(M m);
		byte[] GetDimensionsKey(M m);
		byte[] GetDimensionsKey(T t);
		bool SameDimensions(M a, M b);
		bool IsEmpty(M m);
	}
	public interface IItem
	{
		Guid Id { get; set; }
		Metadata.AccReg GetMetadata();
		DateTime Period { get; set; }
		ItemType ItemType { get; set; }
		Guid OwnerRef { get; set; }
		Guid OwnerTypeId { get; set; }
		string OwnerTypeCaption { get; set; }
		int OwnerEdition { get; set; }
		Guid TransitionRef { get; set; }
		string DocNo { get; set; }
		DateTime DocDate { get; set; }
		DateTimeOffset CreateDate { get; set; }
		Guid CreateUserRef { get; set; }
		string Comment { get; set; }
		string OwnerStatusName { get; set; }
	}
	public interface ITotalsItem
	{
		DateTime Period { get; }
	}
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute(@"H4sIAAAAAAAACnWQz0rDQBCHX2XZkyLbtPnTVtgkiPbQgx6Cet/sTkKguwltIvWmPon4BIKIAQ95hcmT+Aome1AP9Th8/L7fzHx9djze6w25g+2uKE1IZ5MpJWBkqQqTh7SpM7akccRXptFkrUI6X/hZuvB8lrmpYr7wPCaCNGWumi9P3WkAEASUXAkNu0pICGki8rrQMDmTMoGcRnxk0boGfX1fAXfsyC9KGeELttgR/MBX7LDtH7Hlzghs+yXoFLbWHNIboyArDChKzkVV29VjSm7FphnocIJzIJSAhKKq/0TwGd/xbazqn/qHo5PjH8XssGK1r4bnwP8K9qtwrcIZHdE3yHCb72kBAAA=", true)]
	[MetadataLocation("Ragtime", "Ragtime.AccReg.ItemType", "Ragtime.AccReg.ItemType", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\AccReg\ItemType.metadata")]
	[MetadataItem(typeof(ItemType), "674fb734-f2bd-4a33-a5bb-2d689205ee55", "")]
	public enum ItemType
	{
		Undefined = 0,
		Receipt = 1,
		Expence = 2
	}
	public delegate void WriteEventHandler<M>(Mutation<M> motion) where M : IItem;
}
