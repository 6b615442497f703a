/*
 * Records method trace events through Trace.Service. Init must run first to store the target,
 * method and arguments. OnEntry assigns a call id, and OnEntry, OnExit, OnException and
 * OnTaskContinuation each add a record of their kind when Trace.Service.CanAdd is true. Each
 * record gets a process-wide sequence number, the call id and the process id. A refiner may then
 * alter or drop it: a non-public method on the traced method's declaring type, named as the method
 * plus "Trace", looked up once per method and cached.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable MemberHidesStaticFromOuterClass
// ReSharper disable UnusedMember.Global
// ReSharper disable IdentifierTypo
// ReSharper disable CollectionNeverUpdated.Global
// ReSharper disable NotAccessedField.Local
// ReSharper disable StringLiteralTypo
// ReSharper disable MemberCanBePrivate.Global

namespace Ragtime
  {
  public class TraceAttribute: Attribute
    {
    public  long   CallId;

    public object Instance { get; private set; }

    public MethodBase Method { get; private set; }

    public object[] Args { get; private set; }

    public            Exception Exception { get; private set; }
    public            Task      Task      { get; private set; }
    public void Init(object instance, MethodBase method, object[] args)
      {
      Instance = instance;
      Method   = method;
      Args     = args;
      }

    public void OnEntry()
      {
      // The id is taken before the CanAdd check, so later records of this call carry it even when
      // the entry record was not added.
      CallId = Interlocked.Increment(ref _NextCallId);
      if (!Trace.Service.CanAdd)
        return;
      
      Trace.Service.Add(CreateRecord(Trace.RecordType.Entry));
      }

    public void OnExit()
      {
      if (!Trace.Service.CanAdd)
        return;
      Trace.Service.Add(CreateRecord(Trace.RecordType.Exit));
      }

    public void OnException(Exception exception)
      {
      Exception = exception;
      if (!Trace.Service.CanAdd)
        return;
      Trace.Service.Add(CreateRecord(Trace.RecordType.Exception));
      }

    public void OnTaskContinuation(Task task)
      {
      Task = task;
      if (!Trace.Service.CanAdd)
        return;
      Trace.Service.Add(CreateRecord(Trace.RecordType.Continuation));
      }

    Trace.Record CreateRecord(Trace.RecordType recordType)
      {
      var traceRecord = new Trace.Record(recordType, this);
      traceRecord.N = Interlocked.Increment(ref _NextN);
      traceRecord.CallId = CallId;
      // The process id is fetched lazily and kept in a static field for all later records.
      if (_ProcessId == 0)
        _ProcessId = Process.GetCurrentProcess().Id;
      traceRecord.ProcessId = _ProcessId;

      // When the refiner rejects the record, this returns null, and that null is what
      // Trace.Service.Add receives.
      return RefineRecord(traceRecord) ? traceRecord : null;
      }

    protected virtual bool RefineRecord(Trace.Record record)
      {
      var refiner = GetRefiner();
      if(refiner == null)
        return true;

      // The refiner receives the traced call's arguments followed by the record, so a call with 2
      // arguments invokes it with 3 values.
      var args = new object[Args.Length + 1];
      Array.Copy(Args, args, Args.Length);
      args[Args.Length] = record;

      var r = refiner.Invoke(Instance, args);

      if(r == null)
        return true;

      // Only a bool result can reject a record; a null or any other return type keeps it.
      if(r.GetType() != typeof(bool))
        return true;

      return (bool)r;
      }

    MethodInfo GetRefiner()
      {
      if(!_Refiners.TryGetValue(Method, out var mi))
        {
        var flags = BindingFlags.NonPublic;

        if(Method.IsStatic)
          flags |= BindingFlags.Static;
        else
          flags |= BindingFlags.Instance;

        mi = Method.DeclaringType.GetMethod(Method.Name + "Trace", flags);
        // Null is cached too, so a method without a refiner is not searched for again.
        _Refiners[Method] = mi;
        }

      return mi;
      }

    private static ConcurrentDictionary<MethodBase, MethodInfo> _Refiners = new();
    private static long _NextCallId = 1;
    private static long _NextN = 1;
    static int _ProcessId = 0;
    }
  }
