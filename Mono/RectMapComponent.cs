/*
 * Runs a square tile map of half-width length cells: it scatters random barriers, shrinks the
 * playable area ring by ring over the game time, and finds paths between cells. Awake loads the
 * sand tile and groups every cell into rings by max(|x|,|y|). StartGame clears the last round,
 * puts static barriers on TilemapB and breakable props in the world, builds the RectTile table
 * once, then lets Update run. On each shrink tick, Update paints the ring at currentLength with
 * sand on TilemapC. _barrierDictionary is the shared occupancy set: the generators fill it,
 * DelBarrier removes from it, and IsBarrier and Seek read it.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;
using Core;
using System.Collections.Generic;
using Common;

namespace Mono
{
    [ResBinding(assetBundle = "RectangularTilemap", resource = "RectangularTilemap")]
    public class RectMapComponent : Unit
    {
        /// <summary>
        /// Half-width of the map in cells; rings run from 0 to 100, so SortLayer covers -100 to 100
        /// on each axis.
        /// </summary>
        public const int length = 100;
        /// <summary>
        /// The ring now at the edge; Update paints ring currentLength with sand and then decrements
        /// it, and the barrier generators use it to bound their random cells.
        /// </summary>
        public int currentLength = length;
        private float _gameTime;
        private float _currentGameTime;
        private float _shrinkInterval;
        /// <summary>
        /// Gathers frame time toward the next shrink tick; the overshoot is kept after each tick.
        /// </summary>
        private float _countTime;
        /// <summary>
        /// Number of shrink ticks the game time is split into: 100 - 10 = 90, so a 180 second game
        /// drops a ring every 2 seconds.
        /// </summary>
        private int _shrinkSteps = length - 10;
        private Grid _grid;
        public Grid grid => _grid;
        private Tilemap _tilemapA;
        public Tilemap tilemapA => _tilemapA;
        private Tilemap _tilemapB;
        private Tilemap _tilemapC;
        /// <summary>
        /// Every blocked cell: static barrier centres, the extra footprint cells of large barriers,
        /// and the cells of breakable props. Only the keys are read here.
        /// </summary>
        private Dictionary<Vector3Int, bool> _barrierDictionary;
        /// <summary>
        /// Breakable props spawned by GenerateDynamicBarrier, kept so Clear can dispose them.
        /// </summary>
        private List<BrokenPropComponent> _brokenPropComponents;
        /// <summary>
        /// Cells grouped by ring index max(|x|,|y|) and filled by SortLayer; keys run from 0 to
        /// length.
        /// </summary>
        private SortedDictionary<int, List<Vector3Int>> _rings;
        private Tile _sand;
        public float currentGameTime => _currentGameTime;
        private List<Tile> _barriers;
        private Matrix4x4 _scale1 = Matrix4x4.Scale(Vector3.one);
        private Matrix4x4 _scale3 = Matrix4x4.Scale(Vector3.one * 3f);
        /// <summary>
        /// Half a cell; added to CellToWorld's cell corner, it gives the cell centre.
        /// </summary>
        private Vector3 _offset;
        public Vector3 offset => _offset;
        /// <summary>
        /// Gates Update: true while StartGame rebuilds the map and after the time runs out.
        /// </summary>
        private bool _isEnd;

        /// <summary>
        /// Must run before StartGame: it creates the collections, finds the Grid and its three
        /// tilemaps (A for coordinate conversion, B for static barrier tiles, C for sand) and sets
        /// the timers. As async void it cannot be awaited, so _sand and the rings from SortLayer
        /// may be set only after Awake returns.
        /// </summary>
        [CustomMethod]
        public async void Awake(Transform transform, int gameTime)
        {
            Awake(transform);
            _barrierDictionary = new Dictionary<Vector3Int, bool>();
            _rings = new SortedDictionary<int, List<Vector3Int>>();
            _brokenPropComponents = new List<BrokenPropComponent>();
            _grid = transform.Find("Grid").GetComponent<Grid>();
            _offset = new Vector3(_grid.cellSize.x / 2, _grid.cellSize.y / 2, 0);
            _tilemapA = _grid.transform.Find("TilemapA").GetComponent<Tilemap>();
            _tilemapB = _grid.transform.Find("TilemapB").GetComponent<Tilemap>();
            _tilemapC = _grid.transform.Find("TilemapC").GetComponent<Tilemap>();
            _currentGameTime = _gameTime = gameTime;
            // _gameTime is a float, so this is float division: a gameTime of 90 gives an interval
            // of 1 second.
            _shrinkInterval = _gameTime / _shrinkSteps;
            currentLength = length;
            await ResourcesComponent.Instance.LoadBundleAsync("sand");
            _sand = ResourcesComponent.Instance.GetAsset("sand", "sand") as Tile;

            SortLayer();
            
        }

        /// <summary>
        /// Sets _isEnd first so Update does not tick during the awaits, then clears the last round
        /// and resets the timers. Static barriers must be placed before breakable props, because
        /// props skip cells the static ones have claimed; InitMap then reads TilemapB. Update
        /// resumes only once all of this has finished.
        /// </summary>
        public async CTask StartGame()
        {
            _isEnd = true;
            Clear();
            _countTime = 0;
            _currentGameTime = _gameTime;
            _shrinkInterval = _gameTime / _shrinkSteps;
            currentLength = length;
            await GenerateStaticBarrier();
            await GenerateDynamicBarrier();
            // InitMap builds its tile table only on the first StartGame; later calls leave it as
            // it is.
            InitMap();
            _isEnd = false;
        }

        /// <summary>
        /// Each frame takes real time off the remaining game time, but in BigFight it moves
        /// _countTime forward twice as fast. When _countTime reaches _shrinkInterval, one tick
        /// fires: the time-out is checked, then the outermost ring becomes sand and currentLength
        /// drops by one. With an interval of 2, normal mode shrinks ring 100 at 2 s and ring 99 at
        /// 4 s; BigFight shrinks a ring every real second but stops once currentLength is 50, after
        /// 50 rings.
        /// </summary>
        [CustomMethod(CustomMethodType.Update)]
        public async void Update()
        {
            if (!_isEnd)
            {
                _currentGameTime -= Time.deltaTime;
                if (GamePlayComponent.Instance.gamePlayModel == GamePlayModel.BigFight)
                {
                    _countTime += Time.deltaTime * 2;
                }
                else
                {
                    _countTime += Time.deltaTime;
                }
                if (_countTime >= _shrinkInterval)
                {
                    // Subtracting rather than resetting keeps the overshoot: 2.05 with an interval
                    // of 2 leaves 0.05.
                    _countTime -= _shrinkInterval;
                    // The time-out is checked only on a tick, so it fires on the first tick after
                    // the time drops below zero, and that tick still shrinks its ring after
                    // TimeOut.
                    if (_currentGameTime < 0)
                    {
                        _currentGameTime = 0;
                        _isEnd = true;
                        GamePlayComponent.Instance.TimeOut();
                    }


                    if (GamePlayComponent.Instance.gamePlayModel == GamePlayModel.BigFight)
                    {
                        if (currentLength > 50)
                        {
                            foreach (var item in GetOuterMostLayer())
                            {
                                Shrinkage(item);
                            }
                            currentLength--;
                        }
                    }
                    else
                    {
                        foreach (var item in GetOuterMostLayer())
                        {
                            Shrinkage(item);
                        }
                        currentLength--;
                    }
                }
            }

        }

        /// <summary>
        /// Loads the barrier_01 and barrier_02 bundles together and waits for both before reading
        /// their tiles. It then makes 400 random placement attempts between -currentLength + 3 and
        /// currentLength - 3. An attempt is dropped if its cell, or for a large barrier any cell
        /// from RectMapHelper.GetNeighbors, is already in _barrierDictionary, so fewer than 400
        /// barriers may be placed. Only the centre cell gets a tile on TilemapB; a large barrier is
        /// drawn at scale 3 and claims its neighbour cells in the dictionary only.
        /// </summary>
        async CTask GenerateStaticBarrier()
        {
            _barriers = new List<Tile>();
            using (ListComponent<CTask> tasks = ListComponent<CTask>.Create())
            {
                for (int i = 0; i < 2; i++)
                {
                    CTask task = ResourcesComponent.Instance.LoadBundleAsync($"barrier_0{i + 1}");
                    tasks.List.Add(task);
                }
                await CTaskHelper.WaitAll(tasks.List);
                for (int i = 0; i < 2; i++)
                {
                    _barriers.Add(ResourcesComponent.Instance.GetAsset($"barrier_0{i + 1}", $"barrier_0{i + 1}") as Tile);
                }
            }

            for (int i = 0; i < 400; i++)
            {
                int x = RandomHelper.RandomInt(-currentLength + 3, currentLength - 3);
                int y = RandomHelper.RandomInt(-currentLength + 3, currentLength - 3);
                // id picks one of the two loaded tiles; sizeType 1 is a single-cell barrier and 2
                // a large one.
                int id = RandomHelper.RandomInt(0, 2);
                int sizeType = RandomHelper.RandomInt(1, 3);
                Vector3Int mCellPos = new Vector3Int(x, y, 0);
                bool isOccupied = false;
                if (_barrierDictionary.ContainsKey(mCellPos)) { isOccupied = true; }
                if (sizeType == 2)
                {
                    foreach (var item in RectMapHelper.GetNeighbors(mCellPos))
                    {
                        if (_barrierDictionary.ContainsKey(item)) { isOccupied = true; }
                    }
                }
                if (!isOccupied)
                {
                    _tilemapB.SetTile(mCellPos, _barriers[id]);
                    if (_barrierDictionary.ContainsKey(mCellPos) == false)
                    {
                        _barrierDictionary.Add(mCellPos, true);
                    }

                    if (sizeType == 1)
                    {
                        _tilemapB.SetTransformMatrix(mCellPos, _scale1);
                    }
                    else if (sizeType == 2)
                    {
                        _tilemapB.SetTransformMatrix(mCellPos, _scale3);
                        foreach (var item in RectMapHelper.GetNeighbors(mCellPos))
                        {
                            if (_barrierDictionary.ContainsKey(item) == false)
                            {
                                _barrierDictionary.Add(item, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes 300 attempts with a wider margin of 10 cells and the same occupancy rule as static
        /// barriers, so props never overlap a static barrier's footprint or each other. Each
        /// accepted cell gets an item id from DropHelper.Drop and a BrokenPropComponent fetched at
        /// the cell centre, at scale 1 or 3 by size. The fetch tasks run together, and their
        /// results are stored only after all have finished. Props are not drawn on TilemapB, so
        /// they block paths only through _barrierDictionary.
        /// </summary>
        async CTask GenerateDynamicBarrier()
        {
            using (ListComponent<CTask<BrokenPropComponent>> tasks = ListComponent<CTask<BrokenPropComponent>>.Create())
            {
                for (int i = 0; i < 300; i++)
                {
                    int x = RandomHelper.RandomInt(-currentLength + 10, currentLength - 10);
                    int y = RandomHelper.RandomInt(-currentLength + 10, currentLength - 10);
                    Vector3Int mCellPos = new Vector3Int(x, y, 0);
                    int sizeType = RandomHelper.RandomInt(1, 3);
                    bool isOccupied = false;
                    if (_barrierDictionary.ContainsKey(mCellPos)) { isOccupied = true; }
                    if (sizeType == 2)
                    {
                        foreach (var item in RectMapHelper.GetNeighbors(mCellPos))
                        {
                            if (_barrierDictionary.ContainsKey(item)) { isOccupied = true; }
                        }
                    }
                    if (!isOccupied)
                    {
                        int itemConfigId = DropHelper.Drop(4);
                        bool stillOccupied = false;
                        if (!_barrierDictionary.ContainsKey(mCellPos))
                        {
                            if (sizeType == 2)
                            {
                                foreach (Vector3Int item in RectMapHelper.GetNeighbors(mCellPos))
                                {
                                    if (_barrierDictionary.ContainsKey(item))
                                    {
                                        stillOccupied = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            stillOccupied = true;
                        }
                        if (!stillOccupied)
                        {
                            if (_barrierDictionary.ContainsKey(mCellPos) == false)
                            {
                                _barrierDictionary.Add(mCellPos, true);
                            }
                            if (sizeType == 2)
                            {
                                foreach (Vector3Int item in RectMapHelper.GetNeighbors(mCellPos))
                                {
                                    if (_barrierDictionary.ContainsKey(item) == false)
                                    {
                                        _barrierDictionary.Add(item, true);
                                    }
                                }
                            }
                            if (sizeType == 1)
                            {
                                CTask<BrokenPropComponent> task = ComponentHelper.Fetch<BrokenPropComponent, int, Vector3, Vector3>(itemConfigId, CellToWorld(mCellPos) + _offset, Vector3.one, this, transform);
                                tasks.List.Add(task);
                            }
                            else
                            {
                                CTask<BrokenPropComponent> task = ComponentHelper.Fetch<BrokenPropComponent, int, Vector3, Vector3>(itemConfigId, CellToWorld(mCellPos) + _offset, Vector3.one * 3, this, transform);
                                tasks.List.Add(task);
                            }
                        }
                    }
                }
                await CTaskHelper.WaitAll<BrokenPropComponent>(tasks.List);
                foreach (CTask<BrokenPropComponent> item in tasks.List)
                {
                    _brokenPropComponents.Add(item.GetResult());
                }
            }
        }

        /// <summary>
        /// 清掉某个格子的障碍
        /// </summary>
        public void DelBarrier(Vector3 worldPos, bool isNeighbor = false)
        {
            // The world position is snapped to its cell with z = 0, which matches the dictionary
            // keys.
            DelBarrier(WorldToCell(worldPos), isNeighbor);
           
        }


        /// <summary>
        /// Removes from _barrierDictionary only, so IsBarrier and the dictionary part of Seek's
        /// closed list change, but a tile on TilemapB stays and GetStaticClosedList still closes
        /// its cell. With isNeighbor, the cells from RectMapHelper.GetNeighbors are removed and pos
        /// itself is kept; otherwise only pos is removed, and a missing key is logged rather than
        /// thrown.
        /// </summary>
        public void DelBarrier(Vector3Int pos, bool isNeighbor)
        {
            bool removed = false;
            if (isNeighbor)
            {
                foreach (Vector3Int item in RectMapHelper.GetNeighbors(pos))
                {
                    if (_barrierDictionary.ContainsKey(item))
                    {
                        _barrierDictionary.Remove(item);
                    }
                }
            }
            else
            {
                if (_barrierDictionary.ContainsKey(pos))
                {
                    removed = true;
                    _barrierDictionary.Remove(pos);
                }
                if (removed == false) { LogHelper.Log("不存在"); }
            }

        }

        /// <summary>
        /// A sand tile on TilemapC is what marks a cell as shrunk: IsShrinkageTile tests for it and
        /// Clear removes it.
        /// </summary>
        private void Shrinkage(Vector3Int cellPosition)
        {
            _tilemapC.SetTile(cellPosition, _sand);
        }


        /// <summary>
        /// Returns the stored ring list itself, not a copy; currentLength must be a key of _rings,
        /// 0 to length, or the indexer throws.
        /// </summary>
        private List<Vector3Int> GetOuterMostLayer()
        {
            return _rings[currentLength];
        }


        /// <summary>
        /// Puts every cell from -length to length on both axes into ring max(|x|,|y|), its square
        /// distance from the origin. Cell (3, -5) goes to ring 5; on diagonals such as (4, -4) the
        /// else branch uses |y|, which is the same value. Ring k holds 8k cells for k of 1 or more,
        /// and ring 0 holds only (0,0).
        /// </summary>
        private void SortLayer()
        {
            for (int i = -length; i <= length; i++)
            {
                for (int j = -length; j <= length; j++)
                {
                    Vector3Int mCellPos = new Vector3Int(i, j, 0);
                    if (Mathf.Abs(mCellPos.x) > Mathf.Abs(mCellPos.y))
                    {
                        if (_rings.TryGetValue(Mathf.Abs(mCellPos.x), out List<Vector3Int> ring) == false)
                        {
                            ring = new List<Vector3Int>();
                            _rings.Add(Mathf.Abs(mCellPos.x), ring);
                        }
                        ring.Add(mCellPos);
                    }
                    else
                    {
                        if (_rings.TryGetValue(Mathf.Abs(mCellPos.y), out List<Vector3Int> ring) == false)
                        {
                            ring = new List<Vector3Int>();
                            _rings.Add(Mathf.Abs(mCellPos.y), ring);
                        }
                        ring.Add(mCellPos);
                    }
                }
            }
        }
        /// <summary>
        /// 将世界坐标转化为单元格坐标
        /// </summary>
        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            // z is forced to 0 so the result can be used as a key in the dictionaries, whose keys
            // all have z = 0.
            Vector3Int cellPosition = _tilemapA.WorldToCell(worldPosition);
            cellPosition.z = 0;
            return cellPosition;
        }
        /// <summary>
        /// 将单元格坐标转化为世界坐标
        /// </summary>
        public Vector3 CellToWorld(Vector3Int cellPosition)
        {
            // Returns the cell's corner as Tilemap.CellToWorld gives it, not its centre; add
            // offset to get the centre.
            Vector3 world = _tilemapA.CellToWorld(cellPosition);
            world.z = 0;
            return world;
        }

        public bool IsShrinkageTile(Vector3 worldPosition)
        {
            return _tilemapC.GetTile(WorldToCell(worldPosition)) != null;
        }

        public bool IsShrinkageTile(Vector3Int cellPos)
        {
            return _tilemapC.GetTile(cellPos) != null;
        }

        public bool IsBarrier(Vector3 worldPosition)
        {
            return IsBarrier(WorldToCell(worldPosition));
        }

        /// <summary>
        /// Checks only the occupancy set, not TilemapB.
        /// </summary>
        public bool IsBarrier(Vector3Int cellPos)
        {
            return _barrierDictionary.ContainsKey(cellPos);
        }

        private void ClearMap(Tilemap tilemap)
        {
            for (int i = tilemap.origin.x; i < tilemap.size.x; i++)
            {
                for (int j = tilemap.origin.y; j < tilemap.size.y; j++)
                {
                    tilemap.SetTile(new Vector3Int(i, j, 0), null);
                }
            }
        }

        /// <summary>
        /// Resets a round: clears barrier occupancy and TilemapB, disposes the props and empties
        /// their list, and removes sand from every cell in _rings, which covers the whole -length
        /// to length square. TilemapA and the RectTile table are left as they are.
        /// </summary>
        public void Clear()
        {
            _barrierDictionary.Clear();
            ClearMap(_tilemapB);
            foreach (var item in _brokenPropComponents)
            {
                item.Dispose();
            }
            _brokenPropComponents.Clear();
            foreach (var itemList in _rings)
            {
                foreach (var item in itemList.Value)
                {
                    _tilemapC.SetTile(item, null);
                }
            }
        }

        private Dictionary<Vector3Int, RectTile> _tilemapDictionary;
        private List<RectTile> _staticClosedList = new List<RectTile>();

        /// <summary>
        /// 初始化地图
        /// </summary>
        private void InitMap()
        {
            // The RectTile table is built only once, for -105 to 104 on both axes (the upper bound
            // is exclusive); later calls skip the whole block, including the closed list below.
            if (_tilemapDictionary == null)
            {
                _tilemapDictionary = new Dictionary<Vector3Int, RectTile>();
                for (int i = -length - 5; i < length + 5; i++)
                {
                    for (int j = -length - 5; j < length + 5; j++)
                    {
                        //生成瓦片对象
                        RectTile tile = new RectTile();
                        //储存点位信息
                        tile.CellPosition = new Vector3Int(i, j, 0);
                        //记录世界坐标
                        tile.worldPos = CellToWorld(tile.CellPosition);
                        _tilemapDictionary.Add(tile.CellPosition, tile);
                    }
                }
                foreach (var item in _tilemapDictionary)
                {
                    //_tilemapB 代表不可移动的一个点位
                    if (_tilemapB.GetTile(item.Key) != null)
                    {
                        //将静态封闭列表中的点设置为不可到达
                        _staticClosedList.Add(item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cells to walk from origin to target, or an empty list when both are the same
        /// cell or no path exists. The first cell is dropped when it equals origin, so the list
        /// starts with the first move. StartGame must have run first, because Seek reads the
        /// RectTile table.
        /// </summary>
        public async CTask<List<Vector3Int>> Pathfinding(Vector3Int origin, Vector3Int target, List<Vector3Int> tempClose = null)
        {
            if (origin - target == Vector3Int.zero)
            {
                return new List<Vector3Int>();
            }
            List<Vector3Int> result = await Seek(origin, target, tempClose);
            // The result holds cell positions, compared with the origin cell as they are.
            if (result.Count > 0 && result[0] - origin == Vector3Int.zero)
            {
                result.RemoveAt(0);
            }
            if (result.Count == 0) { LogHelper.Log("无法抵达"); }
            return result;
        }

        /// <summary>
        /// Callback form of the same search; as async void it cannot be awaited, and the callback
        /// gets the list once Seek completes.
        /// </summary>
        public async void Pathfinding(Vector3Int origin, Vector3Int target, Action<List<Vector3Int>> callback, List<Vector3Int> tempClose = null)
        {
            if (origin - target == Vector3Int.zero)
            {
                callback?.Invoke(new List<Vector3Int>());
                return;
            }
            List<Vector3Int> result = await Seek(origin, target, tempClose);
            if (result.Count > 0 && result[0] - origin == Vector3Int.zero)
            {
                result.RemoveAt(0);
            }
            if (result.Count == 0) { LogHelper.Log("无法抵达"); }
            callback?.Invoke(result);
        }

        /// <summary>
        /// Limits the search to the padded box from GetAreaDictionary. The closed list is built
        /// from the TilemapB tiles in that box, every cell in _barrierDictionary anywhere on the
        /// map, and the extra tempClose cells, all of which must be in the RectTile table or the
        /// indexer throws. If the target is closed, the search is skipped and an empty list is
        /// returned.
        /// </summary>
        private async CTask<List<Vector3Int>> Seek(Vector3Int origin, Vector3Int target, List<Vector3Int> tempClose)
        {
            Dictionary<Vector3Int, RectTile> areaDictionary = GetAreaDictionary(origin, target);
            //获取静态封闭列表
            List<RectTile> staticClosedList = GetStaticClosedList(origin, target);
            List<Vector3Int> result = new List<Vector3Int>();
            RectTile startTile = null, endTile = null;
            try
            {
                foreach (KeyValuePair<Vector3Int, RectTile> item in areaDictionary)
                {

                    if (item.Key == origin)
                    {
                        startTile = item.Value;
                    }
                    if (item.Key == target)
                    {
                        endTile = item.Value;
                    }

                }
                foreach (var item in _barrierDictionary)
                {
                    // Static barrier centres are in both sources, so the list can hold the same
                    // tile twice.
                    staticClosedList.Add(_tilemapDictionary[item.Key]);
                }
                if (tempClose != null)
                {
                    foreach (var item in tempClose)
                    {
                        staticClosedList.Add(_tilemapDictionary[item]);
                    }
                }
                if (staticClosedList.Contains(endTile)) 
                {
                    LogHelper.Log("无法抵达");
                    return result;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
            //此处调用的Seek是 Pathfinding 类中的代码
            List<RectTile> rectTiles = await Mono.Pathfinding.Seek(startTile, endTile, staticClosedList, areaDictionary);
            foreach (var item in rectTiles)
            {
                result.Add(item.CellPosition);
            }
            return result;
        }

        /// <summary>
        /// Takes the bounding box of origin and target and pads it by 3, with exclusive upper
        /// bounds, so the box reaches 3 cells below the minimum and 2 above the maximum. For origin
        /// (0,0) and target (5,2), x runs from -3 to 7 and y from -3 to 4, which is 88 cells. Every
        /// such cell must exist in _tilemapDictionary.
        /// </summary>
        private Dictionary<Vector3Int, RectTile> GetAreaDictionary(Vector3Int origin, Vector3Int target)
        {
            Dictionary<Vector3Int, RectTile> areaDictionary = new Dictionary<Vector3Int, RectTile>();
            int minX = origin.x < target.x ? origin.x : target.x;
            int maxX = origin.x > target.x ? origin.x : target.x;
            int minY = origin.y < target.y ? origin.y : target.y;
            int maxY = origin.y > target.y ? origin.y : target.y;
            minX -= 3;
            minY -= 3;
            maxX += 3;
            maxY += 3;
            for (int i = minX; i < maxX; i++)
            {
                for (int j = minY; j < maxY; j++)
                {
                    Vector3Int cellPos = new Vector3Int(i, j, 0);
                    areaDictionary.Add(cellPos, _tilemapDictionary[cellPos]);
                }
            }
            return areaDictionary;
        }

        /// <summary>
        /// Walks the same box as GetAreaDictionary and closes each cell that has a TilemapB tile,
        /// which are the centres of static barriers.
        /// </summary>
        private List<RectTile> GetStaticClosedList(Vector3Int origin, Vector3Int target)
        {
            List<RectTile> areaList = new List<RectTile>();
            int minX = origin.x < target.x ? origin.x : target.x;
            int maxX = origin.x > target.x ? origin.x : target.x;
            int minY = origin.y < target.y ? origin.y : target.y;
            int maxY = origin.y > target.y ? origin.y : target.y;
            minX -= 3;
            minY -= 3;
            maxX += 3;
            maxY += 3;
            for (int i = minX; i < maxX; i++)
            {
                for (int j = minY; j < maxY; j++)
                {
                    Vector3Int cellPos = new Vector3Int(i, j, 0);
                    if (_tilemapB.GetTile(cellPos) != null)
                    {
                        areaList.Add(_tilemapDictionary[cellPos]);
                    }
                }
            }
            return areaList;
        }
    }
}
