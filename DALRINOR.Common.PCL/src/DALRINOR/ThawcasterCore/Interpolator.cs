/*
 * Estimates a value at a point from the values known at three nearby points, using barycentric
 * (linear) interpolation. Interpolate first checks that it got exactly three points and three
 * values. It then asks GetBarymetricCoordinates for the target's weights against that triangle and
 * returns the weighted sum of the values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DALRINOR.ThawcasterCore
{
    public static class Interpolator
    {
        public static double Interpolate(List<Point> nearestPoints, List<double> nearestValues, Point targetPoint)
        {
            if (nearestPoints.Count() != 3 || nearestValues.Count() != 3)
            {
                throw new ArgumentOutOfRangeException("Must specify three nearby points!");
            }

            var baryCoords = GetBarymetricCoordinates(nearestPoints, targetPoint);
            return nearestValues[0] * baryCoords[0] + nearestValues[1] * baryCoords[1] + nearestValues[2] * baryCoords[2];
        }

        public static List<double> GetBarymetricCoordinates(List<Point> vertexes, Point target)
        {
            if (vertexes.Count() != 3)
            {
                throw new ArgumentOutOfRangeException("Must specify three vertexes!");
            }

            // Weights come from the signed-area formula over a shared denominator. That
            // denominator is zero when the three vertexes are collinear, and the double division
            // then yields infinity or NaN rather than throwing. Example: vertexes (0,0), (10,0),
            // (0,10) with target (2,3) give 50/100 = 0.5 here and 20/100 = 0.2 next.
            double lambda1
                = (double)((vertexes[1].Y - vertexes[2].Y) * (target.X - vertexes[2].X) +
                    (vertexes[2].X - vertexes[1].X) * (target.Y - vertexes[2].Y)) /
                  ((vertexes[1].Y - vertexes[2].Y) * (vertexes[0].X - vertexes[2].X) +
                    (vertexes[2].X - vertexes[1].X) * (vertexes[0].Y - vertexes[2].Y));

            double lambda2
                = (double)((vertexes[2].Y - vertexes[0].Y) * (target.X - vertexes[2].X) +
                    (vertexes[0].X - vertexes[2].X) * (target.Y - vertexes[2].Y)) /
                  ((vertexes[1].Y - vertexes[2].Y) * (vertexes[0].X - vertexes[2].X) +
                    (vertexes[2].X - vertexes[1].X) * (vertexes[0].Y - vertexes[2].Y));

            // The three weights sum to one, so the example gives 0.3 here; a target outside the
            // triangle gets at least one negative weight.
            double lambda3 = 1 - lambda1 - lambda2;

            return new List<double>() { lambda1, lambda2, lambda3 };
        }
    }
}
