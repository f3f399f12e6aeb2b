/*
 * A*-style route search over a grid of RectTile cells, run on a thread-pool thread through
 * Task.Run. Seek expands the four neighbours given by RectMapHelper.neighbor4. Each step costs 1
 * (BasicG), h is the straight-line world distance to the target, and the open tile with the
 * smallest g+h is tried next. The G, H and parent values are written onto the tiles themselves, so
 * they persist on the dictionary's tiles after a search. The route is rebuilt by walking parent
 * links from the target back to the origin, then reversed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core;
using UnityEngine;

namespace Mono
{

    public class Pathfinding
    {
        /// <summary>
        /// 异步寻路
        /// </summary>
        /// <param name="origin">起点</param>
        /// <param name="target">终点</param>
        /// <param name="closedList">障碍</param>
        /// <param name="dictionary">搜索表格</param>
        //"寻路不能在此在此表中移动，此表中应包含地图格子与敌人目标（人和怪）所占据的格子"
        /// <returns>返回路线</returns>
        public static async CTask<List<RectTile>> Seek(RectTile origin, RectTile target, List<RectTile> closedList,
            Dictionary<Vector3Int, RectTile> dictionary)
        {
            var route = new List<RectTile>();

            var searchList = new List<RectTile>();
            var obstaclesList = new List<RectTile>();
            
            // The caller's list is copied so that adding visited tiles here leaves it unchanged.
            obstaclesList.AddRange(closedList);

            var current = origin;

            var found = false;
            
            await Task.Run(() =>
            {
                searchList.Add(current);

                while (!found)
                {
                    searchList.Remove(current);
                    // The current tile is closed before its neighbours are expanded, so it is
                    // never reopened. If the origin is the target, the target is closed at once
                    // and the search exhausts the reachable area, returning an empty route.
                    obstaclesList.Add(current);

                    foreach (var t in RectMapHelper.neighbor4)
                    {
                        if (dictionary.ContainsKey(current.CellPosition + t))
                        {
                            var rt = dictionary[current.CellPosition + t];

                            if (rt != null && !obstaclesList.Contains(rt))
                            {
                                // The target is accepted the moment it appears as a neighbour,
                                // without comparing costs. A target that is in the closed list is
                                // never reached.
                                if (rt == target)
                                {
                                    found = true;
                                    rt.parent = current;
                                    // This break only leaves the foreach; the while loop then ends
                                    // because found is true.
                                    break; 
                                }

                                if (searchList.Contains(rt))
                                {
                                    // This relaxes a tile that is already open. Example: the tile
                                    // has G 5 and current has G 3, so 1+3=4 is less than 5 and the
                                    // tile is re-parented to current.
                                    var g = rt.BasicG() + current.GetG();
                                    if (g < rt.GetG())
                                    {
                                        rt.SetG(g);
                                        rt.parent = current;
                                    }
                                }
                                else
                                {
                                    searchList.Add(rt);

                                    rt.SetG(rt.BasicG() + current.GetG());
                                    // H is computed only when a tile is first opened, since the
                                    // target does not move during the search.
                                    rt.SetH(rt.CalculateH(target.worldPos));
                                    rt.parent = current;
                                }
                            }
                        }
                    }
                    
                    // When the open list runs dry, no path exists; found stays false and an empty
                    // route is returned.
                    if (searchList.Count <= 0)
                    {
                        break;
                    }

                    // Sorts ascending by f=g+h, so index 0 is the cheapest open tile.
                    searchList.Sort((left, right) =>
                    {
                        var leftF = left.GetG() + left.GetH();
                        var rightF = right.GetG() + right.GetH();

                        return (leftF > rightF) ? 1 : ((leftF < rightF) ? -1 : 0);
                    });

                    // The chosen tile stays in searchList until the next iteration removes it.
                    current = searchList[0];
                } 
            });

            if (found)
            {
                var next = target;

                // The walk starts at the target, so the route is built from the target back
                // towards the origin.
                while (next != origin)
                {
                    route.Add(next);
                    next = next.parent;
                    try
                    {
                        // A broken chain aborts the search with an empty route: a missing parent,
                        // a tile that is its own parent, or a tile reached twice.
                        if (next == null || next == next.parent || route.Contains(next))
                        {
                            LogHelper.Log("路线错误！本次不寻路失败");
                            route.Clear();
                            return route;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        throw;
                    }
                }

                // The origin is added too, so the route includes both of its ends.
                route.Add(next);
            }

            // Reversal puts the origin first. When no path was found, the list is already empty.
            route.Reverse();
            
            return route;
        }
    }
}
