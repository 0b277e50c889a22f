/*
 * Contract for a generated map: its size, its cell grid, map-wide misc keys, and the generation
 * steps.
 */
namespace LabyrinthGenerator
{
    public interface IMap
    {
        int Width { get; }

        int Height { get; }

        ICell[,] Cells { get; }

        void AddMiscKey(int key, bool initialValue, int layer);

        void RemoveMiscKey(int key);

        void GenerateMap(MapGenerator generator);

        void GenerateLevelItems(LevelItemGenerator generator);
    }
}
