/*
 * Represents points as optional latitude and longitude, groups them in an observable collection,
 * and defines an axis-aligned box from a top-left and a bottom-right point. CoordinateRect checks
 * the corner order once when it is built. Encloses then tests a point against both corners,
 * counting the edges as inside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Weather
{
    public class Coordinate: AbstractModel
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }

    public class CoordinateCollection : ObservableCollection<Coordinate>
    {
        public CoordinateCollection(){}
        public CoordinateCollection(IEnumerable<Coordinate> coords)
        {
            foreach(var c in coords)
            {
                this.Add(c);
            }
        }
    }

    public class CoordinateRect
    {
        /// <summary>
        /// Creates a Rect
        /// </summary>
        /// <param name="topLeftCoordinate">Top Left Coordinate</param>
        /// <param name="bottomRightCoordinate">Bottom Right Coordinate</param>
        /// <exception cref="ArgumentException">Thrown if top left and bottom right coordinates are not correctly positioned</exception>
        public CoordinateRect(Coordinate topLeftCoordinate, Coordinate bottomRightCoordinate)
        {
            // The top-left corner must be no farther east and no farther south than the
            // bottom-right. For example, (45, -90) and (40, -80) pass, while swapping them throws.
            // Comparisons involving a null latitude or longitude are false, so such corners pass
            // this check.
            if (topLeftCoordinate.Longitude > bottomRightCoordinate.Longitude || topLeftCoordinate.Latitude < bottomRightCoordinate.Latitude)
            {
                throw new ArgumentException("Coordinates are not correctly positioned as top left(first arg) and bottom right(second arg)");
            }
            TopLeft = topLeftCoordinate;
            BottomRight = bottomRightCoordinate;
        }

        public Coordinate TopLeft { get; private set; }
        public Coordinate BottomRight { get; private set; }

        public bool Encloses(Coordinate coordinate)
        {
            // Lifted comparisons are false when any value involved is null, so a point or corner
            // with a null part is never enclosed. For example, (42, -85) lies inside (45,
            // -90)–(40, -80).
            return (coordinate.Latitude <= TopLeft.Latitude &&
                    coordinate.Latitude >= BottomRight.Latitude &&
                    coordinate.Longitude >= TopLeft.Longitude &&
                    coordinate.Longitude <= BottomRight.Longitude);
        }
    }
}
