/*
 * Holds the map type choice, a factory that builds the matching map, and the setting objects that
 * size a map and place level items. Each map's GenerateMap casts its generator argument to its own
 * settings type.
 */
using System.Collections.Generic;

namespace LabyrinthGenerator
{
    public enum MapType
    {
        Castle,
        Explorer
    }

    public class MapFactory
    {
        public static IMap CreateMap(MapType type)
        {
            switch (type)
            {
                case MapType.Castle:
                    return new CastleMap();
                case MapType.Explorer:
                    return new ExplorerMap();
            }
            // Reached only for values outside the enum, which yield null.
            return null;
        }
    }

    public class LevelItemGenerator
    {
        public int ChunkWidthCount { get; set; }

        public int ChunkHeightCount { get; set; }

        public int Layer { get; set; }

        public int Item { get; set; }

        public int TotalItemsCount { get; set; }

        public int MaxCountPerChunk { get; set; }

        /// <summary>
        /// Misc keys that must all be false for a cell to receive an item.
        /// </summary>
        public List<int> Restrictions { get; set; }
    }

    public class MapGenerator
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class CastleMapGenerator : MapGenerator
    {
        public int ChunkSize { get; set; }
    }

    public class ExplorerMapGenerator : MapGenerator
    {
        public int ChunkSize { get; set; }

        /// <summary>
        /// How many repeat moves the explorer walk may make in one direction before that direction
        /// is avoided.
        /// </summary>
        public int MaxDirectionCounter { get; set; }
    }
}
