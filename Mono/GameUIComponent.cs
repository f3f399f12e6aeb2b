/*
 * Drives the in-match HUD: a countdown clock, the local player's kill counter, three live ranking
 * rows plus a fourth row, floating name labels for roles, buff icons in a list, queued kill
 * notices, and a victory effect before the settlement window opens. Show subscribes to the buff,
 * kill, game-over and buff-expiry events, and Hide removes the first three of them. Each kill
 * event refreshes the ranking and pushes a notice onto a stack. The per-frame Update drains that
 * stack one notice at a time, gated by a cooldown flag that the notice's transition callback
 * resets. Other code reaches the HUD through the static instance to add name labels and to clear
 * state.
 */
using UnityEngine;
using FairyGUI;
using Core;
using Common;
using Model;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "Game")]
    public class GameUIComponent : UIComponent
    {
        /// <summary>
        /// Static handle assigned in Awake; a later Awake replaces it with the newer HUD.
        /// </summary>
        public static GameUIComponent instance;
        
        private GTextField _countdownTextField;

        private GTextField _killTextField;
        
        private Transition _t0;

        /// <summary>
        /// Rows for the top three entries in rank order; Kill writes ranking entries 0 to 2 into
        /// them by index.
        /// </summary>
        private List<RealtimeRankWidget> _realtimeRankWidgets;
        /// <summary>
        /// Row for the ranking's fourth entry, index 3 of the list from GetModel2Rank.
        /// </summary>
        private RealtimeRankWidget _playerRankWidget;

        private GGraph _gGraph1;
        private GGraph _gGraph2;

        private GList _gList;
        private DanGradingComponent _danGradingComponent;
        private BuffRadiusUIComponent _buffRadiusUIComponent;
        private BuffBulletUIComponent _buffBulletUIComponent;
        private BuffCDUIComponent _buffCdUIComponent;
        private BuffPowerUIComponent _buffPowerUIComponent;

        /// <summary>
        /// Maps each role to its floating name label; Update repositions the labels and closes and
        /// removes the label of any role that has been disposed.
        /// </summary>
        private Dictionary<RoleComponent, UsernameUIComponent> _nameUIComponentDictionary;

        /// <summary>
        /// Snapshot of the dictionary keys, rebuilt on every Update.
        /// </summary>
        private List<RoleComponent> _roleComponents;
        
        private List<CurseComponent> _curseComponents;

        /// <summary>
        /// Match time in whole seconds; the int cast truncates currentGameTime, so 125.9 becomes
        /// 125.
        /// </summary>
        private int _time;

        public override void Awake(GComponent view)
        {
            base.Awake(view);
            instance = this;
            _countdownTextField = mainView.GetChild("n1").asTextField;
            _gList = mainView.GetChild("n6").asList;
            // Keeps the buff icon list from taking touch input.
            _gList.touchable = false;
            _t0 = mainView.GetTransition("t0");
            _killTextField = mainView.GetChild("n2").asTextField;
            _nameUIComponentDictionary = new Dictionary<RoleComponent, UsernameUIComponent>();
            _danGradingComponent = UIManager.Instance.CreateGComponent<DanGradingComponent>(mainView.GetChild("n5").asCom, this);
            _gGraph1 = mainView.GetChild("n9").asGraph;
            _gGraph2 = mainView.GetChild("n10").asGraph;
            _realtimeRankWidgets = new List<RealtimeRankWidget>();
            // The order of these calls fixes rank order: n11 shows the first entry, n12 the second
            // and n13 the third.
            _realtimeRankWidgets.Add(UIManager.Instance.CreateGComponent<RealtimeRankWidget>(mainView.GetChild("n11").asCom, this));
            _realtimeRankWidgets.Add(UIManager.Instance.CreateGComponent<RealtimeRankWidget>(mainView.GetChild("n12").asCom, this));
            _realtimeRankWidgets.Add(UIManager.Instance.CreateGComponent<RealtimeRankWidget>(mainView.GetChild("n13").asCom, this));
            _playerRankWidget = UIManager.Instance.CreateGComponent<RealtimeRankWidget>(mainView.GetChild("n14").asCom, this);
        }

        public override CTask<bool> Init()
        {
            // Starts the counter at zero and hides every rank row until a kill event with a
            // positive count fills it.
            _killTextField.text = $"Kill: 0";

            foreach (var realtimeRankWidget in _realtimeRankWidgets)
            {
                realtimeRankWidget.InitWithNoData();
            }

            _playerRankWidget.InitWithNoData();
            
            return base.Init();
        }

        [CustomMethod(CustomMethodType.Update)]

        public async void Update()
        {
            // The keys are copied first because removing from a Dictionary while enumerating it
            // throws; the copy lets the loop remove disposed roles in place.
            _roleComponents = _nameUIComponentDictionary.Keys.ToList();
            for (int i = 0; i < _roleComponents.Count; i++)
            {
                if (_roleComponents[i].IsDisposed)
                {
                    _nameUIComponentDictionary[_roleComponents[i]].Close();
                    _nameUIComponentDictionary.Remove(_roleComponents[i]);
                }
                else
                {
                    _nameUIComponentDictionary[_roleComponents[i]].UpdatePos();
                }
            }

            _time = (int)GamePlayComponent.Instance.rectMapComponent.currentGameTime;

            if (_time == 0)
            {
                _countdownTextField.text = $"00:00";
            }
            else
            {
                // The seconds' zero padding is written by hand; the minutes take two digits or more,
                // for example "10:00".
                if (_time % 60 >= 10)
                {
                    // For 70 seconds: 70 / 60 = 1 is formatted as "01" and 70 % 60 = 10, giving
                    // "01:10".
                    _countdownTextField.text = $"{_time / 60:00}:{_time % 60}";
                }
                else
                {
                    // For 125 seconds: the minutes are "02" and the 5 seconds get the written
                    // zero, giving "02:05".
                    _countdownTextField.text = $"{_time / 60:00}:0{_time % 60}";
                }
            }
            
            // Update runs every frame, so the flag stops later frames from starting another wait.
            // It stays set until the notice's transition ends or ShowKillTips finds the stack
            // empty. As a result notices appear one at a time, each at least one second after the
            // previous one ended.
            if (_stack.Count > 0 && !_isTipsCD)
            {
                _isTipsCD = true;
                await TimerComponent.Instance.WaitAsync(1000);
                ShowKillTips();
            }
        }
        
        public override void Show()
        {
            base.Show();
            Core.Singleton<EventManager>.Instance.AddEventListener(CustomEventType.GetBuff, AddBuff);
            Core.Singleton<EventManager>.Instance.AddEventListener(CustomEventType.Kill, Kill);
            Core.Singleton<EventManager>.Instance.AddEventListener(CustomEventType.GameOver, GameOver);
            Core.Singleton<EventManager>.Instance.AddEventListener(CustomEventType.BuffOverdue, (args) => ClearBuffs());
        }

        /// <summary>
        /// Pending kill notices as left and right name pairs; because this is a stack, the newest
        /// kill is shown first.
        /// </summary>
        private Stack<Tuple<string, string>> _stack = new Stack<Tuple<string, string>>();

        private KillTipsComponent _killTipsComponent;
        private bool _isTipsCD = false;

        /// <summary>
        /// Pops one notice and creates the notice component on first use, then reuses it. The
        /// callback it passes clears the cooldown when the transition finishes.
        /// </summary>
        private async void ShowKillTips()
        {
            if (_stack.Count > 0)
            {
                var tuple = _stack.Pop();
                if (_killTipsComponent == null)
                {
                    _killTipsComponent = await UIManager.Instance.CreateGComponent<KillTipsComponent>(this, true);
                }

                _killTipsComponent.InitWithData(tuple.Item1, tuple.Item2, () =>
                {
                    _isTipsCD = false;
                });
            }
            else
            {
                _isTipsCD = false;
            }
        }

        private async void Kill(CustomEventArgs eventArgs)
        {
            // In AI mode the handler returns at once, so the ranking, the counter and the notices
            // are not updated.
            if (Define.AIModel)
            {
                return;
            }

            var list = GamePlayComponent.Instance.GetModel2Rank();

            // The ranking is refreshed only when at least three entries exist; otherwise the rows
            // keep their last state. Entries with zero kills hide their row.
            if (list.Count >= 3)
            {
                // The first role in allRoleComponents supplies the kill count that
                // RealtimeRankWidget uses to scale row widths.
                var maxKill = GamePlayComponent.Instance.allRoleComponents[0].roleInfo.killCount;
                for (int i = 0; i < _realtimeRankWidgets.Count; i++)
                {
                    if (list[i].killCount > 0)
                    {
                        _realtimeRankWidgets[i].InitWithRoleInfo(list[i], maxKill);
                    }
                    else
                    {
                        _realtimeRankWidgets[i].InitWithNoData();
                    }
                }

                if (list.Count > 3 && list[3].killCount > 0)
                {
                    _playerRankWidget.InitWithRoleInfo(list[3], maxKill);
                }
                else
                {
                    _playerRankWidget.InitWithNoData();
                }
            }
            
            // Comparing against the displayed text plays t0 only when the local count changes, not
            // on every kill event.
            if (_killTextField.text != $"Kill: {GamePlayComponent.Instance.roleComponent.roleInfo.killCount}")
            {
                _killTextField.text = $"Kill: {GamePlayComponent.Instance.roleComponent.roleInfo.killCount}";
                
                _t0.Play();
            }
            
            // Args[0] is the killer and Args[1] the victim. The local player is matched by
            // reference, and localized text 1201 takes that player's place in the notice.
            var killerInfo = (RoleInfo)eventArgs.Args[0];
            var victimInfo = (RoleInfo)eventArgs.Args[1];

            Tuple<string, string> tuple;

            if (ReferenceEquals(killerInfo, GamePlayComponent.Instance.roleComponent.roleInfo))
            {
                tuple = new Tuple<string, string>(LanguageHelper.GetLanguage(1201), victimInfo.name);
            }
            else if (ReferenceEquals(victimInfo, GamePlayComponent.Instance.roleComponent.roleInfo))
            {
                tuple = new Tuple<string, string>(killerInfo.name, LanguageHelper.GetLanguage(1201));
            }
            else
            {
                tuple = new Tuple<string, string>(killerInfo.name, victimInfo.name);
            }

            _stack.Push(tuple);
        }

        /// <summary>
        /// Stops looping particles, resets the counter, drops queued notices and hides all rank
        /// rows; GameOver calls it when its first argument is true.
        /// </summary>
        private void ClearBattlefield()
        {
            Game.Instance.root.GetComponent<ParticleComponent>().ClearLoop();
            
            _killTextField.text = $"Kill: 0";
            
            _stack.Clear();
            
            foreach (var realtimeRankWidget in _realtimeRankWidgets)
            {
                realtimeRankWidget.InitWithNoData();
            }

            _playerRankWidget.InitWithNoData();
        }

        private async void GameOver(CustomEventArgs eventArgs)
        {
            // The settlement window opens only if none exists yet; otherwise the celebration and
            // the delay are skipped.
            if (UIManager.Instance.GetComponent<SettlementComponent>() == null)
            {
                // On a first-place finish, two Celebrate effects are spawned at this component's
                // position and scaled by 500. They are wrapped in GoWrapper so that graphs n9 and
                // n10 can host them, and they play for two seconds before settlement opens.
                if (GamePlayComponent.Instance.roleComponent.roleInfo.rank == 1)
                {
                    var go1 =
                        await Game.Instance.root.GetComponent<ParticleComponent>().Play("Celebrate", "Celebrate",
                            Define.effect, transform.position);
                    
                    go1.transform.localScale = Vector3.one * 500;

                    var go2 =
                        await Game.Instance.root.GetComponent<ParticleComponent>().Play("Celebrate", "Celebrate",
                            Define.effect, transform.position);
                    
                    go2.transform.localScale = Vector3.one * 500;

                    GoWrapper goWrapper1 = new GoWrapper(go1);
                    GoWrapper goWrapper2 = new GoWrapper(go2);


                    _gGraph1.SetNativeObject(goWrapper1);
                    _gGraph2.SetNativeObject(goWrapper2);

                    await TimerComponent.Instance.WaitAsync(2000);

                    await UIManager.Instance.LoadingAndOpen<SettlementComponent>(animationType: WindowAnimationType.Scale);
                }
                else
                {
                    await TimerComponent.Instance.WaitAsync(1000);
                    
                    await UIManager.Instance.LoadingAndOpen<SettlementComponent>(animationType: WindowAnimationType.Scale);
                    
                }
            }

            // Because of the awaits above, the battlefield is cleared only after the settlement
            // window opens, or at once when one already existed.
            if ((bool)eventArgs.Args[0])
            {
                ClearBattlefield();
            }
        }

        private async void AddBuff(CustomEventArgs eventArgs)
        {
            // Args[0] is the buff id and Args[1] flags expiry. Expiry events are ignored here,
            // since the BuffOverdue listener removes all icons together through ClearBuffs.
            var buffID = (int)eventArgs.Args[0];

            var isOver = (bool)eventArgs.Args[1];

            if (isOver)
            {
                return;
            }

            // Each known id shows a localized tip, creates its icon once and appends it to the
            // list, then calls UpdateBuff on every pickup; any other id does nothing. 2001 maps to
            // the power icon, 2002 to bullet, 2003 to radius and 2004 to CD.
            switch (buffID)
            {
                case 2001:
                    UIManager.Instance.ShowTips(LanguageHelper.GetLanguage(1023));
                    if (_buffPowerUIComponent == null)
                    {
                        _buffPowerUIComponent = await UIManager.Instance.CreateGComponent<BuffPowerUIComponent>(this);
                        _gList.AddChild(_buffPowerUIComponent.mainView);
                    }

                    _buffPowerUIComponent.UpdateBuff();
                    break;
                case 2002:
                    UIManager.Instance.ShowTips(LanguageHelper.GetLanguage(1024));
                    if (_buffBulletUIComponent == null)
                    {
                        _buffBulletUIComponent = await UIManager.Instance.CreateGComponent<BuffBulletUIComponent>(this);
                        _gList.AddChild(_buffBulletUIComponent.mainView);
                    }

                    _buffBulletUIComponent.UpdateBuff();
                    break;
                case 2003:
                    UIManager.Instance.ShowTips(LanguageHelper.GetLanguage(1025));
                    if (_buffRadiusUIComponent == null)
                    {
                        _buffRadiusUIComponent = await UIManager.Instance.CreateGComponent<BuffRadiusUIComponent>(this);
                        _gList.AddChild(_buffRadiusUIComponent.mainView);
                    }

                    _buffRadiusUIComponent.UpdateBuff();
                    break;
                case 2004:
                    UIManager.Instance.ShowTips(LanguageHelper.GetLanguage(1026));
                    if (_buffCdUIComponent == null)
                    {
                        _buffCdUIComponent = await UIManager.Instance.CreateGComponent<BuffCDUIComponent>(this);
                        _gList.AddChild(_buffCdUIComponent.mainView);
                    }

                    _buffCdUIComponent.UpdateBuff();
                    break;
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Removes the three named handlers that Show added.
            Core.Singleton<EventManager>.Instance.RemoveEventListener(CustomEventType.GetBuff, AddBuff);
            Core.Singleton<EventManager>.Instance.RemoveEventListener(CustomEventType.Kill, Kill);
            Core.Singleton<EventManager>.Instance.RemoveEventListener(CustomEventType.GameOver, GameOver);
        }

        public async void GenerateUsernameComponent(RoleComponent roleComponent)
        {
            // Creates a name label parented under this HUD's transform and bound to the role;
            // Dictionary.Add throws if that role already has a label.
            var usernameUIComponent = await UIManager.Instance.CreateGComponent<UsernameUIComponent>(this, true);

            usernameUIComponent.transform.parent = transform;
            usernameUIComponent.InitWith(roleComponent);
            _nameUIComponentDictionary.Add(roleComponent, usernameUIComponent);
        }

        /// <summary>
        /// Disposes the name labels and empties the dictionary, then clears the buff icons.
        /// </summary>
        public async void Clear()
        {
            foreach (var kv in _nameUIComponentDictionary)
            {
                kv.Value.Dispose();
            }
            _nameUIComponentDictionary.Clear();

            ClearBuffs();
        }

        /// <summary>
        /// The buff icons are detached from the list before they are disposed and nulled, so the
        /// next pickup creates new ones in the list's first slots.
        /// </summary>
        private void ClearBuffs()
        {
            while (_gList.numChildren > 0)
            {
                _gList.RemoveChildAt(0);
            }
            
            _buffRadiusUIComponent?.Dispose();
            _buffBulletUIComponent?.Dispose();
            _buffCdUIComponent?.Dispose();
            _buffPowerUIComponent?.Dispose();
            _buffRadiusUIComponent = null;
            _buffBulletUIComponent = null;
            _buffCdUIComponent = null;
            _buffPowerUIComponent = null;
        }
    }
}
