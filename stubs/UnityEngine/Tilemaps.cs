// Stand-in for the Unity engine's tilemaps, which cannot run here: cells of one world unit, the
// cell (0, 0) with its lower left corner at the tilemap's position.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// Unit cells, with cell z set to 0 and world z taken from the transform, unlike Unity, whose
    /// tilemap conversions also apply the grid's cell size and layout and the transform's rotation
    /// and scale.
    /// </summary>
    public class TileBase : Object
    {
    }

    public class Tile : TileBase
    {
        public enum ColliderType
        {
            None, Sprite, Grid,
        }

        public Sprite sprite;
        public ColliderType colliderType;
    }

    public class Tilemap : Behaviour
    {
        internal Dictionary<Vector3Int, TileBase> cells = new Dictionary<Vector3Int, TileBase>();
        public Color color = Color.white;
        [NonSerialized] internal int version;

        public TileBase GetTile(Vector3Int position) => cells.TryGetValue(position, out TileBase tile) ? tile : null;

        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) cells.Remove(position);
            else cells[position] = tile;
            version++;
        }

        public void ClearAllTiles()
        {
            cells.Clear();
            version++;
        }

        public Vector3Int WorldToCell(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3Int((int)Math.Floor(position.x - origin.x), (int)Math.Floor(position.y - origin.y), 0);
        }

        public Vector3 CellToWorld(Vector3Int cell)
        {
            Vector3 origin = transform.position;
            return new Vector3(origin.x + cell.x, origin.y + cell.y, origin.z);
        }
    }
}
