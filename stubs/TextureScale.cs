// Working replacement of TextureScale (outside code): resizes a texture's pixels by bilinear filtering.
using System;
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		var src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		var dst = new Color[newWidth * newHeight];
		for (int y = 0; y < newHeight; y++)
		{
			float fy = Math.Clamp((y + 0.5f) * h / newHeight - 0.5f, 0f, h - 1);
			int y0 = (int)fy, y1 = Math.Min(y0 + 1, h - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float fx = Math.Clamp((x + 0.5f) * w / newWidth - 0.5f, 0f, w - 1);
				int x0 = (int)fx, x1 = Math.Min(x0 + 1, w - 1);
				var top = Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], fx - x0);
				var bottom = Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], fx - x0);
				dst[y * newWidth + x] = Color.Lerp(top, bottom, fy - y0);
			}
		}
		tex.Reinitialize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
