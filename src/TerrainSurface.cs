/*
 * Maps a world point to the active terrain's alphamap cell and returns the index of the splat
 * layer with the greatest weight there.
 */
using UnityEngine;

/// <summary>
/// Which splat texture of the active terrain is strongest at a world point.
/// </summary>
public static class TerrainSurface
{
    public static int GetMainTexture(Vector3 worldPos)
    {
        Terrain terrain = Terrain.activeTerrain;
        TerrainData data = terrain.terrainData;
        Vector3 terrainPos = terrain.transform.position;

        // Offset over terrain size, scaled to cells: 50 units in on a 100-unit terrain with a
        // 512-wide map gives cell 256; points beyond an edge clamp to the border cell.
        int x = Mathf.Clamp((int)((worldPos.x - terrainPos.x) / data.size.x * data.alphamapWidth), 0, data.alphamapWidth - 1);
        int z = Mathf.Clamp((int)((worldPos.z - terrainPos.z) / data.size.z * data.alphamapHeight), 0, data.alphamapHeight - 1);
        float[,,] mix = data.GetAlphamaps(x, z, 1, 1);

        int mainTexture = 0;
        // The strict comparison keeps the lowest index on a tie.
        for (int i = 1; i < mix.GetLength(2); i++)
        {
            if (mix[0, 0, i] > mix[0, 0, mainTexture])
            {
                mainTexture = i;
            }
        }
        return mainTexture;
    }
}
