/*
 * Runs a match between roles on a shrinking map, in a player mode or an AI demo mode. Awake sets
 * the singleton, builds the map and starts an AI match at once. StartGame and StartAIGame clear
 * the scene, restart the map, scatter the first props and spawn roles while inLocking is true, so
 * Update cannot end the match during spawning. Each frame Update ranks and removes disposed roles,
 * applies shrink damage and ends the match when one role is left. It also keeps spawning props on
 * a cooldown. _roleInfos collects roles in the order they are knocked out, which TimeOut also
 * feeds by kill count.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using DG.Tweening;
using Model;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Mono
{
    /// <summary>
    /// 游戏控制组件
    /// </summary>
    public class GamePlayComponent : Entity
    {
        private GamePlayModel _gamePlayModel;

        public GamePlayModel gamePlayModel => _gamePlayModel;

        public static GamePlayComponent Instance { get; set; }

        /// <summary>
        /// This is the camera offset used to follow the player.
        /// </summary>
        public static Vector3 originOffset = new Vector3(0, 0, -20);
        /// <summary>
        /// The AI-mode camera sits 5 lower on y than the player camera.
        /// </summary>
        private static Vector3 originAIOffset = new Vector3(0, -5, -20);

        /// <summary>
        /// inLocking is true while a match is being set up, which holds back the end-of-match check
        /// in Update.
        /// </summary>
        public bool inLocking;
        private bool _gameOver;
        public bool gameOver => _gameOver;
        private RectMapComponent _rectMapComponent;
        public RectMapComponent rectMapComponent => _rectMapComponent;
        private RoleComponent _roleComponent;
        public RoleComponent roleComponent => _roleComponent;

        private List<RoleComponent> _allRoleComponents;
        public List<RoleComponent> allRoleComponents => _allRoleComponents;

        private List<RoleInfo> _roleInfos;
        public List<RoleInfo> roleInfos => _roleInfos;
        private List<PropComponent> _allPropComponents;
        public List<PropComponent> allPropComponents => _allPropComponents;

        TimerEntity _randomTargetTimerEntity;

        private Vector3 _centerDir;
        private Vector3Int _cellPosition;
        /// <summary>
        /// _propGenerateCD is true while a GenerateProp wait is running, which keeps to one prop
        /// per wait.
        /// </summary>
        private bool _propGenerateCD;

        // The energy item of the item table, left where a role is killed.
        private const int EnergyItemID = 1005;

        [CustomMethod(CustomMethodType.Awake)]
        public async void Awake()
        {
            // Instance is set first, because the other components shown reach the map, the role
            // list and the game-over flag through it.
            Instance = this;
            _allRoleComponents = new List<RoleComponent>();
            _allPropComponents = new List<PropComponent>();
            _roleInfos = new List<RoleInfo>();
            //创建地图
            _rectMapComponent = await ComponentHelper.Fetch<RectMapComponent, int>(
                ConfigComponent.Instance.constantConfig.gameTime,
                this, Game.Instance.transform);
            // The AI demo match starts as soon as the map exists.
            await StartAIGame();
        }

        public async CTask StartGame()
        {
            // The mode comes from the saved player extension data.
            _gamePlayModel = (GamePlayModel)Singleton<PlayerPrefsServices>.sharedInstance.playerExtensionData
                .gamePlayModel;

            inLocking = true;
            _gameOver = false;
            // This stops the AI camera switching so it cannot move the camera away from the
            // player.
            if (_randomTargetTimerEntity != null)
            {
                _randomTargetTimerEntity.Dispose();
                _randomTargetTimerEntity = null;
            }

            await ClearScene();
            // After the old roles and props are disposed, one frame passes before the new match is
            // built.
            await TimerComponent.Instance.WaitFrameAsync();

            // Update reads this flag to decide whether one remaining role ends the match.
            Define.AIModel = false;
            await _rectMapComponent.StartGame();
            await FirstGenerateProp();
            if (UIManager.Instance.GetComponent<GameUIComponent>() == null)
            {
                await UIManager.Instance.LoadingAndOpen<GameUIComponent>(false);
            }

            _roleComponent =
                await ComponentHelper.Fetch<RoleComponent, bool>(false, this, Game.Instance.transform);
            // The player spawns at a random free cell with no edge margin, while enemies use a
            // margin of 20 on x.
            _roleComponent.transform.localPosition =
                _rectMapComponent.CellToWorld(GetBornPoint()) +
                _rectMapComponent.offset;
            _roleComponent.GenerateCurse();
            // The player joins the role list, and Define.RoleCount - 1 enemies fill the rest of the
            // match.
            _allRoleComponents.Add(roleComponent);

            CameraComponent.Instance.SetFOV(ConfigComponent.Instance.constantConfig.FOV);
            CameraComponent.Instance.LookFront(_roleComponent.transform, originOffset);
            if (GetComponent<InputComponent>() == null)
            {
                AddComponent<InputComponent>(false);
            }

            using (ListComponent<CTask<RoleComponent>> tasks = ListComponent<CTask<RoleComponent>>.Create())
            {
                // Enemies spawn at the same time, and each adds itself to the role list when it
                // finishes, so list order follows finish order.
                for (int i = 0; i < Define.RoleCount - 1; i++)
                {
                    tasks.List.Add(GenerateEnemy());
                }

                await CTaskHelper.WaitAll(tasks.List);
            }

            // The match is unlocked only after every role exists, because Update would otherwise
            // see a single role and end the match.
            inLocking = false;
        }

        /// <summary>
        /// 获取排名前三
        /// </summary>
        /// <returns></returns>
        public List<RoleInfo> GetModel2Rank()
        {
            // The roles are sorted by kill count, highest first. List.Sort is not stable, so roles
            // with equal kills can end up in any order.
            _allRoleComponents.Sort((left, right) =>
            {
                if (left.roleInfo.killCount > right.roleInfo.killCount)
                {
                    return -1;
                }
                else if (left.roleInfo.killCount == right.roleInfo.killCount)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            });
            List<RoleInfo> saveResult = new List<RoleInfo>();
            // With 3 roles or fewer, an empty list is returned. For example, with 5 roles and the
            // player fourth, the list holds the top three plus the player.
            if (_allRoleComponents.Count > 3)
            {
                saveResult.Add(_allRoleComponents[0].roleInfo);
                saveResult.Add(_allRoleComponents[1].roleInfo);
                saveResult.Add(_allRoleComponents[2].roleInfo);
                if (!saveResult.Contains(_roleComponent.roleInfo))
                {
                    saveResult.Add(_roleComponent.roleInfo);
                }
            }

            return saveResult;
        }

        public async CTask StartAIGame()
        {
            _gamePlayModel = GamePlayModel.EatChicken;
            inLocking = true;
            _gameOver = false;
            // Player input is removed so nothing can steer a role during the demo.
            RemoveComponent<InputComponent>();
            await ClearScene();
            Define.AIModel = true;
            await _rectMapComponent.StartGame();
            await FirstGenerateProp();
            using (ListComponent<CTask<RoleComponent>> tasks = ListComponent<CTask<RoleComponent>>.Create())
            {
                // AI mode spawns a full set of Define.RoleCount AI roles.
                for (int i = 0; i < Define.RoleCount; i++)
                {
                    tasks.List.Add(GenerateEnemy());
                }

                await CTaskHelper.WaitAll(tasks.List);
            }

            CameraFollowAI();
            inLocking = false;
        }

        /// <summary>
        /// Points the camera at a random role and switches to another after a random time, or
        /// sooner if that role dies.
        /// </summary>
        private void CameraFollowAI()
        {
            if (_randomTargetTimerEntity != null)
            {
                _randomTargetTimerEntity.Dispose();
                _randomTargetTimerEntity = null;
            }

            if (_allRoleComponents.Count > 0)
            {
                RoleComponent target =
                    _allRoleComponents[RandomHelper.RandomInt(0, _allRoleComponents.Count)];
                CameraComponent.Instance.SetFOV(ConfigComponent.Instance.constantConfig.FOV);
                CameraComponent.Instance.LookFront(target.transform, originAIOffset);
                // A value from 10000 to 20000 is divided by 1000 into 10 to 20 timer steps, so
                // 15432 gives 15. Each step checks whether the target is gone and switches early,
                // and the end callback picks the next target.
                int randomPlayTime = RandomHelper.RandomInt(10000, 20000);
                _randomTargetTimerEntity = TimerComponent.Instance.AddTimer(1000, () => { CameraFollowAI(); },
                    randomPlayTime / 1000, () =>
                    {
                        if (target.roleInfo.isAlive == false || target.IsDisposed)
                        {
                            CameraFollowAI();
                        }
                    });
            }
        }

        public async CTask ClearScene()
        {
            // The player is disposed on its own here because in player mode it is also in the role
            // list.
            if (_roleComponent != null && !_roleComponent.IsDisposed)
            {
                _roleComponent.Dispose();
            }

            foreach (var item in _allRoleComponents)
            {
                item.Dispose();
            }

            _allRoleComponents.Clear();
            foreach (var item in allPropComponents)
            {
                item.Dispose();
            }

            _allPropComponents.Clear();
            _roleInfos.Clear();
            if (GameUIComponent.instance != null)
            {
                GameUIComponent.instance.Clear();
            }

            // This lets prop spawning resume in the new match. A GenerateProp wait still pending
            // from the last match will also clear the flag when it ends.
            _propGenerateCD = false;
        }

        [CustomMethod(CustomMethodType.Update)]
        public async void Update()
        {
            // The last role left is ranked and removed, so this branch runs only once per match,
            // and not while the roles are still joining. The match ends here only outside AI mode.
            if (_allRoleComponents.Count == 1 && !inLocking)
            {
                // The last role is ranked and removed, so the count drops to 0 and this branch
                // does not run again.
                _allRoleComponents[0].AddRank();
                _roleInfos.Add(_allRoleComponents[0].roleInfo);
                EventManager.Instance.Dispatch(CustomEventType.RefreshPlayersInfo);
                _allRoleComponents.RemoveAt(0);
                // One frame passes before the game-over event, after the players-info refresh.
                await TimerComponent.Instance.WaitFrameAsync();
                if (!Define.AIModel)
                {
                    CameraComponent.Instance.LookAt(null);
                    _gameOver = true;
                    EventManager.Instance.Dispatch(CustomEventType.GameOver,true);
                }
            }
            else
            {
                // After RemoveAt, i is moved back so the next role, which has shifted into slot i,
                // is not skipped.
                for (int i = 0; i < _allRoleComponents.Count; i++)
                {
                    if (_allRoleComponents[i].IsDisposed)
                    {
                        _allRoleComponents[i].AddRank();
                        _roleInfos.Add(_allRoleComponents[i].roleInfo);
                        EventManager.Instance.Dispatch(CustomEventType.RefreshPlayersInfo);
                        _allRoleComponents.RemoveAt(i);
                        i--;
                        continue;
                    }

                    // Each frame, a live role standing on a shrinking tile is hit by BeScourge.
                    if (_rectMapComponent.IsShrinkageTile(_allRoleComponents[i].transform.position) &&
                        _allRoleComponents[i].roleInfo.isAlive)
                    {
                        _allRoleComponents[i].BeScourge();
                    }
                }
            }

            // This is called every frame, but GenerateProp does nothing while its cooldown flag is
            // set.
            if (rectMapComponent != null)
            {
                GenerateProp();
            }

        }

        public void TimeOut()
        {
            // Each pass ranks and removes the role with the fewest kills, taking the earliest in
            // the list on a tie because the test is strict. Kills of [3,1,1,5] remove the second
            // role first. The last role is left for Update to rank once the count is 1 and
            // inLocking is false.
            while (_allRoleComponents.Count > 1)
            {
                RoleComponent fewestKills = _allRoleComponents[0];
                foreach (var item in _allRoleComponents)
                {
                    if (item != fewestKills && item.roleInfo.killCount < fewestKills.roleInfo.killCount)
                    {
                        fewestKills = item;
                    }
                }

                fewestKills.AddRank();
                _roleInfos.Add(fewestKills.roleInfo);
                EventManager.Instance.Dispatch(CustomEventType.RefreshPlayersInfo);
                _allRoleComponents.Remove(fewestKills);
            }
        }

        public Vector3Int GetBornPoint(int offset = 0)
        {
            // The offset narrows only the x range, on both sides. With currentLength 30 and offset
            // 20, x comes from around -10 to 10, while y still spans -30 to 30.
            int x = RandomHelper.RandomInt(-rectMapComponent.currentLength + offset,
                rectMapComponent.currentLength - offset);
            int y = RandomHelper.RandomInt(-rectMapComponent.currentLength,
                rectMapComponent.currentLength);
            Vector3Int cellPos = new Vector3Int(x, y, 0);
            // From a barrier cell the point steps diagonally by (1,1) until a free cell is found,
            // and the result can lie outside the random range.
            while (_rectMapComponent.IsBarrier(cellPos))
            {
                cellPos.x += 1;
                cellPos.y += 1;
            }

            return cellPos;
        }

        private async CTask<RoleComponent> GenerateEnemy()
        {
            var result =
                await ComponentHelper.Fetch<RoleComponent, bool>(true, this, Game.Instance.transform);
            result.transform.localPosition =
                _rectMapComponent.CellToWorld(
                    GetBornPoint(20)) +
                _rectMapComponent.offset;
            result.GenerateCurse();
            // Each enemy gets a random intelligence between 1 and 1.5.
            result.intelligence = RandomHelper.RandomFloat(1f, 1.5f);
            _allRoleComponents.Add(result);
            return result;
        }

        private async void GenerateProp()
        {
            if (!_propGenerateCD)
            {
                _propGenerateCD = true;
                // No props spawn once currentLength is 10 or less, but the wait below still runs.
                if (rectMapComponent.currentLength > 10)
                {
                    var cellPos = GetBornPoint();
                    if (!_rectMapComponent.IsBarrier(cellPos))
                    {
                        var prop = await ComponentHelper.Fetch<PropComponent, int, Vector3>(
                            DropHelper.Drop(1),
                            _rectMapComponent.CellToWorld(cellPos) + _rectMapComponent.offset,
                            Game.Instance.root,
                            Define.root);
                        _allPropComponents.Add(prop);
                    }
                }

                // The wait grows as roles are knocked out. For example, with RoleCount 10 and 4 alive
                // it is 500 + 6 × 50 = 800.
                await TimerComponent.Instance.WaitAsync(500 + (Define.RoleCount - _allRoleComponents.Count) * 50);

                _propGenerateCD = false;
            }
        }

        private async CTask FirstGenerateProp()
        {
            // The first scatter tries one prop per unit of current length, so 30 gives up to 30
            // props.
            int dropNum = rectMapComponent.currentLength;
            using (ListComponent<CTask<PropComponent>> tasks = ListComponent<CTask<PropComponent>>.Create())
            {
                for (int i = 0; i < dropNum; i++)
                {
                    var cellPos = GetBornPoint();
                    if (!_rectMapComponent.IsBarrier(cellPos))
                    {
                        tasks.List.Add(ComponentHelper.Fetch<PropComponent, int, Vector3>(
                            DropHelper.Drop(1),
                            _rectMapComponent.CellToWorld(cellPos) + _rectMapComponent.offset,
                            Game.Instance.root,
                            Define.root));
                    }
                }

                await CTaskHelper.WaitAll(tasks.List);
                // Props are added to the list only after every fetch has finished.
                foreach (var item in tasks.List)
                {
                    _allPropComponents.Add(item.GetResult());
                }
            }
        }
        
        /// <summary>
        /// Leaves an energy prop in the cell where a role was killed.
        /// </summary>
        public async CTask<PropComponent> GenerateAddEnergyProp(Vector3Int cellPos)
        {
            // EnergyItemID is used instead of a random drop.
            var prop = await ComponentHelper.Fetch<PropComponent, int, Vector3>(
                EnergyItemID,
                _rectMapComponent.CellToWorld(cellPos) + _rectMapComponent.offset,
                Game.Instance.root,
                Define.root);
            _allPropComponents.Add(prop);
            return prop;
        }
    }
}
