/*
 * Ordered route of map points, read from the points array of a JSON node.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Pve;
using Belvevik.Kotr.Exceptions;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model.WorldMap {
    public class TravelPath {

        /// <summary>
        /// Stores the given list reference, so later changes to that list show through Points.
        /// </summary>
        public TravelPath(List<MapPoint> points) {
            Points = points;
        }

        public List<MapPoint> Points { get; protected set; }

        public static TravelPath FromJson(JsonNode json) {
            List<MapPoint> pointList = new List<MapPoint>();

            ArrayList pointJson = json.GetField("points").list;
            foreach (JsonNode value in pointJson) {
                // Null entries are dropped; the others keep their order in the JSON array.
                if (value.type == JsonNode.Type.NULL) {
                    continue;
                }
                pointList.Add(MapPoint.FromJson(value));
            }

            return new TravelPath(pointList);
        }
    }
}
