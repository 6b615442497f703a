/*
 * Generates C# source for a partial class of an entity with a state model: a reposting helper, an
 * IMotions interface and a private Motions class holding per-register records. Run returns early
 * without a state model, then writes Reposter, IMotions and Motions inside one region and partial
 * class block. Each piece branches on whether the state model is TransitionFirst, which adds load
 * delegates, a reposting constructor and delete predicates. OrderedMotions and TypeName resolve
 * register aliases from CodeInfo and fix the order in which registers are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Dev.RefObject {

  /// <summary>
  /// Emits register postings and reposting for entities with a state model; the shape depends on
  /// whether the state model is TransitionFirst.
  /// </summary>
  internal class MotionBuilder : BackendBuilder<DevObject> {

    public MotionBuilder(CsBuilder<DevObject> owner) : base(owner) {
    }

    public override void Run() {
      // Reposter, IMotionInterface and MotionsClass read StateModel.Type and are called only from
      // here, so this guard is what keeps them from running on an entity without a state model.
      if(!_.Metadata.HasStateModel)
        return;

      BlankLine();
      // The using blocks emit the closing text of the partial class and then of the region once
      // the three members below are written.
      using(Region("Движение и регистры")) {
        using(WriteBlock($"partial class {_.Metadata.Name}", " {", "}")) {
          // The call order only sets the layout of the generated file; the emitted types refer to
          // each other by name, which C# resolves whatever the declaration order.
          Reposter();
          IMotionInterface();
          MotionsClass();
        }
      }
    }

    private void Reposter() {
      BlankLine();
      // Only TransitionFirst models get a full Reposter that replays each transition into fresh
      // motions; others delegate to the entity's own Repost.
      if(_.Metadata.StateModel.Type == Ragtime.Metadata.StateModelType.TransitionFirst) {
        // In the generated DoMotion, the empty if(false) lets every transition be emitted
        // uniformly as an else-if, and a transition name that matches none returns a Motions with
        // nothing recorded. Write rewrites each register in OrderedMotions order and passes
        // _IgnoreTotals through. The trailing yield break keeps _GetRecalcTotalsJobs a valid
        // iterator when the entity has no registers.
        WriteLine($@"
        /// <summary>Вспомогательный класс для перепроведения документа</summary>
        private class Reposter: Ragtime.RefObject.ReposterBase<{_.Metadata.Name}, Motions> {{
          private bool _IgnoreTotals;
          public Reposter(Guid @ref, bool ignoreTotals) : base(@ref) {{
            _IgnoreTotals = ignoreTotals;
          }}
          protected override Motions DoMotion({_.Metadata.Name} instance, string transitionName, DateTimeOffset moment, Guid userRef, Guid transitionRef, IEnumerable<Motions> written) {{
            var stateModel = GetStateModel(instance);
            var transition = new Ragtime.StateModel.TransitionInstance(stateModel.GetTransition(transitionName, false));
            Motions result = new Motions(instance, moment, userRef, transition, written);
            if(false) {{}}
            {LINES(_.Metadata.StateModel.Transitions, transition => $"else if(transitionName == `{transition.Name}`) instance.DoMotionFor{transition.Name}Transition(result, null);")}
            return result;
          }}
          protected override void Write(IEnumerable<Motions> motions) {{
            {LINES(OrderedMotions, m => $"{TypeName(m)}._Rewrite(motions.Select(_ => new {m.Type}.Mutation() {{ Owner=_.Owner, Records=_.{MemberName(m)}.Records, Delete=_.{MemberName(m)}.DeletePredicates, Moment=_.Moment, UserRef=_.UserRef, Transition = _.Transition}}), _IgnoreTotals);")}
          }}
        }}
        public static void _Repost(Guid @ref, bool ignoreTotals) => new Reposter(@ref, ignoreTotals).Run();
        public static IEnumerable<global::Ragtime.DbService.Job> _GetRecalcTotalsJobs() {{
          {LINES(_.Metadata.Motions, m => $"yield return global::Ragtime.AccReg.RecalcTotalsJob.Create<{m.Type}>();")}
          yield break;
        }}
      ");
      } else {
        // Non-TransitionFirst models have no totals to recalculate, so the job list is empty.
        WriteLine($@"
          public static void _Repost(Guid @ref, bool ignoreTotals) => {_.Metadata.FullName}.TryGet(@ref)?.Repost();
          public static IEnumerable<global::Ragtime.DbService.Job> _GetRecalcTotalsJobs() => new global::Ragtime.DbService.Job[0];
       ");
      }

    }

    private void IMotionInterface() {
      var isTransitionFirst = _.Metadata.StateModel.Type == Ragtime.Metadata.StateModelType.TransitionFirst;
      // TransitionFirst models expose Motion, others BasicMotion; the same choice must be made in
      // MotionsClass so IMotions and Motions agree.
      var motionClass = isTransitionFirst ? "Ragtime.RefObject.Motion" : "Ragtime.RefObject.BasicMotion";
      
      BlankLine();
      // One getter is emitted per register, named by its last dotted segment, for example a
      // register "Reg.Sales" becomes a Sales property typed by motionClass.
      WriteLine($@"
        /// <summary>Движения для записи в регистры</summary>
        public interface IMotions {{
          {_.Metadata.Name} Owner {{ get; }}
          DateTimeOffset Moment {{ get; }}
          Guid UserRef {{ get; }}
          Guid TransitionRef {{ get; }}
          {LINES(_.Metadata.Motions, m => $"{motionClass}<{m.Type}> {MemberName(m)} {{ get; }}")}
        }}
      ");
    }

    /// <summary>
    /// Emits the Motions class; its Write mutates every register in OrderedMotions order.
    /// </summary>
    private void MotionsClass() {
      // This must match the choice in IMotionInterface, because Motions implements IMotions and
      // its properties must have the same types.
      var isTransitionFirst = _.Metadata.StateModel.Type == Ragtime.Metadata.StateModelType.TransitionFirst;
      var motionClass = isTransitionFirst ? "Ragtime.RefObject.Motion" : "Ragtime.RefObject.BasicMotion";
      
      BlankLine();
      // The normal constructor takes the moment and user from the current context. For
      // TransitionFirst, each register's Load delegate fills Records from GetMotion for the owner
      // and predicate. The reposting constructor instead builds Load from _Load over the motions
      // already replayed, so a later transition sees the records of earlier ones. TransitionRef
      // reads Transition, so Transition must be set before TransitionRef is read. Only the
      // TransitionFirst Write passes DeletePredicates.
      WriteLine($@"
        /// <summary>Движения для записи в регистры</summary>
        private class Motions: IMotions {{
    
          /// <summary>Конструктор для нормальной записи</summary>
          public Motions({_.Metadata.Name} owner, Ragtime.StateModel.TransitionInstance transition) {{
            Transition = transition;
            Owner = owner;
            Moment = Ragtime.DataService.Context.GetMoment();
            UserRef = Ragtime.Security.User.Current.Ref;
            {IF(isTransitionFirst, () => $"{LINES(OrderedMotions, m => $"{MemberName(m)}.Load = (predicate) => {MemberName(m)}.Records = {TypeName(m)}.GetMotion(owner, predicate);")}", null)}
          }}

          {IF(isTransitionFirst, () => $@"
            /// <summary>Конструктор для перепроведения</summary>
            public Motions({_.Metadata.Name} instance, DateTimeOffset moment, Guid userRef, Ragtime.StateModel.TransitionInstance transition, IEnumerable<Motions> written) {{
              Owner = instance;
              Moment = moment;
              UserRef = userRef;
              Transition = transition;
              {LINES(OrderedMotions, m => $"{MemberName(m)}.Load = (predicate) => {MemberName(m)}.Records = {TypeName(m)}._Load(written.Select(_ => new {m.Type}.Mutation(){{ Owner=_.Owner, Records=_.{MemberName(m)}.Records, Delete=_.{MemberName(m)}.DeletePredicates, Moment=_.Moment, UserRef = _.UserRef }}), predicate);")}
            }}
          ", null)}

          public {_.Metadata.Name}                     Owner      {{ get; set; }}
          public DateTimeOffset                        Moment     {{ get; set; }}
          public Guid                                  UserRef    {{ get; set; }}
          public Ragtime.StateModel.TransitionInstance Transition {{ get; set; }}
          public Guid                                  TransitionRef {{ get {{ return Transition.TransitionRef; }} }}
          {LINES(_.Metadata.Motions, m => $@"

            /// <summary>Движение для регистра {m.Type}</summary>
            public {motionClass}<{m.Type}> {MemberName(m)} {{ get; private set; }} = new Ragtime.RefObject.Motion<{m.Type}>();
          ")}

          public void Write() {{
            {IF(isTransitionFirst,
              () => $@"{LINES(OrderedMotions, m => $"{TypeName(m)}.Mutate(new {m.Type}.Mutation() {{ Owner=Owner, Records={MemberName(m)}.Records, Delete={MemberName(m)}.DeletePredicates, Moment=Moment, UserRef=UserRef, Transition=Transition}});")}",
              () => $@"{LINES(OrderedMotions, m => $"{TypeName(m)}.Mutate(new {m.Type}.Mutation() {{ Owner=Owner, Records={MemberName(m)}.Records, Moment=Moment, UserRef=UserRef, Transition=Transition}});")}"
            )}
          }}
        }}
      ");
    }

    /// <summary>
    /// Last dotted segment of the register type, e.g. "Acc.Stock" gives "Stock"; two registers
    /// sharing that segment would emit duplicate members.
    /// </summary>
    private string MemberName(Ragtime.Metadata.Motion m) => m.Type.Split('.').Last();

    /// <summary>
    /// Registers sorted by their alias so every write and rewrite touches them in the same order;
    /// cached after the first read.
    /// </summary>
    public IEnumerable<Ragtime.Metadata.Motion> OrderedMotions {
      get {
        if(_OrderedMotions == null) {
          // SortedList.Add throws ArgumentException on a duplicate key, so two registers whose
          // aliases coincide fail here. Sorting is ordinal by alias, so aliases "B" and "A" are
          // written as A then B.
          var sorted = new SortedList<string, Ragtime.Metadata.Motion>();
          foreach(var m in _.Metadata.Motions)
            sorted.Add(TypeName(m), m);
          // The values are copied into an array once, so later reads neither re-sort nor see
          // registers added to the metadata afterwards.
          _OrderedMotions = sorted.Values.ToArray();
        }
        return _OrderedMotions;
      }
    }
    
    /// <summary>
    /// Null until OrderedMotions is first read, which fills it.
    /// </summary>
    Ragtime.Metadata.Motion[] _OrderedMotions;

    /// <summary>
    /// Throws if the alias table has no entry for the register's Id.
    /// </summary>
    public string TypeName(Ragtime.Metadata.Motion motion) => _.CodeInfo.Aliases[motion.Id.ToString()];
  }
}
