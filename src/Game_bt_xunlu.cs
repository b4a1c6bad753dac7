/*
 * Grid path search for click-to-walk. RoadFind runs an A*-style search over its byte map R,
 * indexed [y, x], where 0 cells are never entered. Open_List and Close_List hold Point nodes whose
 * father links form the route. FindWay may move the start point to the player's last safe tile
 * before do_FindWay expands nodes and walks the father links back into ways.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Game
{
    public class RoadFind
    {
        /// <summary>
        /// Width and height used to keep neighbours on the map; R is indexed [y, x] within them.
        /// </summary>
        public int x_line = 1;
        public int y_line = 1;

        public List<Point> ways = new List<Point>();

        /// <summary>
        /// Cells that are 0 are never entered, and do_FindWay writes 3 into each cell it walks back
        /// through.
        /// </summary>
        public byte[,] R = new byte[,] {
            {1, 1}
        };

        /// <summary>
        /// Search state. Both lists start empty and nothing in this class clears them, so an
        /// instance carries one search.
        /// </summary>
        private List<Point> Open_List = new List<Point>();
        private List<Point> Close_List = new List<Point>();

        //获取Open列表中F值最小的节点
        private Point GetMinFFromOpenList()
        {
            // Linear scan for the lowest G + H. On a tie the earlier node wins, because only a
            // strictly smaller sum replaces temp. It returns null only for an empty list.
            Point temp = null;
            //判断F 
            for (int i = 0; i < Open_List.Count; i++)
            {
                if (temp == null || (temp.G + temp.H) > (Open_List[i].G + Open_List[i].H))
                {
                    temp = Open_List[i];
                }
            }
            return temp;
        }

        //检查是不是障碍
        private bool IsBar(Point p, byte[,] map)
        {
            if (map[p.y, p.x] == 0) return true;
            return false;
        }

        //该点是否存在于close列表
        private bool IsInCloseList(int x, int y)
        {
            for (int i = 0; i < Close_List.Count; i++)
            {
                if (Close_List[i].x == x && Close_List[i].y == y) return true;
            }
            return false;
        }

        //从close列表获取该点
        private Point GetPointFromCloseList(int x, int y)
        {
            for (int i = 0; i < Close_List.Count; i++)
            {
                if (Close_List[i].x == x && Close_List[i].y == y) return Close_List[i];
            }
            return null;
        }

        //该点是否存在于open列表
        private bool IsInOpenList(int x, int y)
        {
            for (int i = 0; i < Open_List.Count; i++)
            {
                if (Open_List[i].x == x && Open_List[i].y == y) return true;
            }
            return false;
        }

        //从open列表获取该点
        private Point GetPointFromOpenList(int x, int y)
        {
            for (int i = 0; i < Open_List.Count; i++)
            {
                if (Open_List[i].x == x && Open_List[i].y == y) return Open_List[i];
            }
            return null;
        }

        //判断当前点在横向纵向上距离起始点1,在斜角上距离起始点14000
        private int GetG(Point p)
        {
            // CheckP8 only creates orthogonal neighbours, so the diagonal cost never applies and G
            // equals the step count from the start.
            if (p.father == null)
            {
                return 0;
            }
            else
            {
                if (p.x == p.father.x || p.y == p.father.y) return (p.father.G + 1);
                else return (p.father.G + 14000);
            }
        }

        //得到H值，F=G+H，H=x+y
        private int GetH(Point p, Point pb)
        {
            // Manhattan distance; for example, (1,2) to (4,6) gives 3 + 4 = 7.
            return Mathf.Abs(p.x - pb.x) + Mathf.Abs(p.y - pb.y);
        }

        //探查横向纵向的相邻点
        private void CheckP8(Point p0, byte[,] map, Point pa, ref Point pb)
        {
            // Scans the 3x3 block, but only the four orthogonal neighbours inside the map pass the
            // tests. A new open cell is added with its G and its H toward pb. A cell already open
            // is given p0 as its father when that lowers its G.
            for (int x = p0.x - 1; x <= p0.x + 1; x++)
            {
                for (int y = p0.y - 1; y <= p0.y + 1; y++)
                {
                    if (x >= 0 && x < x_line && y >= 0 && y < y_line)
                    {
                        if (x != p0.x || y != p0.y)
                        {
                            if (x == p0.x || y == p0.y)
                            {
                                // 不是障碍物
                                if (map[y, x] != 0)
                                {
                                    // 不应该在close里面
                                    if (!IsInCloseList(x, y))
                                    {
                                        // 已经在Open里面了
                                        if (IsInOpenList(x, y))
                                        {
                                            //检查是不是最近的路线
                                            Point pp = GetPointFromOpenList(x, y);
                                            int ppf = 0;
                                            if (p0.x == pp.x || p0.y == pp.y)
                                            {
                                                ppf = p0.G + 1;
                                            }
                                            else ppf = p0.G + 14000;
                                            // Re-parenting removes and re-adds the node, moving it
                                            // to the end of Open_List, which affects tie order in
                                            // GetMinFFromOpenList.
                                            if (ppf < pp.G)
                                            {
                                                Open_List.Remove(pp);
                                                pp.father = p0;
                                                pp.G = ppf;
                                                Open_List.Add(pp);
                                            }
                                        }
                                        else
                                        {
                                            //加入到OPEN表里面去
                                            Point tep = new Point();
                                            tep.x = x;
                                            tep.y = y;
                                            tep.father = p0;
                                            tep.G = GetG(tep);
                                            tep.H = GetH(tep, pb);
                                            Open_List.Add(tep);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the player stands on an unwalkable tile and a safe tile has been recorded, pa is
        /// set to last_safe_x/y. Point is a class, so the caller's own object changes too.
        /// </summary>
        public void FindWay(Point pa, Point pb)
        {

            if (!GetInstence().GetCanWalkSpace(LorvaLor.GetInstence().GetPlayer().x, LorvaLor.GetInstence().GetPlayer().y))
            {
                if (GetInstence().last_safe_x != -1)
                {
                    pa.x = GetInstence().last_safe_x;
                    pa.y = GetInstence().last_safe_y;
                }
            }
            do_FindWay(pa, pb);
        }

        public void do_FindWay(Point pa, Point pb)
        {
            // A blocked start gives an empty route.
            if (R[pa.y, pa.x] == 0)
            {
                ways = new List<Point>();
            }
            else
            {
                Open_List.Add(pa);
                // The loop stops as soon as pb enters the open list, not when it is expanded. An
                // unreachable goal empties the open list and leaves ways empty.
                while (!IsInOpenList(pb.x, pb.y) && Open_List.Count != 0)
                {
                    Point tem = GetMinFFromOpenList();
                    if (tem == null) return;

                    Open_List.Remove(tem);
                    Close_List.Add(tem);
                    CheckP8(tem, R, pa, ref pb);
                }
                // Walks the father links from pb. pb itself is skipped, each intermediate cell is
                // appended, each father reached is marked 3 in R, and pa is appended last once pb
                // was found. For a route pa, c1, c2, pb this gives ways = [c2, c1, pa], so ways[0]
                // is the cell next to pb.
                Point best = GetPointFromOpenList(pb.x, pb.y);
                bool findend = false;
                while (best != null && best.father != null)
                {
                    if (best.x == pb.x && best.y == pb.y)
                    {
                        findend = true;
                    }
                    else
                    {
                        var p1 = new Point();
                        p1.x = best.x;
                        p1.y = best.y;
                        ways.Add(p1);
                    }
                    best = best.father;
                    R[best.y, best.x] = 3;
                }
                if (findend)
                {
                    var p2 = new Point();
                    p2.x = pa.x;
                    p2.y = pa.y;
                    ways.Add(p2);
                }
            }
        }

        /// <summary>
        /// Logs R with the top row first; 1, 3 and 4 get their own symbols and anything else prints
        /// as 0.
        /// </summary>
        public void PrintMap()
        {
            string c = string.Empty;
            for (int i = y_line -1; i >= 0; i--)
            {
                for (int j = 0; j < x_line; j++)
                {
                    if (R[i, j] == 1) {
                        c += " 1";
                    } else if (R[i, j] == 3)
                    {
                        c += " 3";
                    }
                    else if (R[i, j] == 4)
                    {
                        c += " ○";
                    }
                    else
                    {
                        c += " 0";
                    }
                }
                 c += "\n";
            }
            Debug.Log(c);
        }
    }

    /// <summary>
    /// Search node: cell x/y, cost G from the start, estimate H to the goal, and the father link
    /// used for the walk back.
    /// </summary>
    public class Point
    {
        public int y;
        public int x;
        public int G;
        public int H;
        public Point father;
        public Point()
        {

        }
        public Point(int x0, int y0, int G0, int H0, Point F)
        {
            this.x = x0;
            this.y = y0;
            this.G = G0;
            this.H = H0;
            this.father = F;
        }
    }

}
