/*
 * Tests the framework pieces the game is built on: timers, waiting on several tasks, event
 * listeners and dispose order. Each test resets the game with TestGame.Clean and then drives it by
 * hand through Frame, which steps the engine loop and then runs the event system's Update and
 * LateUpdate. The timer tests count how many frames pass before a callback fires. The dispose test
 * records Destroy calls in a shared static log.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The framework rules the jobs rest on: timers, WaitAll, events, dispose order.
/// </summary>
public class FrameworkTests
{
    /// <summary>
    /// Static, so every test in the class shares it; the dispose test clears it before it counts
    /// Destroy calls.
    /// </summary>
    private static readonly List<string> _log = new List<string>();

    public class Part : Entity
    {
        public string label;

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake(string label)
        {
            this.label = label;
        }

        [CustomMethod(CustomMethodType.Destroy)]
        public void Destroy()
        {
            _log.Add(label);
        }
    }

    /// <summary>
    /// Each call steps the loop by 0.1 and then runs Update and LateUpdate once. With timer lengths
    /// in milliseconds, 15 frames pass the 1000 mark once but not the 2000 mark, and that is what
    /// the first timer assertion expects.
    /// </summary>
    private static void Frame()
    {
        EngineLoop.Step(0.1f);
        EventSystem.Instance.Update();
        EventSystem.Instance.LateUpdate();
    }

    private static TimerComponent Timers()
    {
        TestGame.Clean();
        return Game.Instance.root.AddComponent<TimerComponent>();
    }

    [Fact]
    public void TimerTicksCountTimesThenEndsAndDisposeCancels()
    {
        TimerComponent timers = Timers();
        int ticks = 0, ends = 0, cancelledTicks = 0;
        // Runs its tick three times and then its end callback. The second timer has a count of 0
        // and keeps ticking until it is disposed.
        timers.AddTimer(1000, () => ends++, 3, () => ticks++);
        TimerEntity cancelled = timers.AddTimer(1000, null, 0, () => cancelledTicks++);
        for (int i = 0; i < 15; i++)
        {
            Frame();
        }
        Assert.Equal((1, 0), (ticks, ends));
        cancelled.Dispose();
        for (int i = 0; i < 30; i++)
        {
            Frame();
        }
        // After 45 frames the first timer has ticked at 1000, 2000 and 3000 and has ended once.
        // The cancelled timer kept its single tick from before Dispose and never ticked again.
        Assert.Equal((3, 1, 1), (ticks, ends, cancelledTicks));
    }

    [Fact]
    public void WaitAllCompletesAfterTheLastTask()
    {
        TimerComponent timers = Timers();
        bool done = false;
        async void Wait()
        {
            // After 5 frames only the 300 wait has finished, so done must still be false. After 12
            // frames both waits are past, so WaitAll has completed.
            await CTaskHelper.WaitAll(new List<CTask> { timers.WaitAsync(300), timers.WaitAsync(1000) });
            done = true;
        }
        Wait();
        for (int i = 0; i < 5; i++)
        {
            Frame();
        }
        Assert.False(done);
        for (int i = 0; i < 7; i++)
        {
            Frame();
        }
        Assert.True(done);
    }

    [Fact]
    public void EventsReachListenersUntilRemoved()
    {
        TestGame.Clean();
        List<object> got = new List<object>();
        void Listener(CustomEventArgs e) => got.AddRange(e.Args);
        EventManager.Instance.AddEventListener(CustomEventType.Kill, Listener);
        EventManager.Instance.Dispatch(CustomEventType.Kill, 1, "a");
        EventManager.Instance.Dispatch(CustomEventType.GameOver, 2);
        EventManager.Instance.RemoveEventListener(CustomEventType.Kill, Listener);
        EventManager.Instance.Dispatch(CustomEventType.Kill, 3);
        // Only the first Kill payload arrives: GameOver goes to no Kill listener, and the last
        // Kill comes after the listener was removed.
        Assert.Equal(new object[] { 1, "a" }, got);
    }

    [Fact]
    public void DisposeRunsDestroyOfChildrenAndComponentsBeforeItsOwn()
    {
        TestGame.Clean();
        _log.Clear();
        Part top = Game.Instance.root.AddChild<Part>();
        top.Awake("top");
        top.AddChild<Part>().Awake("child");
        top.AddComponent<TimerComponent>();
        // Hangs a Part on the TimerComponent, so it is a component of a component. Its Destroy
        // must still run before the one on top.
        Part component = top.GetComponent<TimerComponent>().AddComponent<Part, string>("component");
        top.Dispose();
        // A second Dispose must add nothing to the log, so the expected list holds each label
        // once.
        top.Dispose();
        Assert.Equal(new[] { "child", "component", "top" }, _log);
        Assert.True(component.IsDisposed);
        Assert.False(Game.Instance.root.Children.ContainsKey(top.Id));
    }
}
