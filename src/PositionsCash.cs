/*
 * Buckets objects that report a position into a grid of square sectors laid over the XZ plane of a
 * fixed world bounds, so nearby objects are found without scanning them all. Callers report every
 * move through OnPositionUpdated and every removal through OnDispose. prevPositions keeps each
 * object's last reported position, which is how the sector to leave is found. Queries take whole
 * sectors around a point and then filter them by distance or by bounds.
 */
using System.Collections.Generic;
using System.Linq;
using Logic = Milelix.Rpg.Logic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class PositionsCash<T> where T : IPositionGetter
    {
        /// <summary>
        /// Grid indexed [x, z]. Queries hand these lists out lazily, so updating positions while a
        /// query result is still being enumerated makes List throw.
        /// </summary>
        private List<T>[,] cash;
        private Dictionary<T, Vector3> prevPositions;
        private readonly float sectorSize;
        private int sizeX;
        private int sizeZ;
        private Bounds _allWorldBounds;

        public PositionsCash(Bounds allWorldBounds, float sectorSize = 10f)
        {
            _allWorldBounds = allWorldBounds;
            this.sectorSize = sectorSize;
            prevPositions = new Dictionary<T, Vector3>();
            // Truncates: a bounds 105 wide with sectorSize 10 gives 10 columns.
            sizeX = (int) (_allWorldBounds.size.x / sectorSize);
            sizeZ = (int) (_allWorldBounds.size.z / sectorSize);
            cash = new List<T>[sizeX, sizeZ];
            for (var x = 0; x < sizeX; x++)
            {
                for (var z = 0; z < sizeZ; z++)
                {
                    cash[x, z] = new List<T>();
                }
            }
        }

        public IEnumerable<T> GetClosest(Vector3 position, float minRadius)
        {
            return GetSectors(position, minRadius).SelectMany(sector => sector);
        }

        public IEnumerable<T> GetInRadius(Vector3 position, float radius)
        {
            foreach (var model in GetClosest(position, radius))
            {
                // The gathered sectors can hold objects farther than radius, so each one is
                // checked by its exact distance.
                if (Vector3.Distance(position, model.Position) < radius)
                {
                    yield return model;
                }
            }
        }

        public IEnumerable<T> GetInBounds(Bounds bounds)
        {
            // Sectors are picked from half the larger XZ side, and Contains then also checks Y.
            foreach (var model in GetClosest(bounds.center, Mathf.Max(bounds.size.x, bounds.size.z) / 2))
            {
                if (bounds.Contains(model.Position))
                {
                    yield return model;
                }
            }
        }

        private IEnumerable<IEnumerable<T>> GetSectors(Vector3 position, float minRadius)
        {
            var x = GetX(position);
            var z = GetZ(position);

            // There is always at least one ring of neighbours. minRadius 15 and sectorSize 10 give
            // 2, a 5x5 block whose edge is at least 20 from any point in the centre sector.
            var sectorRadius = (int) (minRadius / sectorSize + 1);
            for (var dx = x - sectorRadius; dx <= x + sectorRadius; dx++)
            {
                for (var dz = z - sectorRadius; dz <= z + sectorRadius; dz++)
                {
                    if (dx < 0 || dz < 0 || dx >= sizeX || dz >= sizeZ)
                    {
                        continue;
                    }

                    yield return cash[dx, dz];
                }
            }
        }

        /// <summary>
        /// Sector index from the offset to the bounds' minimum corner. With centre 0, size 100 and
        /// sectorSize 10, x -50 maps to 0 and x 49.9 to 9. Not clamped here; GetSectors skips
        /// indices outside the grid.
        /// </summary>
        private int GetX(Vector3 p) => (int) ((p.x + _allWorldBounds.extents.x - _allWorldBounds.center.x) / sectorSize);
        private int GetZ(Vector3 p) => (int) ((p.z + _allWorldBounds.extents.z - _allWorldBounds.center.z) / sectorSize);
        private List<T> GetSector(Vector3 position)
        {
            // Positions outside the bounds belong to no sector. Callers handle the null with ?.,
            // so such objects are kept only in prevPositions.
            if (!_allWorldBounds.Contains(position))
            {
                return null;
            }
            // A point on the far edge of the bounds, or in the truncated remainder, goes to the
            // last sector.
            var x = Mathf.Min(GetX(position), sizeX - 1);
            var z = Mathf.Min(GetZ(position), sizeZ - 1);
            return cash[x, z];
        }

        public void OnPositionUpdated(T model)
        {
            List<T> prevSector = null;
            if (prevPositions.ContainsKey(model))
            {
                // Unity's Vector3 == is approximate, so a tiny move is ignored and the stored
                // position is left as it was.
                if (model.Position == prevPositions[model])
                {
                    return;
                }
                
                prevSector = GetSector(prevPositions[model]);
                prevPositions[model] = model.Position;
            }
            else
            {
                prevPositions.Add(model, model.Position);
            }

            var newSector = GetSector(model.Position);
            // Covers a move within one sector, and also an object that was and stays outside the
            // bounds, where both are null.
            if (newSector == prevSector)
            {
                return;
            }

            if (model is UnitState unitState && Logic.GameState.World.PlayerUnit != unitState && unitState.Id == 1022)
            {
                Debug.Log(string.Format("id:{0}; Sector X:{1}; Y:{2};", unitState.Id, GetX(model.Position), GetZ(model.Position)));
            }
            prevSector?.Remove(model);
            newSector?.Add(model);
        }

        public void OnDispose(T model)
        {
            if (!prevPositions.ContainsKey(model))
            {
                return;
            }
            
            // Uses the stored position, not the current one, because that is the sector the object
            // was last put in.
            GetSector(prevPositions[model])?.Remove(model);
            prevPositions.Remove(model);
        }
    }
}
