// Stand-in for the Unity engine (UnityEngine): Terrain and its data (size, splat textures, alphamaps). Not the real engine.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;

        // The first live, enabled terrain of the scene.
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain t in FindObjectsOfType<Terrain>())
                    if (t.enabled && t.gameObject.activeInHierarchy) return t;
                return null;
            }
        }
    }

    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000, 600, 1000);
        public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
        // Host side: the weight of each splat texture at [y, x, layer].
        public float[,,] Alphamaps = new float[1, 1, 0];

        public int alphamapWidth => Alphamaps.GetLength(1);
        public int alphamapHeight => Alphamaps.GetLength(0);
        public int alphamapLayers => Alphamaps.GetLength(2);

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var map = new float[height, width, alphamapLayers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < alphamapLayers; l++)
                        map[j, i, l] = Alphamaps[y + j, x + i, l];
            return map;
        }
    }

    [System.Serializable]
    public class SplatPrototype
    {
        public Texture2D texture;
    }
}
