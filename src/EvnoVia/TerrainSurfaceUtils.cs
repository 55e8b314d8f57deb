using UnityEngine;

namespace EvnoVia
{
    public static class TerrainSurfaceUtils
    {
        /// <summary>
        /// Uses the active terrain only; the position is mapped to a splat-map cell, and a position
        /// off the terrain gives an out-of-range cell.
        /// </summary>
        public static float[] GetTextureMix(Vector3 worldPos)
        {
            Terrain terrain = Terrain.activeTerrain;
            TerrainData terrainData = terrain.terrainData;
            Vector3 terrainPos = terrain.transform.position;

            // Returns an array containing the relative mix of textures on the terrain at the given world position.
            // The number of elements in the array is equal to the number of terrain layers in the terrain.

            // Calculate which splat map cell the worldPos falls within (ignoring y)
            int mapX = (int)(((worldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
            int mapZ = (int)(((worldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);

            // Get the splat data for this cell as a 1x1xN 3d array (where N = number of textures)
            float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

            // Extract the 3D array data to a 1D array:
            float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];

            for (int n = 0; n < cellMix.Length; ++n)
            {
                cellMix[n] = splatmapData[0, 0, n];
            }

            return cellMix;
        }

        public static int GetMainTexture(Vector3 worldPos)
        {
            // Returns the zero-based index of the most dominant texture
            // on the terrain at the given world position.

            float[] mix = GetTextureMix(worldPos);

            // Ties keep the lower index, and an all-zero mix returns 0.
            float maxMix = 0;
            int maxIndex = 0;

            // Loop through each mix value and find the maximum
            for (int n = 0; n < mix.Length; ++n)
            {
                if (mix[n] > maxMix)
                {
                    maxIndex = n;
                    maxMix = mix[n];
                }
            }

            return maxIndex;
        }
    } // end class
}
