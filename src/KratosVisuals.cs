/*
 * Swaps the Mercenary diffuse texture on a body prefab for one decoded from a PNG embedded in this
 * assembly. Every renderer under the model is scanned, and only materials whose main texture is
 * named texMercDiffuse are replaced, each by a new material copy, so the stock materials stay
 * unchanged.
 */
using System.IO;
using RoR2;
using UnityEngine;

namespace KratosMod
{
    public static class KratosVisuals
    {
        private const string ResourceName = "KratosMod.merc_chris.png";
        private const string StockTextureName = "texMercDiffuse";

        public static void ApplyChris(GameObject bodyPrefab)
        {
            Texture2D tex = LoadChrisTexture();
            if (tex == null)
            {
                return;
            }

            ModelLocator locator = bodyPrefab.GetComponent<ModelLocator>();
            // Falls back to the prefab's own transform when there is no ModelLocator.
            Transform modelTransform = locator != null ? locator.modelTransform : bodyPrefab.transform;
            if (modelTransform == null)
            {
                return;
            }

            Renderer[] renderers = modelTransform.GetComponentsInChildren<Renderer>();
            for (int r = 0; r < renderers.Length; r++)
            {
                Renderer renderer = renderers[r];
                // The array is written back only when a slot changed, since editing the returned
                // array alone doesn't update the renderer.
                Material[] mats = renderer.sharedMaterials;
                bool changed = false;

                for (int m = 0; m < mats.Length; m++)
                {
                    Material mat = mats[m];
                    if (mat == null || !mat.HasProperty("_MainTex"))
                    {
                        continue;
                    }

                    Texture current = mat.GetTexture("_MainTex");
                    if (current == null || current.name != StockTextureName)
                    {
                        continue;
                    }

                    // Copying keeps the original material, which the stock Mercenary shares, on
                    // its own texture.
                    Material instanced = new Material(mat);
                    instanced.SetTexture("_MainTex", tex);
                    mats[m] = instanced;
                    changed = true;
                }

                if (changed)
                {
                    renderer.sharedMaterials = mats;
                }
            }
        }

        private static Texture2D LoadChrisTexture()
        {
            Stream stream = typeof(KratosVisuals).Assembly.GetManifestResourceStream(ResourceName);
            if (stream == null)
            {
                Log.Error($"Embedded resource '{ResourceName}' missing — visuals stay stock.");
                return null;
            }

            using (stream)
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                byte[] bytes = ms.ToArray();
                // LoadImage resizes the texture to the decoded image, so 2048 is only a starting
                // size; the true flag requests mipmaps.
                Texture2D tex = new Texture2D(2048, 2048, TextureFormat.RGBA32, true);
                tex.name = "texMercChrisDiffuse";

                // Returns null on undecodable data, so the caller leaves every material as it was.
                if (!tex.LoadImage(bytes))
                {
                    Log.Error("Failed to decode the painted diffuse atlas — visuals stay stock.");
                    return null;
                }

                tex.wrapMode = TextureWrapMode.Repeat;
                tex.filterMode = FilterMode.Bilinear;
                tex.anisoLevel = 4;
                return tex;
            }
        }
    }
}
