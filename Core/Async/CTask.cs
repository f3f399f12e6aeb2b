/*
 * A single-result awaitable for async code driven by the main loop. For an `async CTask` or `async
 * CTask<T>` method, the builder creates the task, runs the body at once up to its first pending
 * await, and registers the method's MoveNext as the continuation of the task being awaited.
 * Completion comes from SetResult or a captured exception, happens once, and immediately invokes
 * every registered continuation on the completing call stack. GetResult must only follow
 * completion. It rethrows a stored fault with its original stack and marks the fault observed,
 * which keeps the deferred unobserved-fault log quiet.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Core
{
    /// <summary>
    /// Awaitable task of the main loop: completing it runs its continuations at once, on the
    /// completing thread. It is its own awaiter and the return type of `async CTask` methods.
    /// </summary>
    [AsyncMethodBuilder(typeof(CTaskMethodBuilder))]
    public class CTask : ICriticalNotifyCompletion
    {
        /// <summary>
        /// All awaiters registered before completion, combined into one multicast delegate; they
        /// run in registration order, and the field is cleared when the task completes.
        /// </summary>
        private Action _continuation;
        /// <summary>
        /// Stays null on success; when set, GetResult rethrows it with its original stack trace.
        /// </summary>
        private ExceptionDispatchInfo _exception;
        /// <summary>
        /// Set by any GetResult call after completion; the posted check in ReportIfUnobserved reads
        /// it to decide whether to log.
        /// </summary>
        private bool _observed;

        public bool IsCompleted { get; private set; }

        // fromPool is accepted for the callers' sake; a task is never reused.
        public static CTask Create(bool fromPool = false)
        {
            return new CTask();
        }

        public CTask GetAwaiter()
        {
            // Returning itself lets await use the task's own IsCompleted, OnCompleted and
            // GetResult.
            return this;
        }

        public void GetResult()
        {
            ThrowIfFaulted();
        }

        /// <summary>
        /// Completing an already completed task does nothing: several callers complete a task
        /// again on every frame or on every hide.
        /// </summary>
        public void SetResult()
        {
            Complete(null);
        }

        internal void SetException(Exception exception)
        {
            // Capture keeps the thrown stack trace, so GetResult later rethrows the fault as it
            // was raised rather than from here.
            Complete(ExceptionDispatchInfo.Capture(exception));
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted)
            {
                // Already done: run at once on the caller's stack, since a stored continuation
                // would never be invoked again.
                continuation();
                return;
            }
            _continuation += continuation;
        }

        public void UnsafeOnCompleted(Action continuation)
        {
            OnCompleted(continuation);
        }

        protected void ThrowIfFaulted()
        {
            if (!IsCompleted)
            {
                // The await pattern calls GetResult only after IsCompleted or the continuation, so
                // this fires only on a direct early call.
                throw new InvalidOperationException("CTask is not completed");
            }
            // Marked before throwing, so reading a fault counts as observing it even though the
            // call throws.
            _observed = true;
            _exception?.Throw();
        }

        protected void Complete(ExceptionDispatchInfo exception)
        {
            if (IsCompleted)
            {
                // First completion wins: a later SetResult or SetException is ignored, and the
                // original result or fault is kept.
                return;
            }
            IsCompleted = true;
            _exception = exception;
            // Taken and cleared before invoking, so the task keeps no reference to resumed state
            // machines and the same continuations never run twice.
            Action continuation = _continuation;
            _continuation = null;
            // With a continuation present, the awaiting method's GetResult will rethrow the fault.
            // With none, nobody waits yet. For example, an async CTask that throws before its
            // first await faults inside the builder's Start, before its caller holds the task. The
            // report is posted, and a caller that awaits the task on the same turn marks it
            // observed in time.
            if (exception != null && continuation == null)
            {
                ReportIfUnobserved();
            }
            // Runs synchronously inside this call; an exception escaping a continuation propagates
            // to whoever called SetResult or SetException.
            continuation?.Invoke();
        }

        /// <summary>
        /// A fault nobody awaits (a fire-and-forget `async CTask` call) is logged on the next
        /// main-loop turn unless GetResult has read it by then; with no main loop, at once.
        /// </summary>
        private void ReportIfUnobserved()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            // With no synchronization context there is no later turn to wait for, so the fault is
            // logged at once even if someone reads it afterwards.
            if (context == null)
            {
                LogHelper.Exception(_exception.SourceException);
                return;
            }
            // Deferred to the context's next turn, which gives code still running on this turn the
            // chance to call GetResult first.
            context.Post(_ =>
            {
                if (!_observed)
                {
                    LogHelper.Exception(_exception.SourceException);
                }
            }, null);
        }
    }

    [AsyncMethodBuilder(typeof(CTaskMethodBuilder<>))]
    public class CTask<T> : CTask
    {
        /// <summary>
        /// Holds default(T) until SetResult(T).
        /// </summary>
        private T _result;

        public static new CTask<T> Create(bool fromPool = false)
        {
            return new CTask<T>();
        }

        public new CTask<T> GetAwaiter()
        {
            return this;
        }

        /// <summary>
        /// Hides the base GetResult, so awaiting a value typed CTask&lt;T&gt; yields T; awaited
        /// through a CTask reference it yields nothing.
        /// </summary>
        public new T GetResult()
        {
            ThrowIfFaulted();
            return _result;
        }

        public void SetResult(T result)
        {
            // The same first-wins rule as Complete, checked before storing so a late result can't
            // overwrite the value awaiters already read.
            if (!IsCompleted)
            {
                _result = result;
                Complete(null);
            }
        }
    }

    public struct CTaskMethodBuilder
    {
        private CTask _task;

        public static CTaskMethodBuilder Create()
        {
            // The compiler calls Create once per call of the async method, so the task exists
            // before the body starts.
            return new CTaskMethodBuilder { _task = new CTask() };
        }

        public CTask Task => _task;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            // Runs the body synchronously until its first await on an incomplete task; a body with
            // no pending await therefore returns an already completed task.
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
            _task.SetResult();
        }

        public void SetException(Exception exception)
        {
            _task.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            // MoveNext, the method's resume point, is registered with the awaited object; for a
            // CTask it runs inline when that task completes.
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }
    }

    public struct CTaskMethodBuilder<T>
    {
        private CTask<T> _task;

        public static CTaskMethodBuilder<T> Create()
        {
            return new CTaskMethodBuilder<T> { _task = new CTask<T>() };
        }

        public CTask<T> Task => _task;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult(T result)
        {
            _task.SetResult(result);
        }

        public void SetException(Exception exception)
        {
            _task.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }
    }
}
