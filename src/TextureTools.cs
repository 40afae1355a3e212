/*
 * Copies a texture and makes the pixels outside a centered circle transparent, with a soft edge
 * one pixel wide. For each pixel, d is its distance from the center minus half the side, and alpha
 * becomes 1 - d, clamped at 0. The side is taken as the square root of the pixel count of mip
 * level 0, so the texture is treated as square. Example: on a 64 by 64 texture, corner pixel (0,0)
 * is about 45.25 pixels from the center, so d is about 13.25 and alpha is 0.
 */
using UnityEngine;

public static class TextureTools
{
    /// <summary>
    /// Circular cuts out texture
    /// </summary>
    /// <param name="texture">texture</param>
    public static Texture2D CircularCutoutTexture(Texture2D texture)
    {
        if (texture == null)
            return null;

        var colors = texture.GetPixels(0);
        // The result is RGBA32 with no mipmaps, so the alpha values written below are kept.
        var result = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);

        var dim = (int)Mathf.Sqrt(colors.Length);
        for (var i = 0; i < dim; i++)
        {
            for (var j = 0; j < dim; j++)
            {
                var dx = j - dim / 2;
                var dy = i - dim / 2;
                var d = Mathf.Sqrt(dx * dx + dy * dy) - dim / 2;

                // Pixels inside the circle keep their original alpha; a pixel at d = 0.4 is given
                // alpha 0.6 whatever it had before.
                if (d >= 0)
                {
                    colors[j + i * dim].a = Mathf.Max(1 - d, 0f);
                }
            }
        }
        result.SetPixels(colors, 0);
        result.Apply();

        return result;
    }
}
