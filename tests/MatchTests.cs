/*
 * Plays whole matches through the game's own loop and checks map building, steering, shooting,
 * props and buffs, bots, the shrinking zone, revival, respawn, settlement and effects. Helpers
 * from TestGame come in through the static using: StartMatch, Frames, Seconds, RunUntil, Find,
 * Click, Play and Player. Most tests turn off the bots' behaviour trees, put roles on chosen grid
 * cells and then run frames until a condition holds or a cap is reached. Drop makes props through
 * ComponentHelper.Fetch, and Field reads private fields by reflection to check values the game
 * never exposes. The assertions read game state, the saved Profile, and FairyGUI views looked up
 * by child path.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Common;
using Core;
using FairyGUI;
using Model;
using Mono;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using static TestGame;

/// <summary>
/// A match from start to settlement, played through the start.
/// </summary>
public class MatchTests
{
    /// <summary>
    /// The in-match HUD. Paths such as "n5/n6" are looked up inside it with Find.
    /// </summary>
    private static GComponent Hud => UIManager.Instance.GetComponent<GameUIComponent>().mainView;

    [Fact]
    public void StartingAMatchBuildsTheMapRolesAndHud()
    {
        StartMatch();
        Assert.Equal(1, Profile.playCount);
        Assert.Equal(Define.RoleCount, Play.allRoleComponents.Count);
        // Every role except the player is an enemy.
        Assert.Equal(Define.RoleCount - 1, Play.allRoleComponents.Count(role => role.isEnemy));
        Assert.NotEmpty(Play.allPropComponents);
        Assert.NotEmpty(Play.rectMapComponent.Children.Values.OfType<BrokenPropComponent>());
        Tilemap barriers = Play.rectMapComponent.grid.transform.Find("TilemapB").GetComponent<Tilemap>();
        // Counts barrier tiles in a 200 by 200 window of cells from -100 to 99. More than 100
        // shows that the barrier layer was painted.
        Assert.True(Enumerable.Range(-100, 200).Sum(x => Enumerable.Range(-100, 200).Count(y => barriers.HasTile(new Vector3Int(x, y, 0)))) > 100);
        Seconds(2);
        // Two seconds in, the HUD clock must read somewhere from 02:50 to 02:59.
        Assert.Matches(new Regex(@"^02:5\d$"), Find(Hud, "n1").text);
        Assert.Equal("Kill: 0", Find(Hud, "n2").text);
        Assert.Equal("1", Find(Hud, "n5/n6").text);
        Assert.Equal(Define.RoleCount, UIManager.Instance.GetComponent<GameUIComponent>().Children.Values.OfType<UsernameUIComponent>().Count());
        Assert.True(Vector2.Distance(Camera.main.transform.position, Player.transform.position) < 3);

        // A near rival off the right edge, up a slope steeper than one, is marked on that edge.
        RoleComponent rival = Play.allRoleComponents.First(role => role.isEnemy);
        rival.behaviorTree.enabled = false;
        Camera camera = Camera.main;
        // Moves the rival 600/540 of the camera's half-width to the right and 900/960 of its
        // half-height up. That puts it outside the right edge of the view but inside the top edge.
        rival.transform.position = new Vector3(camera.transform.position.x + 600f / 540 * camera.orthographicSize * camera.aspect, camera.transform.position.y + 900f / 960 * camera.orthographicSize, 0);
        Frames(2);
        var labels = Field<System.Collections.Generic.Dictionary<RoleComponent, UsernameUIComponent>>(UIManager.Instance.GetComponent<GameUIComponent>(), "_nameUIComponentDictionary");
        // The marker is clamped 30 short of the right screen edge.
        Assert.Equal(Screen.width - 30, labels[rival].mainView.x);
    }

    /// <summary>
    /// Presses at (540, 700), moves by delta on the next frame and releases on the third. This way
    /// the press, the move and the release each fall in a frame of their own.
    /// </summary>
    private static void Drag(Vector2 delta)
    {
        Input.mousePosition = new Vector3(540, 700, 0);
        Input.SetKey(KeyCode.Mouse0, true);
        Frames(1);
        Input.mousePosition += (Vector3)delta;
        Frames(1);
        Input.SetKey(KeyCode.Mouse0, false);
        Frames(1);
    }

    /// <summary>
    /// Scans cells from -60 to 59 row by row and returns the first barrier cell whose `free` cells
    /// to its left are clear in three rows (dy 0 to 2). For free = 8, that means columns x-1 to x-8
    /// must be clear in rows y, y+1 and y+2.
    /// </summary>
    private static Vector3Int FreeCellLeftOfBarrier(RectMapComponent map, int free)
    {
        for (int y = -60; y < 60; y++)
        {
            for (int x = -60; x < 60; x++)
            {
                Vector3Int cell = new Vector3Int(x, y, 0);
                if (map.IsBarrier(cell) && Enumerable.Range(1, free).All(i => Enumerable.Range(0, 3).All(dy => !map.IsBarrier(cell + new Vector3Int(-i, dy, 0)))))
                {
                    return cell;
                }
            }
        }
        throw new System.Exception("no barrier with free cells before it");
    }

    [Fact]
    public void ADragSteersAlongTheGridWithRoundedCornersAndStopsBeforeABarrier()
    {
        StartMatch();
        RectMapComponent map = Play.rectMapComponent;
        Vector3Int barrier = FreeCellLeftOfBarrier(map, 8);
        // Starts the player seven cells left of the barrier, with CellToWorld plus map.offset as
        // PlaceAt uses. Six free cells then lie between the player and the barrier.
        Player.transform.localPosition = map.CellToWorld(barrier + new Vector3Int(-7, 0, 0)) + map.offset;
        Frames(1);
        Drag(new Vector2(80, 0));
        Seconds(3);
        // After a rightward drag and three seconds, the player must stand in the cell just before
        // the barrier and not inside it.
        Assert.Equal(barrier + new Vector3Int(-1, 0, 0), map.WorldToCell(Player.transform.position));

        Drag(new Vector2(0, 80));
        Seconds(0.1f);
        Drag(new Vector2(-80, 0));
        // Takes 40 frames of positions after the player turns from up to left.
        var path = Enumerable.Range(0, 40).Select(i => { Frames(1); return Player.transform.position; }).ToList();
        // A rounded corner shows as at least one step that moves left and up at the same time.
        Assert.Contains(Enumerable.Range(1, path.Count - 1), i => path[i].x < path[i - 1].x - 0.01f && path[i].y > path[i - 1].y + 0.01f);
        // By the end the player moves straight left, with y steady to within 0.01.
        Assert.True(path[^1].x < path[^2].x && Mathf.Abs(path[^1].y - path[^2].y) < 0.01f);
    }

    /// <summary>
    /// The trail renderer's time is the gauge these tests use for a role's health. ReduceHP and
    /// AddHP change it, and a role whose trail runs out dies.
    /// </summary>
    private static float Trail(RoleComponent role) => role.trailComponent.trailRenderer.time;

    /// <summary>
    /// Holds every bot still (its tree stops) and finds a cell with free cells around it, away from
    /// the roles.
    /// </summary>
    private static Vector3Int HoldBotsAndFindOpenCell(int radius)
    {
        foreach (RoleComponent bot in Play.allRoleComponents.Where(role => role.isEnemy))
        {
            bot.behaviorTree.enabled = false;
        }
        RectMapComponent map = Play.rectMapComponent;
        // Tries 1600 cells on a 40 by 40 lattice with a spacing of 3. i = 0 gives (-60, -60), i =
        // 41 gives (-57, -57), and i = 1599 gives (57, 57).
        foreach (Vector3Int cell in Enumerable.Range(0, 1600).Select(i => new Vector3Int(i % 40 * 3 - 60, i / 40 * 3 - 60, 0)))
        {
            // The whole (2r+1) by (2r+1) square around the cell must be free of barriers; radius 4
            // checks 9 by 9 cells. The cell must also be more than 10 units from every role,
            // measured from CellToWorld without the offset.
            if (Enumerable.Range(-radius, 2 * radius + 1).All(dx => Enumerable.Range(-radius, 2 * radius + 1).All(dy => !map.IsBarrier(cell + new Vector3Int(dx, dy, 0))))
                && Play.allRoleComponents.All(role => Vector3.Distance(role.transform.position, map.CellToWorld(cell)) > 10))
            {
                return cell;
            }
        }
        throw new System.Exception("no open cell");
    }

    /// <summary>
    /// Moves a role and its curse drone, which drops a target left out of range.
    /// </summary>
    private static void PlaceAt(RoleComponent role, Vector3Int cell)
    {
        role.transform.localPosition = Play.rectMapComponent.CellToWorld(cell) + Play.rectMapComponent.offset;
        // Moves the drone together with the role. A drone left at the old spot would drop its
        // target as out of range.
        role.curseComponent.transform.position = role.transform.position;
        Frames(1);
    }

    [Fact]
    public void CursesShootTheNearestRivalAndAKillPaysTheKiller()
    {
        StartMatch();
        Vector3Int open = HoldBotsAndFindOpenCell(4);
        RoleComponent near = Play.allRoleComponents.First(role => role.isEnemy);
        RoleComponent far = Play.allRoleComponents.Last(role => role.isEnemy);
        PlaceAt(Player, open);
        PlaceAt(near, open + new Vector3Int(2, 0, 0));
        PlaceAt(far, open + new Vector3Int(0, 3, 0));
        // Lowers near's trail to 1 so that a few shots can finish it off.
        near.ReduceHP(Trail(near) - 1);
        float nearTrail = Trail(near), gained = 0;
        // Runs at most 1200 frames and stops as soon as near dies. gained keeps the player's
        // largest one-frame rise in trail, and nearTrail keeps near's last value while it was
        // alive.
        for (int i = 0; i < 1200 && near.roleInfo.isAlive; i++)
        {
            float before = Trail(Player);
            Frames(1);
            gained = Mathf.Max(gained, Trail(Player) - before);
            nearTrail = near.roleInfo.isAlive ? Trail(near) : nearTrail;
        }
        Assert.False(near.roleInfo.isAlive);
        Assert.True(nearTrail < 1);
        Assert.Contains(Player, near.beHitRoleComponents);
        // far sits three cells up while near is only two cells away, so the player's drone must
        // have aimed only at near.
        Assert.DoesNotContain(Player, far.beHitRoleComponents);
        Assert.Equal(1, Player.roleInfo.killCount);
        // Shots of both rivals may land on the killer in the frame of the kill.
        Assert.InRange(gained, ConfigComponent.Instance.constantConfig.killAddTime - 2 * ConfigComponent.Instance.constantConfig.baseAttack - 0.001f, ConfigComponent.Instance.constantConfig.killAddTime + 0.001f);
        // The kill leaves a 1005 prop on the cell where near died.
        Assert.Contains(Play.allPropComponents, prop => prop.itemConfig.ID == 1005 && Play.rectMapComponent.WorldToCell(prop.transform.position) == open + new Vector3Int(2, 0, 0));
        Seconds(1.5f);
        Assert.Equal("Kill: 1", Find(Hud, "n2").text);
        // One of the four leaderboard rows must show the player with one kill.
        Assert.Contains(new[] { "n11", "n12", "n13", "n14" }, rank => Find(Hud, rank).visible && Find(Hud, rank + "/n1").text == $"1 kill - {Player.roleInfo.name}");
        KillTipsComponent tip = UIManager.Instance.GetComponent<GameUIComponent>().Children.Values.OfType<KillTipsComponent>().Single();
        Assert.Equal((LanguageHelper.GetLanguage(1201), near.roleInfo.name), (Find(tip.mainView, "n1").text, Find(tip.mainView, "n3").text));
    }

    private static PropComponent Drop(int itemId, Vector3 position)
    {
        // GetResult takes the fetched prop at once. It is then added to Play.allPropComponents,
        // where the tests look for props.
        PropComponent prop = ComponentHelper.Fetch<PropComponent, int, Vector3>(itemId, position, Game.Instance.root, Define.root).GetResult();
        Play.allPropComponents.Add(prop);
        return prop;
    }

    private static T Field<T>(object owner, string name)
    {
        // GetField returns null for a wrong name, so a misspelt field ends in a
        // NullReferenceException and not in a failed assertion.
        return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
    }

    [Fact]
    public void EatingPropsGrowsTheTrailAndLevelUpsDrawBuffsThatChangeTheDrone()
    {
        StartMatch();
        PlaceAt(Player, HoldBotsAndFindOpenCell(3));
        Frames(1);
        float trail = Trail(Player);
        Drop(1001, Player.transform.position);
        Frames(2);
        // Prop 1001 adds 1 to the trail, checked to 3 decimal places. The 1002 prop next raises
        // the total to trail + 3, so it adds 2.
        Assert.Equal(trail + 1, Trail(Player), 3);
        Drop(1002, Player.transform.position);
        Frames(2);
        Assert.Equal(trail + 3, Trail(Player), 3);
        Drop(1004, Player.transform.position);
        Frames(2);
        Assert.Equal(2, Player.roleInfo.level);
        Assert.Equal("2", Find(Hud, "n5/n6").text);
        // The level-up must have given exactly one of buffs 2001 to 2004.
        int buff = Enumerable.Range(2001, 4).Single(id => Player.TempBagComponent.GetItem(id).count == 1);
        Frames(30);
        Assert.Equal(1, Find(Hud, "n6").asCom.numChildren);
        GComponent tips = UIManager.Instance.GetComponent<TipsComponent>().mainView;
        // Each buff has its own tip text, language ID 1023 + (buff - 2001). Buff 2003, for
        // example, shows text 1025.
        Assert.Contains(Enumerable.Range(0, tips.numChildren), i => tips.GetChildAt(i).text == LanguageHelper.GetLanguage(1023 + buff - 2001));

        // Level-ups go on drawing until every buff is at its maximum count.
        for (int i = 0; i < 3000 && Enumerable.Range(2001, 4).Any(id => Player.TempBagComponent.GetItem(id).count < ConfigComponent.Instance.Get<BuffConfig>(id).maxCount); i++)
        {
            // The prop is dropped 50 units above the player and handed straight to Eat, not picked
            // up by walking.
            Player.Eat(Drop(1004, Player.transform.position + Vector3.up * 50));
        }
        Frames(2);
        int Count(int id) => Player.TempBagComponent.GetItem(id).count;
        float Value(int id) => ConfigComponent.Instance.Get<BuffConfig>(id).value;
        ConstantConfig constant = ConfigComponent.Instance.constantConfig;
        Assert.All(Enumerable.Range(2001, 4), id => Assert.Equal(ConfigComponent.Instance.Get<BuffConfig>(id).maxCount, Count(id)));
        // Attack grows linearly: baseAttack times count times value / 100.
        Assert.Equal(constant.baseAttack * Count(2001) * Value(2001) / 100, Player.roleInfo.attackAdd, 3);
        Assert.Equal(constant.warnRadius * (1 + Count(2003) * Value(2003) / 100), Player.GetWarnRadius(), 3);
        // Each 2002 buff adds one bullet to the single base bullet.
        Assert.Equal(Count(2002) + 1, Field<int>(Player.curseComponent, "_bulletCount"));
        // Cooldown buffs multiply rather than add. With value 10 and count 3, the cooldown is
        // shootCD × 0.9³ = 0.729 × shootCD.
        Assert.Equal(constant.shootCD * Mathf.Pow(1 - Value(2004) / 100, Count(2004)), Field<float>(Player.curseComponent, "_CD"), 3);
        Assert.Equal(4, Find(Hud, "n6").asCom.numChildren);

        // Revived without a curse drone, a role that holds cooldown buffs gets a new one that
        // counts them from the start.
        Player.curseComponent.Dispose();
        Frames(1);
        Player.Resurrection(GamePlayModel.EatChicken);
        Player.GenerateCurse();
        Frames(1);
        // The new drone must begin with the same compounded cooldown as the old one.
        Assert.Equal(constant.shootCD * Mathf.Pow(1 - Value(2004) / 100, Count(2004)), Field<float>(Player.curseComponent, "_CD"), 3);

        // Clamped at the maximum or the minimum, the trail's width follows.
        Player.AddHP(1000);
        // HP far above the cap clamps the trail to maxTrailTime, and the width to maxTrialWidth.
        Assert.Equal((Player.roleInfo.maxTrailTime, constant.maxTrialWidth), (Trail(Player), Player.trailComponent.trailRenderer.startWidth));
        Player.ReduceHP(1000);
        Assert.Equal((constant.minTrailTime, constant.minTrialWidth), (Trail(Player), Player.trailComponent.trailRenderer.startWidth));
    }

    [Fact]
    public void BotsRunTheirTreeToPatrolSeekPropsAndChaseRivals()
    {
        StartMatch();
        var bots = Play.allRoleComponents.Where(role => role.isEnemy).ToList();
        Assert.All(bots, bot => Assert.NotNull(bot.behaviorTree.ExternalBehavior));
        RectMapComponent map = Play.rectMapComponent;
        var before = bots.Select(bot => bot.transform.position).ToList();
        Vector3Int cell = map.WorldToCell(bots[0].transform.position);
        // Looks through the 7 by 7 block around bot 0; i maps to the offset (i % 7 - 3, i / 7 -
        // 3). It picks the nearest cell that is neither bot 0's own cell nor a barrier.
        Vector3Int free = Enumerable.Range(0, 49).Select(i => cell + new Vector3Int(i % 7 - 3, i / 7 - 3, 0)).OrderBy(c => Vector3.Distance(c, cell)).First(c => c != cell && !map.IsBarrier(c));
        PropComponent prop = Drop(1003, map.CellToWorld(free) + map.offset);
        // Passes once bot 0 targets the prop, or once the prop has already been eaten.
        RunUntil(() => bots[0].currentPropTarget == prop || prop.IsDisposed, 300);
        // Puts the player on bot 1's cell so that bot 1 has a rival in reach to chase.
        PlaceAt(Player, map.WorldToCell(bots[1].transform.position));
        RunUntil(() => bots[1].currentRoleTarget != null, 300);
        for (int second = 0; second < 20; second++)
        {
            Seconds(1);
            Assert.All(bots.Where(bot => !bot.IsDisposed && bot.roleInfo.isAlive), bot =>
            {
                Vector3Int at = map.WorldToCell(bot.transform.position);
                Assert.False(map.grid.transform.Find("TilemapB").GetComponent<Tilemap>().HasTile(at), bot.roleInfo.name + " in a barrier");
                // For 20 seconds every living bot must stay out of barrier tiles and within the
                // map square of half-width RectMapComponent.length. The message gives the cell,
                // the zone size and the input direction.
                Assert.True(Mathf.Max(Mathf.Abs(at.x), Mathf.Abs(at.y)) <= RectMapComponent.length, bot.roleInfo.name + " " + at + " " + map.currentLength + " dir " + bot.currentInputDir);
            });
        }
        // More than half the bots must have moved or died during the run.
        Assert.True(bots.Count(bot => bot.IsDisposed || bot.transform.position != before[bots.IndexOf(bot)]) > bots.Count / 2);
    }

    [Fact]
    public void TheZoneTurnsToSandThatHurtsAndTimeOutRanksByKills()
    {
        StartMatch();
        RectMapComponent map = Play.rectMapComponent;
        Seconds(2.1f);
        // After just over two seconds the zone has shrunk by one ring.
        Assert.Equal(RectMapComponent.length - 1, map.currentLength);
        Assert.All(Enumerable.Range(-RectMapComponent.length, 2 * RectMapComponent.length + 1), i =>
            Assert.True(map.IsShrinkageTile(new Vector3Int(i, RectMapComponent.length, 0)) && map.IsShrinkageTile(new Vector3Int(-RectMapComponent.length, i, 0))));
        // The ring just inside the outer edge is still clear.
        Assert.False(map.IsShrinkageTile(new Vector3Int(0, RectMapComponent.length - 1, 0)));

        Player.ReduceHP(Trail(Player) - 0.25f);
        PlaceAt(Player, new Vector3Int(RectMapComponent.length, 0, 0));
        Seconds(1.2f);
        // The player starts at 0.25 on an outer sand cell, and after 1.2 seconds its trail is down
        // to 0.15.
        Assert.Equal(0.15f, Trail(Player), 3);
        Seconds(2);
        Assert.False(Player.roleInfo.isAlive);

        // Runs until the match clock is at 1 or less, with a cap of 200 × 60.
        RunUntil(() => map.currentGameTime <= 1, 200 * 60);
        int left = Play.allRoleComponents.Count;
        RunUntil(() => Play.allRoleComponents.Count == 0, 5 * 60);
        // The last `left` role infos belong to the roles still alive at time-out. Their kill
        // counts must rise along that list, and their ranks must run from left down to 1.
        var ranked = Play.roleInfos.Skip(Play.roleInfos.Count - left).ToList();
        Assert.Equal(ranked.OrderBy(info => info.killCount).Select(info => info.killCount), ranked.Select(info => info.killCount));
        Assert.Equal(Enumerable.Range(1, left).Reverse(), ranked.Select(info => info.rank));
    }

    /// <summary>
    /// A rival next to the player shoots it down.
    /// </summary>
    private static RoleComponent KillPlayerByARival()
    {
        Vector3Int open = HoldBotsAndFindOpenCell(3);
        RoleComponent rival = Play.allRoleComponents.First(role => role.isEnemy && role.roleInfo.isAlive);
        PlaceAt(Player, open);
        PlaceAt(rival, open + new Vector3Int(2, 0, 0));
        // Leaves the player 0.2 of trail, so a few hits from the rival two cells away kill it.
        Player.ReduceHP(Trail(Player) - 0.2f);
        RunUntil(() => !Player.roleInfo.isAlive, 600);
        return rival;
    }

    private static SettlementComponent Settlement => UIManager.Instance.GetComponent<SettlementComponent>();

    [Fact]
    public void AFirstDeathOffersARevivalThatMarksTheAdAndItsCountdownEndsTheMatch()
    {
        StartMatch();
        // Killed in a turn, the player waits for a revival.
        Vector3Int open = HoldBotsAndFindOpenCell(3);
        RoleComponent rival = Play.allRoleComponents.First(role => role.isEnemy);
        PlaceAt(Player, open);
        Drag(new Vector2(-80, 0));
        Drag(new Vector2(0, 80));
        // A left drag followed by an up drag must leave the player in the middle of a turn when it
        // is killed.
        Assert.True(Player.inTurn);
        Player.Die(rival);
        RunUntil(() => UIManager.Instance.GetComponent<BeKilledComponent>()?.isShow == true, 120);
        GComponent dialog = UIManager.Instance.GetComponent<BeKilledComponent>().mainView;
        // The revival countdown is language text 1021 followed by the seconds left: 5 at first,
        // then 4 one second later.
        Assert.Equal(LanguageHelper.GetLanguage(1021) + 5, Find(dialog, "n13/n5").text);
        Seconds(1.05f);
        Assert.Equal(LanguageHelper.GetLanguage(1021) + 4, Find(dialog, "n13/n5").text);
        Click(dialog, "n13");
        // Clicking the revival button both revives the player and sets its ad mark.
        Assert.True(Player.roleInfo.isAlive && Player.roleInfo.ADMark);
        Frames(30);
        Assert.Null(UIManager.Instance.GetComponent<BeKilledComponent>());
        // Revived, the drone moves on and turns again.
        Drag(new Vector2(80, 0));
        Frames(20);
        Assert.Equal(InputDirection.Right, Player.currentInputDir);

        // Marked, the next death ends the match, and the settlement plays the ad.
        var log = new System.Collections.Generic.List<string>();
        // Collects log lines so the test can check that the reward call ran at settlement.
        Application.LogCallback listen = (text, stack, type) => log.Add(text);
        Application.logMessageReceived += listen;
        Player.Die(rival);
        RunUntil(() => Settlement?.isShow == true, 300);
        Application.logMessageReceived -= listen;
        Assert.Null(UIManager.Instance.GetComponent<BeKilledComponent>());
        Assert.Contains(log, line => line.Contains("onReward"));

        StartMatch();
        KillPlayerByARival();
        RunUntil(() => UIManager.Instance.GetComponent<BeKilledComponent>()?.isShow == true, 120);
        // With no click, the five-second countdown runs out, the dialog closes and the match goes
        // on to settlement.
        Seconds(5.2f);
        Assert.Null(UIManager.Instance.GetComponent<BeKilledComponent>());
        RunUntil(() => Settlement?.isShow == true, 300);
        Assert.False(Player.roleInfo.isAlive);
    }

    [Fact]
    public void InBigFightThePlayerRespawnsAfterASecond()
    {
        Start();
        Click(Menu, "n66");
        Click(Menu, "b1");
        // Menu buttons n66 and then b1 start a BigFight match; the wait ends once AIModel is off,
        // nothing is locking and the main menu is gone.
        RunUntil(() => !Define.AIModel && !Play.inLocking && UIManager.Instance.GetComponent<MainUIComponent>() == null, 600);
        // Draws buffs until the attack buff comes up, at most 100 times.
        for (int i = 0; i < 100 && Player.roleInfo.attackAdd == 0; i++)
        {
            Player.AddBuff();
        }
        // Long enough for the buffs' tips to float away.
        Seconds(2);
        GComponent icons = Find(Hud, "n6").asCom;
        Assert.NotEqual(0, icons.numChildren);
        // A bot waiting to respawn leaves the energy core on its cell to its killer.
        RoleComponent bot = Play.allRoleComponents.First(role => role.isEnemy);
        bot.Die(Player);
        Frames(2);
        Assert.Contains(Play.allPropComponents, prop => !prop.IsDisposed && prop.itemConfig.ID == 1005);
        Player.Die(Play.allRoleComponents.Last(role => role.isEnemy));
        Vector3 deathPlace = Player.transform.position;
        Seconds(0.85f);
        Assert.False(Player.roleInfo.isAlive);
        Seconds(0.2f);
        // The player is still dead after 0.85 seconds and alive again after 1.05 seconds.
        Assert.True(Player.roleInfo.isAlive);
        Assert.NotEqual(deathPlace, Player.transform.position);
        // The respawn clears the buffs, their effects and their icons; the next icon takes the first slot.
        Assert.Equal((0f, 0), (Player.roleInfo.attackAdd, icons.numChildren));
        Player.AddBuff();
        Frames(1);
        // The first new icon sits at y 0, the first slot.
        Assert.Equal((1, 0f), (icons.numChildren, icons.GetChildAt(0).y));
        GComponent tips = UIManager.Instance.GetComponent<TipsComponent>().mainView;
        // The respawn shows tip text 1202.
        Assert.Contains(Enumerable.Range(0, tips.numChildren), i => tips.GetChildAt(i).text == LanguageHelper.GetLanguage(1202));
        Assert.Null(UIManager.Instance.GetComponent<BeKilledComponent>());
        // Without its curse drone, the player respawns all the same.
        var errors = new System.Collections.Generic.List<string>();
        Application.LogCallback listen = (text, stack, type) => errors.Add(type + " " + text);
        Application.logMessageReceived += listen;
        Player.curseComponent.Dispose();
        Frames(1);
        Player.Die(Play.allRoleComponents.Last(role => role.isEnemy));
        Seconds(1.05f);
        Application.logMessageReceived -= listen;
        Assert.True(Player.roleInfo.isAlive);
        // Only log lines starting with Exception or Error count as failures.
        Assert.DoesNotContain(errors, line => line.StartsWith("Exception") || line.StartsWith("Error"));

        // The zone shrinks a ring a second and stops at 50.
        RunUntil(() => Play.rectMapComponent.currentLength == 50, 52 * 60);
        Seconds(3);
        Assert.Equal(50, Play.rectMapComponent.currentLength);
    }

    [Fact]
    public void TheSettlementRanksTheMatchGrantsTasksAndRestartsOrReturns()
    {
        StartMatch();
        // Waits until the clock shows 02:58 before every bot dies with no killer.
        RunUntil(() => Find(Hud, "n1").text == "02:58");
        foreach (RoleComponent bot in Play.allRoleComponents.Where(role => role.isEnemy).ToList())
        {
            bot.Die(null);
            Frames(2);
        }
        RunUntil(() => Settlement?.isShow == true, 600);
        GComponent view = Settlement.mainView;
        Assert.Equal((1, LanguageHelper.GetLanguage(1017)), (Player.roleInfo.rank, Find(view, "n16").text));
        Assert.Equal(UIPackage.GetItemURL("Main", "Label_Ribbon00_Color_Red"), Find(view, "n21").asLoader.url);
        GComponent rows = Find(view, "n17").asCom;
        // Row i of the settlement lists role info RoleCount-1-i, so the roles appear in the
        // reverse of their order in Play.roleInfos.
        Assert.Equal(Enumerable.Range(0, Define.RoleCount).Select(i => Play.roleInfos[Define.RoleCount - 1 - i].name), Enumerable.Range(0, Define.RoleCount).Select(i => Find(rows.GetChildAt(i).asCom, "n3").text));
        Assert.Equal(1, Profile.model1winCount);
        // A win grants one each of items 1102 and 1103.
        Assert.Equal((1, 1), (BagComponent.Instance.GetItem(1102).count, BagComponent.Instance.GetItem(1103).count));
        Assert.Equal(LanguageHelper.GetLanguage(1015) + 5, Find(view, "n14/n5").text);
        Seconds(5.1f);
        // The restart button counts down from 5, and after 5.1 seconds it shows its label with no
        // number.
        Assert.Equal(LanguageHelper.GetLanguage(1015), Find(view, "n14/n5").text);

        // Restart books the finished match's kills and counts the new match.
        Player.roleInfo.killCount = 1;
        Click(view, "n14");
        RunUntil(() => Settlement == null && !Play.inLocking, 600);
        Assert.Equal((Define.RoleCount, 0), (Play.allRoleComponents.Count, Player.roleInfo.killCount));
        Assert.Equal((1, 2), (Profile.killCount, Profile.playCount));
        Player.roleInfo.killCount = 5;
        foreach (RoleComponent bot in Play.allRoleComponents.Where(role => role.isEnemy).ToList())
        {
            bot.Die(null);
            Frames(2);
        }
        RunUntil(() => Settlement?.isShow == true, 600);
        Click(Settlement.mainView, "n22");
        RunUntil(() => Settlement == null && Define.AIModel && UIManager.Instance.GetComponent<MainUIComponent>()?.isShow == true, 600);
        // killCount 6 is the 1 booked at the restart plus these 5. This second win makes
        // model1winCount 2, and 5 becomes the single-match record.
        Assert.Equal((6, 2, 5), (Profile.killCount, Profile.model1winCount, Profile.model1SingleKillCount));
        Assert.Equal(1, BagComponent.Instance.GetItem(1203).count);
        Assert.Null(UIManager.Instance.GetComponent<GameUIComponent>());
        RunUntil(() => Play.allRoleComponents.Count == Define.RoleCount && !Play.inLocking, 600);

        // Completed tasks are still completed after a restart of the program.
        Start(Application.persistentDataPath);
        Assert.Equal(new[] { 1, 3, 4 }, JsonConvert.DeserializeObject<TaskConfig[]>(Profile.tasks).Where(task => task.isCompleted).Select(task => task.ID));

        // Return books a BigFight match under BigFight.
        Click(Menu, "n66");
        Click(Menu, "b1");
        RunUntil(() => !Define.AIModel && !Play.inLocking && UIManager.Instance.GetComponent<MainUIComponent>() == null, 600);
        Player.roleInfo.killCount = 10;
        Play.TimeOut();
        RunUntil(() => Settlement?.isShow == true, 600);
        Click(Settlement.mainView, "n22");
        RunUntil(() => Settlement == null && Define.AIModel, 600);
        // The BigFight match's 10 kills go to the model2 record, and the model1 record stays at 5.
        Assert.Equal((10, 5), (Profile.model2SingleKillCount, Profile.model1SingleKillCount));
        Assert.Equal(1, BagComponent.Instance.GetItem(1104).count);
    }

    /// <summary>
    /// Returns the GameObject of the first playing particle system under Define.effect whose name
    /// starts with `effect`, or null if there is none.
    /// </summary>
    private static GameObject Playing(string effect) => Define.effect.GetComponentsInChildren<ParticleSystem>()
        .FirstOrDefault(particle => particle.gameObject.name.StartsWith(effect) && particle.isPlaying)?.gameObject;

    [Fact]
    public void EffectsPlayAndAreRecycledBulletsSoundOnlyWithSoundOnAndTipsFloatUp()
    {
        StartMatch();
        Vector3Int open = HoldBotsAndFindOpenCell(3);
        RoleComponent rival = Play.allRoleComponents.First(role => role.isEnemy);
        PlaceAt(Player, open);
        PlaceAt(rival, open + new Vector3Int(2, 0, 0));
        Player.AddHP(10);
        bool Sounding() => Define.effect.GetComponentsInChildren<AudioSource>().Any(source => source.isPlaying);
        Profile.audio = false;
        bool heard = false;
        for (int i = 0; i < 120; i++)
        {
            Frames(1);
            heard |= Sounding();
        }
        // With sound off, no audio source under Define.effect plays during 120 frames of fighting.
        Assert.False(heard);
        Profile.audio = true;
        RunUntil(Sounding, 120);

        RunUntil(() => Playing("Blood") != null, 300);
        GameObject blood = Playing("Blood");
        RunUntil(() => !blood.activeSelf, 60);
        // Lists every effect object, inactive ones included, after the first blood effect has
        // switched off.
        var made = Define.effect.GetComponentsInChildren<ParticleSystem>(true).Select(particle => particle.gameObject).ToList();
        RunUntil(() => Playing("Blood") != null, 300);
        // The next blood effect must reuse one of those objects rather than create a new one.
        Assert.Contains(Playing("Blood"), made);

        rival.ReduceHP(Trail(rival) - 0.1f);
        RunUntil(() => Playing("Death") != null, 300);
        GameObject death = Playing("Death");
        Seconds(1.1f);
        // The death effect switches itself off within 1.1 seconds.
        Assert.False(death.activeSelf);

        UIManager.Instance.ShowTips("first");
        Frames(1);
        GComponent tips = UIManager.Instance.GetComponent<TipsComponent>().mainView;
        GObject tip = Enumerable.Range(0, tips.numChildren).Select(tips.GetChildAt).Single(field => field.text == "first");
        float start = tip.y;
        Seconds(0.5f);
        // Within half a second the tip rises more than 50.
        Assert.True(tip.y < start - 50);
        Seconds(1.2f);
        UIManager.Instance.ShowTips("second");
        Frames(1);
        // After the first tip is done, the same field shows the next tip.
        Assert.Equal("second", tip.text);

        // Ten tips in one frame each take a field, and every field comes back for the next ten.
        for (int round = 0; round < 2; round++)
        {
            Seconds(2);
            for (int i = 0; i < 10; i++)
            {
                UIManager.Instance.ShowTips(round + "-" + i);
            }
            Frames(1);
        }
        // Checks only the second round: all ten of its texts must be on screen, which needs every
        // field from the first round to have come back.
        Assert.All(Enumerable.Range(0, 10), i => Assert.Contains(Enumerable.Range(0, tips.numChildren), c => tips.GetChildAt(c).text == "1-" + i));
    }

    [Fact]
    public void ShotBreakableBarriersShrinkThenBreak()
    {
        StartMatch();
        // Called only to stop the bots; with radius 0 the cell it returns is not used.
        HoldBotsAndFindOpenCell(0);
        RectMapComponent map = Play.rectMapComponent;
        Vector3Int Side(Vector3Int cell, int dx) => cell + new Vector3Int(dx, 0, 0);
        BrokenPropComponent box = map.Children.Values.OfType<BrokenPropComponent>().First(prop =>
        {
            Vector3Int cell = map.WorldToCell(prop.transform.position);
            // Looks for a large breakable (scale above 2.9) with free cells two to its left and
            // two to its right, and more than 10 units from every role.
            return prop.transform.localScale.x > 2.9f && !map.IsBarrier(Side(cell, -2)) && !map.IsBarrier(Side(cell, 2))
                && Play.allRoleComponents.All(role => Vector3.Distance(role.transform.position, prop.transform.position) > 10);
        });
        Vector3Int center = map.WorldToCell(box.transform.position);
        // Three 2003 buffs widen the warn radius, the one checked against 2003 earlier, so the
        // shots reach the box.
        Player.TempBagComponent.AddItem(2003, 3);
        Player.SetWarnRadius();
        PlaceAt(Player, Side(center, -2));
        PlaceAt(Play.allRoleComponents.First(role => role.isEnemy), Side(center, 2));
        // Hits first shrink the box below 2.9 without removing it, and they play the Hit effect.
        RunUntil(() => box.transform.localScale.x < 2.9f, 300);
        Assert.False(box.IsDisposed);
        Assert.NotNull(Playing("Hit"));
        RunUntil(() => box.IsDisposed, 60 * 60);
        // Once broken, the box's cell is no longer a barrier.
        Assert.False(map.IsBarrier(center));
    }
}
