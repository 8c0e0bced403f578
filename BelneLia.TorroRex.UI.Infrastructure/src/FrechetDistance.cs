/*
 * Measures how alike two point sequences are as curves, using the discrete Fréchet distance.
 * Distance first finds one bounding box around both sequences with GetSpace. It then maps every
 * point into that box so each axis runs from 0 to 100, and asks the memoised recursion C for the
 * cost of the last index pair. The table ca is shared by every recursive call: -1 marks a cell not
 * yet computed, and any other value is the cached result for that pair of prefixes. Both arrays
 * must hold at least one point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class FrechetDistance
    {
        public static double Distance(Point[] p, Point[] q)
        {
            // One box for both curves, so p and q are shifted and scaled by the same amounts and
            // stay comparable.
            Space space = GetSpace(p, q);
            double[,] ca = new double[p.Count(), q.Count()];
            for (int i = 0; i < p.Count(); i++)
            {
                for (int j = 0; j < q.Count(); j++)
                {
                    // -1 marks an uncomputed cell; every real distance is zero or more, which is
                    // what the > -1 test in C relies on.
                    ca[i, j] = -1;
                }
            }
            List<Point> pointsNew = new List<Point>();
            foreach (Point point in p)
            {
                Point np = new Point();
                // X and Y are scaled separately, so the result is in percent of the box on each
                // axis, not in input units. Example: with a box of X 0..10 and Y 0..10, the point
                // (10,0) becomes (100,0). An axis of zero extent collapses every coordinate on it
                // to 0 instead of dividing by zero.
                np.X = space.Width == 0 ? 0 : 100 * (point.X - space.X1) / space.Width;
                np.Y = space.Height == 0 ? 0 : 100 * (point.Y - space.Y1) / space.Height;
                pointsNew.Add(np);
            }
            List<Point> qointsNew = new List<Point>();
            foreach (Point point in q)
            {
                Point np = new Point();
                np.X = space.Width == 0 ? 0 : 100 * (point.X - space.X1) / space.Width;
                np.Y = space.Height == 0 ? 0 : 100 * (point.Y - space.Y1) / space.Height;
                qointsNew.Add(np);
            }
            // Starts from the last index pair, and C fills the table back toward (0,0). With an
            // empty array the index is -1 and the lookup throws. Worked: p (0,0),(10,0) and q
            // (0,10),(10,10) normalise to (0,0),(100,0) and (0,100),(100,100), and the result is
            // 100.
            return C(ca, pointsNew.ToArray(), qointsNew.ToArray(), p.Count() - 1, q.Count() - 1);
        }

        /// <summary>
        /// Scans both arrays for the smallest and largest X and Y. NegativeInfinity stands for "not
        /// yet set", so the first point seeds both the minimum and the maximum.
        /// </summary>
        private static Space GetSpace(Point[] p, Point[] q)
        {
            double x2 = Double.NegativeInfinity;
            double x1 = Double.NegativeInfinity;

            double y2 = Double.NegativeInfinity;
            double y1 = Double.NegativeInfinity;

            for (int i = 0; i < p.Count(); i++)
            {
                double x = p[i].X;
                if (Double.IsNegativeInfinity(x1))
                {
                    x1 = x;
                }
                else
                {
                    if (x < x1)
                    {
                        x1 = x;
                    }
                }
                if (Double.IsNegativeInfinity(x2))
                {
                    x2 = x;
                }
                else 
                {
                    if (x > x2)
                    {
                        x2 = x;
                    }
                }
                double y = p[i].Y;
                if (Double.IsNegativeInfinity(y1))
                {
                    y1 = y;
                }
                else
                {
                    if (y < y1)
                    {
                        y1 = y;
                    }
                }
                if (Double.IsNegativeInfinity(y2))
                {
                    y2 = y;
                }
                else
                {
                    if (y > y2)
                    {
                        y2 = y;
                    }
                }
            }

            for (int i = 0; i < q.Count(); i++)
            {
                double x = q[i].X;
                if (Double.IsNegativeInfinity(x1))
                {
                    x1 = x;
                }
                else
                {
                    if (x < x1)
                    {
                        x1 = x;
                    }
                }
                if (Double.IsNegativeInfinity(x2))
                {
                    x2 = x;
                }
                else
                {
                    if (x > x2)
                    {
                        x2 = x;
                    }
                }
                double y = q[i].Y;
                if (Double.IsNegativeInfinity(y1))
                {
                    y1 = y;
                }
                else
                {
                    if (y < y1)
                    {
                        y1 = y;
                    }
                }
                if (Double.IsNegativeInfinity(y2))
                {
                    y2 = y;
                }
                else
                {
                    if (y > y2)
                    {
                        y2 = y;
                    }
                }
            }


            // X1 and Y1 hold the minima and X2 and Y2 the maxima; with no points at all, every
            // corner stays NegativeInfinity.
            Space space = new Space() { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2 };

            return space;
        }

        /// <summary>
        /// Straight-line distance, e.g. (0,0) to (3,4) gives 5.
        /// </summary>
        public static double euc_dist(Point a, Point b)
        {
            return Math.Sqrt(Math.Pow((a.X - b.X), 2) + Math.Pow((a.Y - b.Y), 2));
        }

        /// <summary>
        /// Returns the coupling cost of the prefixes p[0..i] and q[0..j]: the larger of the current
        /// pair's distance and the cheapest of the predecessor cells. Each cell is stored in ca, so
        /// it is computed once; the recursion depth grows with i + j.
        /// </summary>
        public static double C(double[,] ca, Point[] p, Point[] q, int i, int j)
        {
            if (ca[i, j] > -1)
            {
                return ca[i, j];
            }
            else if (i == 0 && j == 0)
            {
                ca[i, j] = euc_dist(p[0], q[0]);
            }
            else if (i > 0 && j == 0)
            {
                // Along the first column q stays at its first point, so the cost is the largest
                // distance met so far.
                ca[i, j] = Math.Max(C(ca, p, q, i - 1, 0), euc_dist(p[i], q[0]));
            }
            else if (i == 0 && j > 0)
            {
                ca[i, j] = Math.Max(C(ca, p, q, 0, j - 1), euc_dist(p[0], q[j]));
            }
            else if (i > 0 && j > 0)
            {
                // Steps back in p, in both, or in q, and keeps the cheapest. In the worked case,
                // cells of 141.42, 100 and 141.42 give 100, and the pair distance of 100 leaves
                // the result at 100.
                double a = new[] { C(ca, p, q, i - 1, j), C(ca, p, q, i - 1, j - 1), C(ca, p, q, i, j - 1) }.Min();
                ca[i, j] = Math.Max(a, euc_dist(p[i], q[j]));
            }
            else
            {
                ca[i, j] = double.PositiveInfinity;
            }
            return ca[i, j];
        }
    }

    /// <summary>
    /// Axis-aligned box given by two corners.
    /// </summary>
    public class Space { 
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double Width { 
            // Abs keeps the width non-negative whatever the order of X1 and X2.
            get {return Math.Abs(X2 - X1);}
        }
        public double Height {
            get { return Math.Abs(Y2 - Y1); }
        }
    }
}
