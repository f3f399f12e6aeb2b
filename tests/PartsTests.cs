/*
 * Tests pieces outside the menu flow by calling them directly. The HTTP test serves one request
 * from an HttpListener on a background task and pumps EngineLoop while waiting, because
 * HttpComponent's continuations resume on the main loop. The joystick, animator and debug-key
 * tests act as the player through Input.mousePosition and Input.SetKey and advance with Frames, so
 * each assertion depends on how many frames ran before it. The reference collector test fills its
 * data in code after Clean only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Core;
using FairyGUI;
using Model;
using Mono;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The parts no screen reaches: HTTP request, joystick, animator, reference collector, debug keys.
/// </summary>
public class PartsTests
{
    // HttpClient continuations come back through the main loop, so it runs while waiting.
    private static T Wait<T>(Task<T> task)
    {
        // Steps the engine about every millisecond for up to 20 seconds while the task is
        // unfinished; GetResult then rethrows the task's own exception rather than an
        // AggregateException, which lets the test expect HttpRequestException directly.
        for (DateTime end = DateTime.Now.AddSeconds(20); !task.IsCompleted && DateTime.Now < end; Thread.Sleep(1))
        {
            EngineLoop.Step();
        }
        return task.GetAwaiter().GetResult();
    }

    private static int FreePort()
    {
        // Binding port 0 makes the system pick an unused port; stopping the listener frees it
        // again for the caller, either to listen on or to find nothing there.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void HttpSendPutsToItsUrlAndReturnsTheTextAndAFailureIsLoggedAndRethrown()
    {
        Clean();
        string url = $"http://127.0.0.1:{FreePort()}/";
        using HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // Serves exactly one request on a background thread and hands back its method, path and
        // body; GetContext blocks until that request arrives.
        Task<(string, string, string)> served = Task.Run(() =>
        {
            HttpListenerContext context = listener.GetContext();
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("pong"));
            context.Response.Close();
            return (context.Request.HttpMethod, context.Request.Url.AbsolutePath, body);
        });
        HttpComponent http = Game.Instance.root.AddComponent<HttpComponent, string>(url + "score");
        Assert.Equal("pong", Wait(http.Send()));
        // Send issues a PUT with an empty body to the exact URL given when the component was
        // added.
        Assert.Equal(("PUT", "/score", ""), Wait(served));

        http.Dispose();
        List<string> errors = new List<string>();
        Application.LogCallback log = (text, stack, type) => errors.Add(type + " " + text);
        Application.logMessageReceived += log;
        try
        {
            // A freshly freed port has no listener, so the connection fails; Send must both log an
            // Error naming HttpRequestException and let the exception reach the caller.
            http = Game.Instance.root.AddComponent<HttpComponent, string>($"http://127.0.0.1:{FreePort()}/score");
            Assert.ThrowsAny<HttpRequestException>(() => Wait(http.Send()));
            Assert.Contains(errors, e => e.StartsWith("Error ") && e.Contains(nameof(HttpRequestException)));
        }
        finally
        {
            // Removed in finally so the handler stops collecting log lines even when an assertion
            // fails.
            Application.logMessageReceived -= log;
        }
    }

    [Fact]
    public void JoystickMovesItsCenterAndReportsBeginEveryMoveAndEnd()
    {
        Start();
        Joystick joystick = null;
        // CreateGComponent is awaited in an async local function so the test can keep stepping
        // frames until the joystick is assigned.
        async void Create() => joystick = await UIManager.Instance.CreateGComponent<Joystick>(UIManager.Instance);
        Create();
        RunUntil(() => joystick != null, 10);
        List<object> heard = new List<object>();
        joystick.onTouchBegin = () => heard.Add("begin");
        joystick.onTouchMove = direction => heard.Add(direction);
        joystick.onTouchEnd = () => heard.Add("end");
        GObject button = Find(joystick.mainView, "joystick"), center = Find(joystick.mainView, "joystick_center");
        Vector2 rest = center.xy;

        void Touch(EventListener touch, float x, float y, int frames)
        {
            Input.mousePosition = new Vector3(x, y);
            touch.Call();
            Frames(frames);
        }
        Input.SetKey(KeyCode.Mouse0, true);
        Touch(button.onTouchBegin, 500, 500, 1);
        // Moving right by half of rest.x moves the center by that same offset.
        Touch(button.onTouchMove, 500 + rest.x / 2, 500, 2);
        Assert.Equal(rest + new Vector2(rest.x / 2, 0), center.xy);
        Touch(button.onTouchMove, 505 + rest.x / 2, 500, 1);
        Touch(button.onTouchMove, 500 + rest.x / 2, 500 + 3 * rest.y, 1);
        // After a further 5 pixels right and a move 3*rest.y up, the center is expected at
        // (rest.x, 0).
        Assert.Equal(new Vector2(rest.x, 0), center.xy);
        Input.SetKey(KeyCode.Mouse0, false);
        Touch(button.onTouchEnd, 500 + rest.x / 2, 500 + 3 * rest.y, 2);
        Assert.Equal(rest, center.xy);
        // A new press that does not move sends no direction.
        Touch(button.onTouchBegin, 500, 500, 1);
        // One direction is heard per frame the key is held: the begin frame gives zero, the two
        // frames of the first move and the one of the 5-pixel nudge give (0.5, 0) each, the
        // vertical move gives (0, 1), and the end's frames add only "end".
        Assert.Equal(new object[] { "begin", Vector2.zero, new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0, 1), "end", "begin", Vector2.zero }, heard);
    }

    [Fact]
    public void AnimatorPlaysAStateUntilItHasRunThroughAndLoadsAControllerFirst()
    {
        Start();
        GameObject drone = new GameObject("Drone");
        AnimatorComponent animator = Game.Instance.root.AddComponent<AnimatorComponent, GameObject>(drone);
        Animator unity = drone.GetComponent<Animator>();
        CTask hover = animator.Play("Drone/Drone", "Hover");
        Frames(1);
        // One frame after Play, the controller loaded from "Drone/Drone" is in place and Hover
        // lasts 0.5 s; Hover is still running after 27 frames and done after 32.
        Assert.Equal(("Drone", 0.5f), (unity.runtimeAnimatorController.name, unity.GetCurrentAnimatorStateInfo(0).length));
        Frames(26);
        Assert.False(hover.IsCompleted);
        Frames(5);
        Assert.True(hover.IsCompleted);

        // Played from a continuation, before the animator switches that frame, the state that has
        // run through does not end the new one.
        CTask idle = null;
        SynchronizationContext.Current.Post(_ => idle = animator.Play("Idle"), null);
        Frames(1);
        Assert.False(idle.IsCompleted);
        Frames(1);
        // Idle lasts 1 s, twice Hover; it is still running 59 frames after the post and done after
        // 64.
        Assert.Equal(1f, unity.GetCurrentAnimatorStateInfo(0).length);
        Frames(57);
        Assert.False(idle.IsCompleted);
        Frames(5);
        Assert.True(idle.IsCompleted);
    }

    [Fact]
    public void ReferenceCollectorFindsTheFirstObjectOfAKeyAndNullOtherwise()
    {
        Clean();
        GameObject first = new GameObject("first"), second = new GameObject("second");
        TextAsset text = new TextAsset("t");
        ReferenceCollector collector = new GameObject("View").AddComponent<ReferenceCollector>();
        collector.data.Add(new ReferenceCollectorData { key = "a", gameObject = first });
        collector.data.Add(new ReferenceCollectorData { key = "a", gameObject = second });
        collector.data.Add(new ReferenceCollectorData { key = "t", gameObject = text });
        collector.OnAfterDeserialize();
        // With two entries under "a", the first one added wins; the entry under "t" holds a
        // TextAsset in its gameObject field and comes back as that object.
        Assert.Same(first, collector.Get<GameObject>("a"));
        Assert.Same(text, collector.GetObject("t"));
        // A key whose object is of another type yields null, as does an unknown key, for both Get
        // and GetObject.
        Assert.Null(collector.Get<TextAsset>("a"));
        Assert.Null(collector.Get<GameObject>("b"));
        Assert.Null(collector.GetObject("b"));
    }

    [Fact]
    public void KeyAGivesThePlayerARandomBuffAndKeyBUnpauses()
    {
        Start();
        Click(Menu, "b1");
        RunUntil(() => !Define.AIModel && !GamePlayComponent.Instance.inLocking);
        // Holds the key for one frame and then releases it for one, so the press is seen once.
        void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Frames(1);
            Input.SetKey(key, false);
            Frames(1);
        }
        TempBagComponent bag = GamePlayComponent.Instance.roleComponent.TempBagComponent;
        Press(KeyCode.A);
        // Buff ids run from 2001 to 2004, and exactly one of them must have a count of one after
        // the key.
        int[] buffs = Enumerable.Range(2001, 4).Where(id => bag.GetItem(id).count == 1).ToArray();
        Assert.Single(buffs);
        Assert.Equal(1, Find(UIManager.Instance.GetComponent<GameUIComponent>().mainView, "n6").asCom.numChildren);
        GComponent tips = UIManager.Instance.GetComponent<TipsComponent>().mainView;
        // The tip shows text entry buff id minus 2001 plus 1023, so buff 2003 uses entry 1025; the
        // ten tip labels n0 to n9 are searched for it.
        Assert.Contains(LanguageHelper.GetLanguage(buffs[0] - 2001 + 1023), Enumerable.Range(0, 10).Select(i => Find(tips, "n" + i).text));

        Define.Pause = true;
        // Key B is expected to clear a pause that was set beforehand.
        Press(KeyCode.B);
        Assert.False(Define.Pause);
    }
}
