using System;
using System.Collections.Generic;
using Ludo;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// Downloads images (e.g. the payment QR code) through WebServices.
    /// </summary>
    public class WebImage
    {
        public static readonly WebImage Instance = new WebImage();

        private readonly Dictionary<string, Texture2D> _cachedTextures = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Answers the texture, or null when the download fails. With isCacheTexture a texture
        /// downloaded before for the same url is reused and a new one is kept.
        /// </summary>
        public void DownloadTexture(string url, Action<Texture2D> callBack, bool isCacheTexture)
        {
            if (isCacheTexture && _cachedTextures.TryGetValue(url, out Texture2D cachedTexture))
            {
                callBack?.Invoke(cachedTexture);
                return;
            }

            url.DownloadTexture((ResponseData responseData) =>
            {
                if (isCacheTexture && responseData.texture != null)
                {
                    _cachedTextures[url] = responseData.texture;
                }
                callBack?.Invoke(responseData.texture);
            });
        }
    }
}
